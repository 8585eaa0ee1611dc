// Stand-in for MAUI's AddMauiBlazorWebView (package Microsoft.AspNetCore.Components.WebView.Maui, not served here).
using Microsoft.AspNetCore.Components.WebView.Maui;

namespace Microsoft.Extensions.DependencyInjection;

public static class BlazorWebViewServiceCollectionExtensions
{
    /// <summary>Hands on to the served Microsoft.AspNetCore.Components.WebView, as the real package does.</summary>
    public static IMauiBlazorWebViewBuilder AddMauiBlazorWebView(this IServiceCollection services)
    {
        services.AddBlazorWebView();
        return new Builder(services);
    }

    private sealed record Builder(IServiceCollection Services) : IMauiBlazorWebViewBuilder;
}
