/*
 * Holds string constants for image-type system settings, grouped one block per image kind. Each
 * block has a plain internal name, the same name with a double-underscore suffix, and a bracketed
 * marker. SystemSettingsHelper checks a setting's text value against the bracketed markers as
 * prefixes to decide its data type, then strips the marker.
 */
namespace SystemManagement.Application.Features.SystemSettings;

public class SystemSettingConstants
{
    //special cases
    public const string BACKGROUND_IMAGE_INTERNAL_NAME = "background_image";
    public const string BACKGROUND_IMAGE = "background_image__";
    /// <summary>
    /// This marker maps to the BackgroundImage data type in SystemSettingsHelper, even though its
    /// name says only IMAGE.
    /// </summary>
    public const string IMAGE = "[[IMAGE]]";

    public const string BROWSER_FAVICON_IMAGE_INTERNAL_NAME = "favorite_icon";
    public const string BROWSER_FAVICON_IMAGE = "favorite_icon__";
    public const string BROWSER_FAVICON = "[[FAVICON]]";

    public const string TASKBAR_ICON_IMAGE_INTERNAL_NAME = "taskbar_icon";
    public const string TASKBAR_ICON_IMAGE = "taskbar_icon__";
    public const string TASKBAR_ICON = "[[TASKBAR]]";

    public const string DESKTOP_ICON_IMAGE_INTERNAL_NAME = "desktop_icon";
    public const string DESKTOP_ICON_IMAGE = "desktop_icon__";
    public const string DESKTOP_ICON = "[[DESKTOP]]";

    public const string APPLE_TOUCH_ICON_IMAGE_INTERNAL_NAME = "apple_touch_icon";
    public const string APPLE_TOUCH_ICON_IMAGE = "apple_touch_icon__";
    public const string APPLE_TOUCH_ICON = "[[APPLETOUCH]]";

}
