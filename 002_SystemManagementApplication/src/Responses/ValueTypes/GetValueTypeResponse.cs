/*
 * Describes a value type by id, internal and external names, and an optional display name.
 */
namespace SystemManagement.Application.Responses.ValueTypes
{
    public class GetValueTypeResponse
    {
        public int Id { get; set; }
        public string InternalName { get; set; } = null!;
        public string ExternalName { get; set; } = null!;
        public string? DisplayName { get; set; }
    }
}
