using System.Reflection;
using Ardalis.Specification;
using Microsoft.EntityFrameworkCore;

namespace SystemManagement.Infrastructure.Repositories;

/// <summary>
/// Turns a specification into an EF query: its filters, includes and order, in that order. The
/// specifications use only Where, Include and OrderBy.
/// </summary>
public static class SpecificationEvaluator
{
    private static readonly MethodInfo IncludeMethod = typeof(EntityFrameworkQueryableExtensions)
        .GetMethods().Single(m => m.Name == nameof(EntityFrameworkQueryableExtensions.Include)
                                  && m.GetParameters()[1].ParameterType != typeof(string));

    public static IQueryable<T> GetQuery<T>(IQueryable<T> query, ISpecification<T> spec) where T : class
    {
        foreach (var where in spec.WhereExpressions)
        {
            query = query.Where(FreeTextRewriter.Rewrite(where.Filter));
        }

        foreach (var include in spec.IncludeExpressions)
        {
            var lambda = include.LambdaExpression;
            query = (IQueryable<T>)IncludeMethod.MakeGenericMethod(typeof(T), lambda.ReturnType)
                .Invoke(null, new object[] { query, lambda })!;
        }

        foreach (var order in spec.OrderExpressions)
        {
            query = query.OrderBy(order.KeySelector);
        }

        return query;
    }
}
