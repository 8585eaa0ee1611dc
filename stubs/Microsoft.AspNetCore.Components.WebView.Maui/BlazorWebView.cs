// Stand-in for MAUI's BlazorWebView (package Microsoft.AspNetCore.Components.WebView.Maui, not served here).
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components.Web;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>Holds what the page declares; the platform stand-in (stubs/Fenneria.Maui.Host) serves it to a browser.</summary>
public class BlazorWebView : View
{
    public static readonly BindableProperty HostPageProperty =
        BindableProperty.Create(nameof(HostPage), typeof(string), typeof(BlazorWebView));

    public string? HostPage
    {
        get => (string?)GetValue(HostPageProperty);
        set => SetValue(HostPageProperty, value);
    }

    public RootComponentsCollection RootComponents { get; } = new();
}

public class RootComponentsCollection : ObservableCollection<RootComponent>, IJSComponentConfiguration
{
    public JSComponentConfigurationStore JSComponents { get; } = new();
}

public class RootComponent
{
    public string? Selector { get; set; }

    [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)]
    public Type? ComponentType { get; set; }
}

public interface IMauiBlazorWebViewBuilder
{
    IServiceCollection Services { get; }
}
