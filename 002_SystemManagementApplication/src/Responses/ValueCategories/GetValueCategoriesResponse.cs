/*
 * Describes a value category by its names, enabled flag, owning system id and value type id, plus
 * optional value type texts and a derived Yes or No label for the enabled flag.
 */
namespace SystemManagement.Application.Responses.ValueCategories
{
    public class GetValueCategoriesResponse
    {
        public int Id { get; set; }
        public string InternalName { get; set; } = null!;
        public string ExternalName { get; set; } = null!;
        public bool IsEnabled { get; set; }
        public int SystemId { get; set; }
        public int ValueTypeId { get; set; }
        public string? ValueTypeText { get; set; }
        public string? ValueTypeInternalText { get; set; }

        public string IsEnabledText
        {
            get
            {
                if (IsEnabled == true)
                    return "Yes";
                else
                    return "No";
            }
        }
    }
}
