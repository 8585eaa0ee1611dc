using System.Globalization;
using System.Resources;

namespace Fenneria.Domain.Localization;

/// <summary>
/// Feste Oberflächentexte der App selbst. Sie sind kein Profilinhalt
/// und werden nicht übersetzt. Die Auswahl folgt der Kultur des aktuellen Threads.
/// </summary>
public static class Texts
{
    private static readonly ResourceManager Resources =
        new("Fenneria.Domain.Localization.Texts", typeof(Texts).Assembly);

    /// <summary>
    /// Missing keys return the key itself, so an untranslated text is visible rather than blank.
    /// </summary>
    public static string Get(string key) =>
        Resources.GetString(key, CultureInfo.CurrentUICulture) ?? key;

    /// <summary>
    /// Argument formatting uses CurrentCulture while the template follows CurrentUICulture;
    /// CultureScope sets both together.
    /// </summary>
    public static string Format(string key, params object[] args) =>
        string.Format(CultureInfo.CurrentCulture, Get(key), args);

    /// <summary>
    /// Unlike Get, returns null when missing so callers can pick their own fallback.
    /// </summary>
    public static string? Find(string key) =>
        Resources.GetString(key, CultureInfo.CurrentUICulture);
}
