using System.Globalization;
using System.Resources;

namespace Fenneria.Shared.Localization;

/// <summary>
/// The AppStrings texts without dependency injection, for static helpers such as the release
/// texts. Reads the same resources as <c>IStringLocalizer&lt;AppStrings&gt;</c>.
/// </summary>
public static class AppText
{
    private static readonly ResourceManager Resources =
        new("Fenneria.Shared.Localization.AppStrings", typeof(AppStrings).Assembly);

    /// <summary>
    /// A missing key returns the key itself, as the localizer does, so a gap shows on screen.
    /// </summary>
    public static string Get(string key) =>
        Resources.GetString(key, CultureInfo.CurrentUICulture) ?? key;

    public static string Format(string key, params object[] args) =>
        string.Format(CultureInfo.CurrentCulture, Get(key), args);
}
