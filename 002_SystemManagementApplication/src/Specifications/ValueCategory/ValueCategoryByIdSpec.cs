/*
 * Specification that filters SystemValueCategory rows to those whose SystemValueCategoryId equals
 * the id given to the constructor.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ValueCategory
{
    public class ValueCategoryByIdSpec : Specification<SystemValueCategory>
    {
        public ValueCategoryByIdSpec(int id)
        {
            Query.Where(f => f.SystemValueCategoryId == id);
        }
    }
}
