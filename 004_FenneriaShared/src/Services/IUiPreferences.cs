namespace Fenneria.Shared.Services;

/// <summary>
/// The UI language and colour theme the user chose, kept by the host across starts. Language values
/// are the <see cref="Localization.UiCulture.Options"/>, theme values the <see cref="ThemeService.Options"/>.
/// </summary>
public interface IUiPreferences
{
    /// <summary>The stored choice, or null when none was made yet.</summary>
    Task<string?> GetLanguageAsync();

    /// <summary>Stores the choice; the host decides how the UI switches to it.</summary>
    Task SetLanguageAsync(string language);

    /// <summary>The stored theme, or null when none was chosen yet.</summary>
    Task<string?> GetThemeAsync();

    Task SetThemeAsync(string theme);
}
