/*
 * Looks up MudBlazor's filled Material icons by reflecting over the public static fields of
 * Icons.Material.Filled. Each field's name is the icon name, and its value is the icon string. One
 * method resolves a single name, and the other lists every icon as a name/icon pair.
 */
using System.Reflection;
using static MudBlazor.Icons.Material;

namespace SystemManagement.Client.Helpers;

public static class IconHelper
{
    public static string GetFilledIcons(string iconName)
    {
        // The name must match exactly, including case. An unknown name yields an empty string.
        var fieldInfo = typeof(Filled).GetFields(BindingFlags.Static | BindingFlags.Public).FirstOrDefault(ic => ic.Name == iconName);

        if (fieldInfo == null)
            return string.Empty;

        var value = fieldInfo.GetValue(null);
        
        return value?.ToString() ?? string.Empty;
    }
    
    public static List<IconHelperItem> GetFilledIconList()
    {
        List<IconHelperItem> icons = new List<IconHelperItem>();
        
        var fieldInfo = typeof(Filled).GetFields(BindingFlags.Static | BindingFlags.Public);

        foreach (var icon in fieldInfo)
        {
            icons.Add(new IconHelperItem
            {
                Name = icon.Name,
                Icon = (string)icon.GetValue(null)!
            });
        }

        return icons;
    }
    
    /// <summary>
    /// A name/icon pair built by GetFilledIconList.
    /// </summary>
    public class IconHelperItem
    {
        public string Name { get; set; }
        public string Icon { get; set; }
    }
}
