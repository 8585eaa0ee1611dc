using System.Globalization;
using Fenneria.Domain.Localization;

namespace Fenneria.Shared.Localization;

/// <summary>
/// The UI language choice: "system" or one of the UI languages. The choice is stored as given and
/// resolved to a culture only when it is applied.
/// </summary>
public static class UiCulture
{
    public const string System = "system";

    /// <summary>"system" first, then the UI languages in the order of ContentLanguages.Ui.</summary>
    public static IReadOnlyList<string> Options { get; } = [System, .. ContentLanguages.Ui];

    /// <summary>
    /// Anything that is not a UI language, including null, counts as "system".
    /// </summary>
    public static string Normalize(string? stored) =>
        stored is not null && ContentLanguages.IsUiLanguage(stored) ? stored : System;

    /// <summary>
    /// "system" takes the operating system's UI language; a language the app does not offer
    /// falls back to German, as ContentLanguages.CurrentUi does.
    /// </summary>
    public static CultureInfo Resolve(string? choice)
    {
        var language = Normalize(choice);
        if (language == System)
        {
            language = ContentLanguages.Of(CultureInfo.InstalledUICulture);
            if (!ContentLanguages.IsUiLanguage(language)) language = ContentLanguages.German;
        }

        return ContentLanguages.Culture(language);
    }

    /// <summary>
    /// Sets the culture for this thread and as the default for every thread started later, so
    /// texts, dates and numbers all follow the choice.
    /// </summary>
    public static void Apply(string? choice)
    {
        var culture = Resolve(choice);
        CultureInfo.DefaultThreadCurrentCulture = culture;
        CultureInfo.DefaultThreadCurrentUICulture = culture;
        CultureInfo.CurrentCulture = culture;
        CultureInfo.CurrentUICulture = culture;
    }
}
