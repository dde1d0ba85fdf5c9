using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Oblalix.Web.Common.Filters
{
    /// <summary>
    /// An empty result is cancelled, so nothing is written to the response; other results go on.
    /// </summary>
    public class SampleResultFilter : IResultFilter
    {
        public void OnResultExecuting(ResultExecutingContext context)
        {
            context.Cancel = context.Result is EmptyResult;
        }

        public void OnResultExecuted(ResultExecutedContext context)
        {

        }
    }
}
