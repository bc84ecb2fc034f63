/*
 * Selects value categories whose InternalName equals the given name with no lowercasing or
 * trimming, across every system.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ValueCategory
{
    public class ValueCategoryByInternalNameSpec : Specification<SystemValueCategory>
    {
        public ValueCategoryByInternalNameSpec(string name)
        {
            Query.Where(x => x.InternalName == name);
        }
    }
}
