/*
 * Maps enum members to and from display text, taking the Name of a member's DisplayAttribute and
 * falling back to the member name when the attribute is absent. GetEnumList and GetByDisplayName
 * both go through the private GetDisplayNameAttribute helper, so a list built by one resolves back
 * through the other. GetByName skips attributes and parses member names instead.
 */
using System.ComponentModel.DataAnnotations;
namespace SystemManagement.Application.Extensions
{
    public static class EnumExtensions
    {
        /*
            Return List Of Enums
            params: is a parameter list that where you can provide enums to not return.
        */
        public static List<string> GetEnumList<T>(List<T>? doNotInclude = null) where T : Enum
        {
            var types = new List<string>();
            // Enum.GetValues yields the members in value order, but that order is lost at the
            // final sort.
            var entityTypes = Enum.GetValues(typeof(T)).Cast<T>();

            if (doNotInclude is null)
            {


                foreach (var type in entityTypes)
                {
                    var attributeType = GetDisplayNameAttribute(type);

                    types.Add(attributeType);
                }
            }
            else

            {
                foreach (var type in entityTypes)
                {
                    // Contains uses the enum's equality, so repeated entries in doNotInclude do no
                    // harm, and an empty list excludes nothing.
                    if (!doNotInclude.Contains(type))
                    {
                        var attributeType = GetDisplayNameAttribute(type);

                        types.Add(attributeType);
                    }
                }
            }

            // The result is sorted by display text, not by enum value.
            return types.OrderBy(dt => dt).ToList();
        }

        public static string GetDisplayName<T>(this T types) where T : Enum
        {
            var fieldInfo = typeof(T).GetField(types.ToString());
            var displayAttribute = (DisplayAttribute)Attribute.GetCustomAttribute(fieldInfo, typeof(DisplayAttribute));

            // Falls back to the member name both when the attribute is missing and when its Name
            // is null.
            return displayAttribute?.Name ?? types.ToString();
        }

        public static T GetByDisplayName<T>(this string displayName, T defaultValue)
            where T : Enum
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                var fieldDisplayName = GetDisplayNameAttribute(value);

                // The comparison is exact and case-sensitive, and the first member whose text
                // matches wins; defaultValue comes back only when nothing matches.
                if (fieldDisplayName == displayName)
                {
                    return value;
                }
            }

            return defaultValue;
        }

        public static T GetByName<T>(this string type, T defaultValue) where T : Enum
        {
            // Matching ignores case, and Enum.TryParse also accepts numeric strings, so a number
            // can yield a value with no named member.
            if (!Enum.TryParse(typeof(T), type, true, out var result))
            {
                result = defaultValue;
            }

            return (T)result;
        }

        private static string GetDisplayNameAttribute<T>(T type) where T : Enum
        {
            var fieldInfo = typeof(T).GetField(type.ToString());
            var displayAttribute = (DisplayAttribute)Attribute.GetCustomAttribute(fieldInfo, typeof(DisplayAttribute));

            var attributeType = type.ToString();

            if (displayAttribute is not null)
            {
                // When the attribute exists but its Name is null, this yields an empty string,
                // unlike GetDisplayName, which falls back to the member name.
                attributeType = displayAttribute?.Name ?? string.Empty;
            }
            return attributeType;
        }
    }
}
