/*
 * Counts, sorts and pages a queryable through ABP's async executer and returns a PagedResultDto;
 * the predicate variant first filters by a dynamic-LINQ string from the input, then hands off to
 * the paging method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Linq;

namespace Oblalix.Web.Common;

public static class PagedResultExtensions
{
    public static async Task<PagedResultDto<T>> ApplyPagedResultAsync<T>(
        this IAsyncQueryableExecuter asyncExecuter,
        IQueryable<T> query,
        IPagedResultRequest input,
        Expression<Func<T, object>> defaultOrder,
        bool defaultOrderDescending = true)
    {
        // Counting before ordering and paging makes TotalCount cover every matching row, not just
        // the page.
        var totalCount = await asyncExecuter.CountAsync(query);
        if (totalCount <= 0)
        {
            // No matches skips the list query entirely.
            return new PagedResultDto<T>(0, new List<T>());
        }

        // A caller-supplied sorting string, parsed by Dynamic LINQ, overrides defaultOrder.
        if (input is ISortedResultRequest sortedInput && !sortedInput.Sorting.IsNullOrWhiteSpace())
        {
            query = query.OrderBy(sortedInput.Sorting);
        }
        else if (defaultOrder != null)
        {
            query = defaultOrderDescending
                ? query.OrderByDescending(defaultOrder)
                : query.OrderBy(defaultOrder);
        }

        // For example, SkipCount 20 and MaxResultCount 10 yield rows 21 to 30.
        query = query.Skip(input.SkipCount).Take(input.MaxResultCount);

        var result = await asyncExecuter.ToListAsync(query);

        return new PagedResultDto<T>(totalCount, result);
    }

    public static Task<PagedResultDto<T>> ApplyPredicatePagedResultAsync<T, TInput>(
        this IAsyncQueryableExecuter asyncExecuter,
        IQueryable<T> query,
        TInput input,
        Expression<Func<T, object>> defaultOrder,
        bool defaultOrderDescending = true)
        where TInput : IPagedResultRequest, IKeywordLookupInput
    {
        if (!input.Predicate.IsNullOrWhiteSpace())
        {
            // The trimmed predicate is parsed as a Dynamic LINQ expression.
            query = query.Where(input.Predicate.Trim());
        }

        return asyncExecuter.ApplyPagedResultAsync(query, input, defaultOrder, defaultOrderDescending);
    }
}
