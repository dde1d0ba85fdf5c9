using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Oblalix.Web.Common.Filters
{
    /// <summary>
    /// Both hooks do nothing; the filter has no effect on results.
    /// </summary>
    public class SampleResultFilter : IResultFilter
    {
        public void OnResultExecuting(ResultExecutingContext context)
        {
        }

        public void OnResultExecuted(ResultExecutedContext context)
        {

        }
    }
}
