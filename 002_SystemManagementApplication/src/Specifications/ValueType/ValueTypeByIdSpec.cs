/*
 * Specification that filters SystemValueType rows to those whose SystemValueTypeId equals the id
 * given to the constructor.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ValueType
{
    public class ValueTypeByIdSpec : Specification<SystemValueType>
    {
        public ValueTypeByIdSpec(int id)
        {
            Query.Where(f => f.SystemValueTypeId == id);
        }
    }
}
