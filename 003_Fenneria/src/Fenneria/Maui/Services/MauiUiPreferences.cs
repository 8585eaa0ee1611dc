using Microsoft.AspNetCore.Components;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Maui.Services;

/// <summary>
/// The UI language and theme live in the app's preferences, so they hold across restarts.
/// </summary>
public sealed class MauiUiPreferences(NavigationManager navigation) : IUiPreferences
{
    private const string LanguageKey = "ui.language";
    private const string ThemeKey = "ui.theme";

    /// <summary>Read synchronously, because MauiProgram applies it before the first render.</summary>
    public static string Stored => Preferences.Default.Get(LanguageKey, "system");

    public Task<string?> GetLanguageAsync() => Task.FromResult(Preferences.Default.Get<string?>(LanguageKey, null));

    /// <summary>
    /// Rendered text does not follow a culture change, so the page is loaded again to show
    /// every screen in the new language.
    /// </summary>
    public Task SetLanguageAsync(string language)
    {
        Preferences.Default.Set(LanguageKey, language);
        UiCulture.Apply(language);
        navigation.NavigateTo(navigation.Uri, forceLoad: true);
        return Task.CompletedTask;
    }

    public Task<string?> GetThemeAsync() => Task.FromResult(Preferences.Default.Get<string?>(ThemeKey, null));

    public Task SetThemeAsync(string theme)
    {
        Preferences.Default.Set(ThemeKey, theme);
        return Task.CompletedTask;
    }
}
