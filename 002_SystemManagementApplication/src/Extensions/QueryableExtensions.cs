/*
 * Pages an EF Core query: it counts all matching rows, then fetches one page with Skip and Take
 * and wraps the items, total, page number and size in a successful PaginatedResult.
 */
using Microsoft.EntityFrameworkCore;

namespace SystemManagement.Application.Extensions
{
    public static class QueryableExtensions
    {
        public static async Task<PaginatedResult<T>> ToPaginatedListAsync<T>(this IQueryable<T> source, int pageNumber, int pageSize)
            where T : class
        {
            // Zero means defaults: page 1 and a page size of 10.
            pageNumber = (pageNumber == 0) ? 1 : pageNumber;
            pageSize = (pageSize == 0) ? 10 : pageSize;

            if (source is null)
            {
                return PaginatedResult<T>.Success(new List<T> { }, pageNumber: pageNumber, pageSize: pageSize);
            }

            int count = await source.CountAsync();

            pageNumber = pageNumber <= 0 ? 1 : pageNumber;
            // For page 3 with size 10 this skips 20 rows and takes the next 10.
            var items = await source
                .Skip((pageNumber - 1) * pageSize)
                .Take(pageSize)
                .ToListAsync();

            return PaginatedResult<T>.Success(items, count, pageNumber, pageSize);
        }
    }
}
