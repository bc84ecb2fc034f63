/*
 * Holds a system's id, its name and its public name together.
 */
namespace SystemManagement.Application.Responses.System
{
    public class GetAllSystemsResponse
    {
        public int Id { get; set; }
        public string Name { get; set; } = null!;
        public string PublicName { get; set; } = null!;
    }
}
