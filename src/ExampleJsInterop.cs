/*
 * Wraps a JavaScript module served from the library's static content for Blazor callers. The
 * module is imported on the first Prompt call, and the Lazy task caches it so later calls reuse
 * that import.
 */
using Microsoft.JSInterop;

namespace Oblalix.Web.Common;

public class ExampleJsInterop : IAsyncDisposable
{
    private readonly Lazy<Task<IJSObjectReference>> moduleTask;

    /// <summary>
    /// 构造函数
    /// </summary>
    public ExampleJsInterop(IJSRuntime jsRuntime)
    {
        moduleTask = new(() => jsRuntime!.InvokeAsync<IJSObjectReference>(
            "import", "./_content/Oblalix.Web.Common/exampleJsInterop.js").AsTask());
    }

    public async ValueTask<string> Prompt(string message)
    {
        var module = await moduleTask.Value;
        return await module.InvokeAsync<string>("showPrompt", message);
    }

    public async ValueTask DisposeAsync()
    {
        // Checking IsValueCreated avoids starting an import only to dispose of it.
        if (moduleTask.IsValueCreated)
        {
            var module = await moduleTask.Value;
            await module.DisposeAsync();
        }
    }
}
