/*
 * Selects system values belonging to the given value category id, without loading the category
 * itself.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.SystemValues
{
    public class SystemValuesByCategoryIdSpec : Specification<SystemValue>
    {
        public SystemValuesByCategoryIdSpec(int categoryId)
        {
            Query.Where(x => x.FkSystemValueSystemValueCategoryId == categoryId);
        }
    }
}
