/*
 * Placeholder tokens that menu item URL paths carry, replaced when a user's menu is built.
 */
namespace SystemManagement.Application.Features.MenuItems
{
    public class MenuItemConstants
    {
        public const string DYNAMIC_MENU_URL = "[[DYNAMIC]]";
        public const string USER_ID = "[[USER_ID]]";
        public const string APPEND_TOKEN = "[[APPEND_TOKEN]]";
    }
}
