/*
 * An MVC action filter that tags responses with an API number. For a controller action whose
 * method carries an ApiMetadataAttribute with a non-blank Number, it registers a response-start
 * callback that writes that number into the X-Api-Number header. The header is skipped if
 * something else already set it. The callback is registered before next() runs the action, so it
 * is in place before any response body is written.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Oblalix.Net.Basic;

namespace Oblalix.Web.Common;

public sealed class ApiMetadataResponseHeaderFilter : IAsyncActionFilter
{
    private const string HeaderName = "X-Api-Number";

    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        if (context is null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        if (next is null)
        {
            throw new ArgumentNullException(nameof(next));
        }

        if (context.ActionDescriptor is ControllerActionDescriptor descriptor)
        {
            var method = descriptor.MethodInfo;
            var attribute = method?.GetCustomAttribute<ApiMetadataAttribute>(true);
            if (attribute != null)
            {
                var number = attribute.Number;
                if (!string.IsNullOrWhiteSpace(number))
                {
                    // The response, header name and value travel as the state tuple so the static
                    // lambda captures nothing. Any exception inside the callback is swallowed, and
                    // the callback always returns a completed task.
                    context.HttpContext.Response.OnStarting(static state =>
                    {
                        try
                        {
                            var (response, headerName, headerValue) = ((HttpResponse, string, string))state;
                            if (!response.Headers.ContainsKey(headerName))
                            {
                                response.Headers[headerName] = headerValue;
                            }
                        }
                        catch { }
                        return Task.CompletedTask;
                    }, (context.HttpContext.Response, HeaderName, number));
                }
            }
        }

        await next();
    }
}
