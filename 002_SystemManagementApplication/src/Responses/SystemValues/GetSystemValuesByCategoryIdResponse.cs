/*
 * Holds one value row of a category: internal and external names, an optional int, text or bit
 * value, and a nullable enabled flag.
 */
namespace SystemManagement.Application.Responses.SystemValues
{
    public class GetSystemValuesByCategoryIdResponse
    {
        public int Id { get; set; }
        public string InternalName { get; set; } = null!;
        public string ExternalName { get; set; } = null!;
        public int? IntValue { get; set; }
        public string VarcharValue { get; set; } = null!;
        public bool? BitValue { get; set; }
        public bool? IsValueEnabled { get; set; }
    }
}
