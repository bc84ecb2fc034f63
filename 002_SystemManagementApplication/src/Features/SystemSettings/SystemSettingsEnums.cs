/*
 * Lists the data types a system setting can hold: booleans, integers, strings and several image
 * kinds. The image members carry Display names for readable labels.
 */
using System.ComponentModel.DataAnnotations;

namespace SystemManagement.Application.Features.SystemSettings
{
    public static class SystemSettingsEnums
    {

        public enum DataTypes
        {
            /// <summary>
            /// NotSet lies outside the 0 to 7 range used by the real types.
            /// </summary>
            NotSet = -999,
            Boolean = 0,
            [Display(Name = "Background Image")]
            BackgroundImage = 1,
            Integer = 2,
            Varchar = 3,
            [Display(Name = "Browser Favorite Icon")]
            BrowserFavIcon = 4,
            [Display(Name = "Taskbar Shortcut Icon")]
            TaskbarShortcutIcon = 5,
            [Display(Name = "Desktop Shortcut Icon")]
            DesktopShortcutIcon = 6,
            [Display(Name = "Apple Touch Icon")]
            AppleTouchIcon = 7,
        }
    }
}
