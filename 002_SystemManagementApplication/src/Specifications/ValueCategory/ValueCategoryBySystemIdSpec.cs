/*
 * Selects the value categories of one system and loads each category's value type navigation in
 * the same query.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ValueCategory
{
    public class ValueCategoryBySystemIdSpec : Specification<SystemValueCategory>
    {
        public ValueCategoryBySystemIdSpec(int systemId)
        {
            Query.Where(f => f.FkSystemValueCategorySystemId == systemId)
                .Include(f => f.FkSystemValueCategorySystemValueType);
        }
    }
}
