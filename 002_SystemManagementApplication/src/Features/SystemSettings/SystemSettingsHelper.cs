/*
 * Converts a settings response into a SystemSettingItem by deciding which kind of value it carries
 * and, for text values, which prefix marks it as an image or icon. A non-empty VarcharValue wins
 * over IntValue, and IntValue wins over BitValue. The chosen data type also supplies the item's
 * Type label through GetDisplayName.
 */
using SystemManagement.Application.Extensions;
using SystemManagement.Application.Responses.SystemSetting;

namespace SystemManagement.Application.Features.SystemSettings;

public static class SystemSettingsHelper
{
    public static SystemSettingItem TransformGetSettingResponse(GetSettingsResponse result)
    {
        // Both defaults are overwritten on every path below, so they only give the variables a
        // definite starting value.
        SystemSettingsEnums.DataTypes dataType = SystemSettingsEnums.DataTypes.Varchar;
        string value = string.Empty;

        if (!string.IsNullOrEmpty(result.VarcharValue))
        {
            //check if we need to get the file
            if (result.VarcharValue.StartsWith(SystemSettingConstants.APPLE_TOUCH_ICON))
            {
                dataType = SystemSettingsEnums.DataTypes.AppleTouchIcon;
                // The prefixes are tested in this order and the first match decides the type;
                // Replace strips every occurrence of the marker, not only the leading one.
                value = result.VarcharValue.Replace(SystemSettingConstants.APPLE_TOUCH_ICON, string.Empty);
            }
            else if (result.VarcharValue.StartsWith(SystemSettingConstants.IMAGE))
            {
                dataType = SystemSettingsEnums.DataTypes.BackgroundImage;
                value = result.VarcharValue.Replace(SystemSettingConstants.IMAGE, string.Empty);
            }
            else if (result.VarcharValue.StartsWith(SystemSettingConstants.BROWSER_FAVICON))
            {
                dataType = SystemSettingsEnums.DataTypes.BrowserFavIcon;
                value = result.VarcharValue.Replace(SystemSettingConstants.BROWSER_FAVICON, string.Empty);
            }
            else if (result.VarcharValue.StartsWith(SystemSettingConstants.DESKTOP_ICON))
            {
                dataType = SystemSettingsEnums.DataTypes.DesktopShortcutIcon;
                value = result.VarcharValue.Replace(SystemSettingConstants.DESKTOP_ICON, string.Empty);
            }
            else if (result.VarcharValue.StartsWith(SystemSettingConstants.TASKBAR_ICON))
            {
                dataType = SystemSettingsEnums.DataTypes.TaskbarShortcutIcon;
                value = result.VarcharValue.Replace(SystemSettingConstants.TASKBAR_ICON, string.Empty);
            }
            else
            {
                // Text with none of the known prefixes is kept unchanged as a plain Varchar
                // setting.
                dataType = SystemSettingsEnums.DataTypes.Varchar;
                value = result.VarcharValue;
            }
        }
        else if (result.IntValue != null)
        {
            dataType = SystemSettingsEnums.DataTypes.Integer;
            // For example, an IntValue of 42 becomes the string "42".
            value = result.IntValue.ToString()!;
        }
        else
        {
            dataType = SystemSettingsEnums.DataTypes.Boolean;
            // Reached only when VarcharValue is null or empty and IntValue is null, so BitValue is
            // taken as the setting's value.
            value = result.BitValue!.ToString()!;
        }

        // Identity fields and IsEnabled are copied straight from the response; only Type, DataType
        // and Value depend on the branch taken.
        return new SystemSettingItem
        {
            Id = result.Id,
            InternalName = result.InternalName,
            ExternalName = result.ExternalName,
            SystemId = result.SystemId,
            Type = dataType.GetDisplayName(),
            DataType = dataType,
            Value = value,
            IsEnabled = result.IsEnabled,
        };
    }
}
