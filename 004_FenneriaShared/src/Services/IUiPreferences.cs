namespace Fenneria.Shared.Services;

/// <summary>
/// The UI language the user chose, kept by the host across starts. Values are the
/// <see cref="Localization.UiCulture.Options"/>.
/// </summary>
public interface IUiPreferences
{
    /// <summary>The stored choice, or null when none was made yet.</summary>
    Task<string?> GetLanguageAsync();

    /// <summary>Stores the choice; the host decides how the UI switches to it.</summary>
    Task SetLanguageAsync(string language);
}
