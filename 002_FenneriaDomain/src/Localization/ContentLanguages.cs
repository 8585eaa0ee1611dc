using System.Globalization;

namespace Fenneria.Domain.Localization;

/// <summary>
/// Sprachen der App und der Profilplattform. Ein Lebenslauf kann weitere Sprachen
/// enthalten — dafür gibt es die Übersetzungen vom Server.
/// </summary>
public static class ContentLanguages
{
    public const string German = "de";
    public const string English = "en";
    public const string Spanish = "es";

    /// <summary>Sprachen, in denen Profilwerte vorliegen können.</summary>
    public static IReadOnlyList<string> Profile { get; } = [German, English, Spanish];

    /// <summary>Oberflächensprachen der App: nur Deutsch und Englisch.</summary>
    public static IReadOnlyList<string> Ui { get; } = [German, English];

    /// <summary>
    /// A null code returns false instead of reaching the list lookup; comparison is case-sensitive,
    /// so "DE" is not a profile language.
    /// </summary>
    public static bool IsProfileLanguage(string code) => code is not null && Profile.Contains(code);
    public static bool IsUiLanguage(string code) => code is not null && Ui.Contains(code);

    /// <summary>
    /// Die Kultur einer Sprache. Maßgeblich für Datums- und Zahlenformate —
    /// „15.01.2016" darf es in keinem englischen Lebenslauf geben.
    /// Die Orts- und Maß-Culture `de-DE` ist fest; `CurrentCulture` gehört dem
    /// Renderer und wird nur dafür auf die Ausgabesprache gelegt.
    /// </summary>
    public static CultureInfo Culture(string code) => CultureInfo.GetCultureInfo(code switch
    {
        English => "en-US",
        Spanish => "es-ES",
        _ => "de-DE",
    });

    public static string Of(CultureInfo culture)
    {
        // Falls back to German for any culture whose two-letter code is not a profile language,
        // e.g. "fr-FR" gives "de", never an empty or unknown code.
        var language = culture.TwoLetterISOLanguageName;
        return IsProfileLanguage(language) ? language : German;
    }

    /// <summary>Die App zeigt nur Deutsch und Englisch; alles andere fällt auf Deutsch zurück.</summary>
    public static string CurrentUi => Of(CultureInfo.CurrentUICulture) is var language && IsUiLanguage(language) ? language : German;

    /// <summary>
    /// Without a resource entry the raw code is shown, so a new language displays as "es" until
    /// "Language_es" exists.
    /// </summary>
    public static string DisplayName(string code) => Texts.Find($"Language_{code}") ?? code;

    /// <summary>
    /// Any code other than English or Spanish, including unknown ones, is named "Deutsch", matching
    /// the culture fallback.
    /// </summary>
    public static string NativeName(string code) => code switch
    {
        English => "English",
        Spanish => "Español",
        _ => "Deutsch",
    };
}
