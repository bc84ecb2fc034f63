using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.ClientInfrastructure.Services;

public class DictionaryCultureService : IDictionaryCultureService
{
}
