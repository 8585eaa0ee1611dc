// Stand-in for the MAUI platform: starts the app as a device would and shows its BlazorWebView in a browser.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Dispatching;
using Fenneria.Domain;
using Fenneria.Maui;
using Fenneria.Maui.Host;
using BlazorDispatcher = Microsoft.AspNetCore.Components.Dispatcher;

// Settings (command line, e.g. --Platform Android): Port (5080), Platform (Windows), Data (.fenneria under the current directory).
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);  // no line per request; the stand-ins' lines stay readable
var baseUri = new Uri($"http://127.0.0.1:{builder.Configuration["Port"] ?? "5080"}/");
var platform = Enum.Parse<AppPlatform>(builder.Configuration["Platform"] ?? "Windows", ignoreCase: true);
var dataDir = Path.GetFullPath(builder.Configuration["Data"] ?? ".fenneria");

// One "UI thread" for MAUI and Blazor alike, as on a device.
var ui = new UiDispatcher(BlazorDispatcher.CreateDefault());
DispatcherProvider.SetCurrent(ui);
PlatformStandIns.Install(dataDir, platform);

// The app's own start: MauiProgram -> App -> CreateWindow -> MainPage with its BlazorWebView.
var (mauiApp, webView) = await ui.Blazor.InvokeAsync(() =>
{
    var mauiApp = MauiProgram.CreateMauiApp();
    var window = mauiApp.Services.GetRequiredService<IApplication>().CreateWindow(null);
    return (mauiApp, ((IVisualTreeElement)window).GetVisualTreeDescendants().OfType<BlazorWebView>().Single());
});

// HostPage "wwwroot/index.html": the app's wwwroot is the web root.
var hostPage = Path.GetFileName(webView.HostPage!);
builder.WebHost.UseStaticWebAssets();  // app wwwroot, _framework/blazor.webview.js, _content/<Lib>/ from the build manifest
builder.WebHost.UseUrls(baseUri.ToString());
var web = builder.Build();
var files = web.Environment.WebRootFileProvider;
web.UseWebSockets();

web.Map("/_bwv", b => b.Run(async ctx =>
{
    if (!ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
    using var socket = await ctx.WebSockets.AcceptWebSocketAsync();
    await using var manager = new SocketWebViewManager(
        socket, mauiApp.Services, ui.Blazor, baseUri, files, hostPage, webView.RootComponents.JSComponents);
    // Added before the first message, as MAUI's handler does before it navigates.
    foreach (var root in webView.RootComponents)
        await ui.Blazor.InvokeAsync(() => manager.AddRootComponentAsync(root.ComponentType!, root.Selector!, ParameterView.Empty));
    await manager.RunAsync(ctx.RequestAborted);
}));

// The host page, also for deep links (a last path segment without a dot), with the bridge first in <head>.
var bridge = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "bridge.js"));
web.Use(async (ctx, next) =>
{
    var last = ctx.Request.Path.Value!.Split('/')[^1];
    if (!HttpMethods.IsGet(ctx.Request.Method) || last.Contains('.')) { await next(); return; }
    using var reader = new StreamReader(files.GetFileInfo(hostPage).CreateReadStream());
    var html = Regex.Replace(await reader.ReadToEndAsync(), "<head[^>]*>", m => $"{m.Value}<script>{bridge}</script>");
    ctx.Response.ContentType = "text/html; charset=utf-8";
    ctx.Response.Headers.CacheControl = "no-cache";
    await ctx.Response.WriteAsync(html);
});
web.UseStaticFiles();

Console.WriteLine($"Fenneria ({platform}, data in {dataDir}) on {baseUri}");
await web.RunAsync();
