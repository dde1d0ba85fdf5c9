/*
 * Tests the library's web-facing parts. The metadata header filter runs through an in-memory
 * TestServer, and the result filters are called directly with hand-built contexts. The HTTP client
 * service runs against a real loopback server, the JS interop against a fake runtime, and the
 * layout state through its change event. NumberedController supplies four endpoints: one with a
 * number, one with none, one with a blank number and one that sets the header itself.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Oblalix.Net.Basic;
using Oblalix.Web.Common.Filters;
using Xunit;

namespace Oblalix.Web.Common.Tests;

/// <summary>
/// Found through AddApplicationPart in the header test.
/// </summary>
[ApiController]
[Route("api")]
public class NumberedController : ControllerBase
{
    [HttpGet("numbered"), ApiMetadata(Number = "A-1")]
    public string Numbered() => "ok";

    [HttpGet("plain")]
    public string Plain() => "ok";

    /// <summary>
    /// A whitespace-only number must produce no header.
    /// </summary>
    [HttpGet("blank"), ApiMetadata(Number = " ")]
    public string Blank() => "ok";

    [HttpGet("own"), ApiMetadata(Number = "A-2")]
    public string Own()
    {
        // The action writes the header first, and the filter must leave the existing value alone.
        Response.Headers["X-Api-Number"] = "mine";
        return "ok";
    }
}

public class WebTests
{
    [Fact]
    public async Task ApiMetadata_filter_sends_the_number_header_unless_there_is_one()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        // The filter is added globally by type, so it runs for every action, and
        // AddApplicationPart lets MVC discover the controllers in this test assembly.
        builder.Services.AddControllers(o => o.Filters.Add<ApiMetadataResponseHeaderFilter>()).AddApplicationPart(typeof(WebTests).Assembly);
        await using var app = builder.Build();
        app.MapControllers();
        await app.StartAsync();
        var client = app.GetTestClient();

        // Returns the header values joined by commas, or null when the header is missing, so a
        // duplicated header would show up as two values.
        async Task<string> Header(string path)
            => (await client.GetAsync(path)).Headers.TryGetValues("X-Api-Number", out var values) ? string.Join(",", values) : null;
        Assert.Equal("A-1", await Header("/api/numbered"));
        Assert.Null(await Header("/api/plain"));
        Assert.Null(await Header("/api/blank"));
        Assert.Equal("mine", await Header("/api/own"));
    }

    [Fact]
    public async Task Result_filters_cancel_an_empty_result_and_let_others_go_on()
    {
        var filter = new SampleAsyncResultFilter();
        var actionContext = new ActionContext(new DefaultHttpContext(), new RouteData(), new ActionDescriptor());
        var calls = 0;
        // Next stands for the rest of the pipeline and counts its calls. An EmptyResult must
        // cancel without calling it, so only the OkResult run adds to calls, leaving 1.
        Task<ResultExecutedContext> Next() { calls++; return Task.FromResult<ResultExecutedContext>(null); }

        var empty = new ResultExecutingContext(actionContext, new List<IFilterMetadata>(), new EmptyResult(), null);
        await filter.OnResultExecutionAsync(empty, Next);
        var ok = new ResultExecutingContext(actionContext, new List<IFilterMetadata>(), new OkResult(), null);
        await filter.OnResultExecutionAsync(ok, Next);

        Assert.True(empty.Cancel);
        Assert.False(ok.Cancel);
        Assert.Equal(1, calls);

        // The synchronous filter is checked the same way: it cancels only the EmptyResult.
        var syncEmpty = new ResultExecutingContext(actionContext, new List<IFilterMetadata>(), new EmptyResult(), null);
        var syncOk = new ResultExecutingContext(actionContext, new List<IFilterMetadata>(), new OkResult(), null);
        new SampleResultFilter().OnResultExecuting(syncEmpty);
        new SampleResultFilter().OnResultExecuting(syncOk);
        Assert.True(syncEmpty.Cancel);
        Assert.False(syncOk.Cancel);
    }

    [Fact]
    public async Task Http_client_has_the_base_address_and_retries_a_transient_error()
    {
        var attempts = 0;
        var builder = WebApplication.CreateBuilder();
        // Port 0 lets the OS choose a free port, and server.Urls reports the address actually
        // bound once the server has started.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        await using var server = builder.Build();
        // The first two requests get 503 and the third returns the request's Accept header as
        // text. The client must therefore retry twice and send application/json.
        server.MapGet("/flaky", (HttpContext context) => ++attempts <= 2 ? Results.StatusCode(503) : Results.Text(context.Request.Headers.Accept.ToString()));
        await server.StartAsync();

        using var app = TestApp.Start();
        var service = app.ServiceProvider.GetRequiredService<IHttpClientService>();
        // The trailing slash makes the relative path flaky resolve under the base address.
        var client = service.GetHttpClient(server.Urls.First() + "/");

        Assert.Equal(new Uri(server.Urls.First() + "/"), client.BaseAddress);
        Assert.Equal("application/json", await client.GetStringAsync("flaky"));
        Assert.Equal(3, attempts);
        // A relative address and a malformed string are both rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => service.GetHttpClient("api/relative"));
        Assert.Throws<ArgumentException>(() => service.GetHttpClient("not a uri"));
        await server.StopAsync();
    }

    /// <summary>
    /// Acts as both the runtime and the imported module. Import returns the fake itself, any other
    /// identifier returns "answer to " plus the first argument, and each call and disposal is
    /// logged in Calls.
    /// </summary>
    private class FakeJsRuntime : IJSRuntime, IJSObjectReference
    {
        public List<string> Calls { get; } = new();

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args)
        {
            Calls.Add(identifier + ":" + string.Join(",", args));
            // The cast through object lets the fixed results satisfy the generic TValue.
            return ValueTask.FromResult(identifier == "import" ? (TValue)(object)this : (TValue)(object)("answer to " + args[0]));
        }

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
            => InvokeAsync<TValue>(identifier, args);

        public ValueTask DisposeAsync()
        {
            Calls.Add("dispose");
            return ValueTask.CompletedTask;
        }
    }

    [Fact]
    public async Task Js_interop_imports_the_module_once_and_returns_the_prompt_answer()
    {
        var runtime = new FakeJsRuntime();
        var interop = new ExampleJsInterop(runtime);

        // Two prompts but only one import in the expected log, so the loaded module is kept after
        // the first call.
        Assert.Equal("answer to a", await interop.Prompt("a"));
        Assert.Equal("answer to b", await interop.Prompt("b"));
        await interop.DisposeAsync();
        // This interop is never used, so disposing it must not touch the runtime, since no module
        // was imported.
        var unused = new FakeJsRuntime();
        await new ExampleJsInterop(unused).DisposeAsync();

        Assert.Equal(new[] { "import:./_content/Oblalix.Web.Common/exampleJsInterop.js", "showPrompt:a", "showPrompt:b", "dispose" }, runtime.Calls);
        Assert.Empty(unused.Calls);
        // Checks that the static web assets endpoint manifest in the output folder lists the
        // script's route.
        Assert.Contains("\"Route\":\"exampleJsInterop.js\"",
            await File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, "Oblalix.Web.Common.staticwebassets.endpoints.json")));
    }

    [Fact]
    public void Layout_state_notifies_only_on_real_changes()
    {
        var state = new LayoutStateService();
        var changes = 0;
        state.OnChange += () => changes++;

        // Trace: the first "A" raises 1 and the repeated "A" raises nothing. IsLoading set to
        // false raises nothing, and MobileDeviceAccess true raises 2. The first
        // BeginClientInitialization raises 3, and the blank one raises nothing and keeps the
        // message. Completing later raises 4.
        state.AppTitle = "A";
        state.AppTitle = "A";
        state.IsLoading = false;
        state.MobileDeviceAccess = true;
        state.BeginClientInitialization("Loading data");
        state.BeginClientInitialization(" ");
        Assert.Equal(3, changes);
        Assert.True(state.IsClientInitializing);
        Assert.Equal("Loading data", state.ClientInitializationMessage);

        state.CompleteClientInitialization();
        Assert.False(state.IsClientInitializing);
        Assert.Equal(4, changes);
    }
}
