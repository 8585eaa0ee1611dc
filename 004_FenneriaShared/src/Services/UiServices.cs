using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor;

namespace Fenneria.Shared.Services;

/// <summary>
/// Registration of what the UI itself needs. The host adds its own services (environment, files,
/// session, preferences), the API clients and the update feature.
/// </summary>
public static class UiServices
{
    public static IServiceCollection AddFenneriaUi(this IServiceCollection services)
    {
        // No ResourcesPath: AppStrings' own namespace already points at Localization/AppStrings.resx.
        services.AddLocalization();
        // The host never registers the component library itself, so it is done here with the UI.
        services.AddSyncfusionBlazor();
        // Scoped like IJSRuntime, so each web view has its own theme and toast subscribers.
        services.AddScoped<ThemeService>();
        services.AddScoped<ToastService>();
        return services;
    }
}
