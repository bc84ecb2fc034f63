using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using NpgsqlTypes;

namespace SystemManagement.Infrastructure.Repositories;

/// <summary>
/// Rewrites SQL Server's EF.Functions.FreeText(column, term) into a PostgreSQL word search:
/// to_tsvector('simple', column) @@ plainto_tsquery('simple', term). Every word of the term must
/// occur in the column, in any case.
/// </summary>
public class FreeTextRewriter : ExpressionVisitor
{
    private const string Configuration = "simple";

    private static readonly MethodInfo ToTsVector = typeof(NpgsqlFullTextSearchDbFunctionsExtensions).GetMethod(
        nameof(NpgsqlFullTextSearchDbFunctionsExtensions.ToTsVector), new[] { typeof(DbFunctions), typeof(string), typeof(string) })!;

    private static readonly MethodInfo PlainToTsQuery = typeof(NpgsqlFullTextSearchDbFunctionsExtensions).GetMethod(
        nameof(NpgsqlFullTextSearchDbFunctionsExtensions.PlainToTsQuery), new[] { typeof(DbFunctions), typeof(string), typeof(string) })!;

    private static readonly MethodInfo Matches = typeof(NpgsqlFullTextSearchLinqExtensions).GetMethod(
        nameof(NpgsqlFullTextSearchLinqExtensions.Matches), new[] { typeof(NpgsqlTsVector), typeof(NpgsqlTsQuery) })!;

    public static Expression<Func<T, bool>> Rewrite<T>(Expression<Func<T, bool>> filter) =>
        new FreeTextRewriter().VisitAndConvert(filter, nameof(Rewrite));

    protected override Expression VisitMethodCall(MethodCallExpression node)
    {
        if (node.Method.DeclaringType != typeof(SqlServerDbFunctionsExtensions)
            || node.Method.Name != nameof(SqlServerDbFunctionsExtensions.FreeText))
        {
            return base.VisitMethodCall(node);
        }

        // FreeText takes the column as object; the boxing is dropped to reach the string column.
        var functions = Visit(node.Arguments[0]);
        var column = node.Arguments[1] is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : node.Arguments[1];
        var term = Visit(node.Arguments[2]);
        var configuration = Expression.Constant(Configuration);

        return Expression.Call(Matches,
            Expression.Call(ToTsVector, functions, configuration, Visit(column)),
            Expression.Call(PlainToTsQuery, functions, configuration, term));
    }
}
