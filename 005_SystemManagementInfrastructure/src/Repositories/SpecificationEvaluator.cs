/*
 * GetQuery builds an EF query from a specification in stages. Each Where filter passes through
 * FreeTextRewriter. Each include is rebuilt as a call to EF's generic Include or ThenInclude,
 * found once by reflection. The order expressions are chained, and Skip and Take come last, so
 * paging counts rows of the filtered, sorted result.
 */
using System.Linq.Expressions;
using System.Reflection;
using Ardalis.Specification;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;

namespace SystemManagement.Infrastructure.Repositories;

/// <summary>
/// Turns a specification into an EF query: its filters, includes, order and paging, in that order.
/// </summary>
public static class SpecificationEvaluator
{
    /// <summary>
    /// The lambda overload of Include is the only one whose second parameter is not a string, so
    /// Single finds exactly that one.
    /// </summary>
    private static readonly MethodInfo IncludeMethod = typeof(EntityFrameworkQueryableExtensions)
        .GetMethods().Single(m => m.Name == nameof(EntityFrameworkQueryableExtensions.Include)
                                  && m.GetParameters()[1].ParameterType != typeof(string));

    /// <summary>
    /// ThenInclude has two overloads: one that follows a single reference and one that follows a
    /// collection.
    /// </summary>
    private static readonly MethodInfo ThenIncludeAfterReferenceMethod = GetThenInclude(afterCollection: false);
    private static readonly MethodInfo ThenIncludeAfterCollectionMethod = GetThenInclude(afterCollection: true);

    public static IQueryable<T> GetQuery<T>(IQueryable<T> query, ISpecification<T> spec) where T : class
    {
        foreach (var where in spec.WhereExpressions)
        {
            // The filters are ANDed together, and a FreeText call inside a filter becomes a
            // PostgreSQL word match.
            query = query.Where(FreeTextRewriter.Rewrite(where.Filter));
        }

        foreach (var include in spec.IncludeExpressions)
        {
            query = ApplyInclude(query, include);
        }

        foreach (var order in spec.OrderExpressions)
        {
            // A ThenBy cast needs an earlier OrderBy, so the cast throws if the first order
            // expression is a ThenBy. An unknown order type leaves the query as it was.
            query = order.OrderType switch
            {
                OrderTypeEnum.OrderBy => query.OrderBy(order.KeySelector),
                OrderTypeEnum.OrderByDescending => query.OrderByDescending(order.KeySelector),
                OrderTypeEnum.ThenBy => ((IOrderedQueryable<T>)query).ThenBy(order.KeySelector),
                OrderTypeEnum.ThenByDescending => ((IOrderedQueryable<T>)query).ThenByDescending(order.KeySelector),
                _ => query
            };
        }

        // Paging is added only for positive values, so a specification with no Skip or Take
        // returns every matching row.
        if (spec.Skip > 0)
        {
            query = query.Skip((int)spec.Skip);
        }

        if (spec.Take > 0)
        {
            query = query.Take((int)spec.Take);
        }

        return query;
    }

    /// <summary>
    /// A ThenInclude follows a collection when the previous property's type is not the lambda's
    /// parameter type (it is then a collection of it).
    /// </summary>
    private static IQueryable<T> ApplyInclude<T>(IQueryable<T> query, IncludeExpressionInfo include)
    {
        var lambda = include.LambdaExpression;
        if (include.Type == IncludeTypeEnum.Include)
        {
            return (IQueryable<T>)IncludeMethod.MakeGenericMethod(typeof(T), lambda.ReturnType)
                .Invoke(null, new object[] { query, lambda })!;
        }

        // For example, after Include(a => a.InternalAccountRoles) the previous type is the list of
        // roles, while the next lambda takes one InternalAccountRole, so the collection overload
        // is used.
        var previous = lambda.Parameters[0].Type;
        var method = include.PreviousPropertyType == previous ? ThenIncludeAfterReferenceMethod : ThenIncludeAfterCollectionMethod;
        return (IQueryable<T>)method.MakeGenericMethod(typeof(T), previous, lambda.ReturnType)
            .Invoke(null, new object[] { query, lambda })!;
    }

    private static MethodInfo GetThenInclude(bool afterCollection) => typeof(EntityFrameworkQueryableExtensions)
        .GetMethods().Single(m =>
        {
            if (m.Name != nameof(EntityFrameworkQueryableExtensions.ThenInclude))
            {
                return false;
            }

            // The source's second type argument is the bare TPreviousProperty in the reference
            // overload and IEnumerable of it in the collection overload.
            var previousType = m.GetParameters()[0].ParameterType.GetGenericArguments()[1];
            return previousType.IsGenericParameter != afterCollection;
        });
}
