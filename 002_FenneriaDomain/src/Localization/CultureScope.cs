using System.Globalization;

namespace Fenneria.Domain.Localization;

/// <summary>
/// Setzt die aktuelle Kultur für die Dauer eines Renderns — der PDF-Renderer
/// (`DateOnly.ToString(), CultureInfo.CurrentCulture`) folgt ihr, nicht der
/// Kultur des Datums.
/// </summary>
public sealed class CultureScope : IDisposable
{
    /// <summary>
    /// Captured in field initializers, which run before the constructor body, so the previous
    /// cultures are saved before being replaced.
    /// </summary>
    private readonly CultureInfo culture = CultureInfo.CurrentCulture;
    private readonly CultureInfo uiCulture = CultureInfo.CurrentUICulture;

    private CultureScope(CultureInfo target)
    {
        CultureInfo.CurrentCulture = target;
        CultureInfo.CurrentUICulture = target;
    }

    public static CultureScope For(string languageCode) =>
        new(ContentLanguages.Culture(languageCode));

    public void Dispose()
    {
        // Restores both cultures on the calling thread; disposing on another thread would leave
        // the original thread switched.
        CultureInfo.CurrentCulture = culture;
        CultureInfo.CurrentUICulture = uiCulture;
    }
}
