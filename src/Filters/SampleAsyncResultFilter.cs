/*
 * Asynchronous result filter: an EmptyResult is cancelled so nothing is written for it, while any
 * other result runs by calling next.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Oblalix.Web.Common.Filters
{
    public class SampleAsyncResultFilter : IAsyncResultFilter
    {
        public async Task OnResultExecutionAsync(ResultExecutingContext context, ResultExecutionDelegate next)
        {
            if (context.Result is EmptyResult)
            {
                context.Cancel = true;
            }
            else
            {
                await next();
            }
        }
    }
}
