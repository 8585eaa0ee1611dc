using Microsoft.Extensions.DependencyInjection;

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
        // Scoped like IJSRuntime, so each web view applies the theme itself and has its own toast subscribers.
        services.AddScoped<ThemeService>();
        services.AddScoped<ToastService>();
        return services;
    }
}
