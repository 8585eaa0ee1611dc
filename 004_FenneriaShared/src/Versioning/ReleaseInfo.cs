/*
 * Loads release metadata over HTTP and supplies the localized texts for the release info dialog
 * and the update prompt. HttpReleaseSource reads the version endpoint as JSON and turns an empty
 * body into an exception. ReleaseTexts builds each string from AppText resource keys on every
 * read, formatting version numbers, per-mode update hints and download sizes.
 */
using System.Globalization;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.Extensions.Localization;
using Fenneria.Domain.Versioning;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Versioning;

namespace Fenneria.Shared.Versioning;

/// <summary>
/// Fetches release metadata from the backend's version endpoint.
/// </summary>
public sealed class HttpReleaseSource(HttpClient http) : IReleaseSource
{
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public async Task<VersionResponse> GetVersionsAsync(
        CancellationToken ct = default)
    {
        // The relative path resolves against the HttpClient's BaseAddress, and web defaults use
        // camel-cased, case-insensitive property matching. A JSON null body deserializes to null
        // and is turned into a JsonException, so callers get either a value or an exception.
        return await http.GetFromJsonAsync<VersionResponse>(
            "api/version", Json, ct)
            ?? throw new JsonException("Empty version response.");
    }
}

/// <summary>
/// UI strings for the release info dialog and the update prompt.
/// </summary>
internal static class ReleaseTexts
{
    public static string InfoButton => AppText.Format("Release_InfoButton", "fenneria");
    public static string Close => AppText.Get("Common_Close");

    public static string Version(AppVersion version) =>
        AppText.Format("Release_Version", version.Number, version.Build);

    public static string UpToDate => AppText.Get("Release_UpToDate");
    public static string Checking => AppText.Get("Release_Checking");
    public static string CheckFailed => AppText.Get("Release_CheckFailed");
    public static string UpdateTitle => AppText.Get("Release_UpdateTitle");

    public static string UpdateText(AppRelease release, AppVersion current) =>
        AppText.Format("Release_UpdateText",
            release.Version, release.Build, current.Number, current.Build);

    /// <summary>
    /// Modes outside the three listed produce an empty hint.
    /// </summary>
    public static string UpdateHint(UpdateMode mode) => mode switch
    {
        UpdateMode.Reload => AppText.Get("Release_HintReload"),
        UpdateMode.Installer => AppText.Format("Release_HintInstaller", "fenneria"),
        UpdateMode.Browser => AppText.Get("Release_HintBrowser"),
        _ => string.Empty
    };

    public static string Install => AppText.Get("Release_Install");
    public static string Installing => AppText.Get("Release_Installing");
    public static string Later => AppText.Get("Release_Later");

    public static string DownloadsTitle => AppText.Format("Release_DownloadsTitle", "fenneria");
    public static string DownloadsText => AppText.Get("Release_DownloadsText");
    public static string AndroidApp => AppText.Get("Release_AndroidApp");
    public static string WindowsApp => AppText.Get("Release_WindowsApp");
    public static string AndroidHint => AppText.Get("Release_AndroidHint");
    public static string WindowsHint => AppText.Get("Release_WindowsHint");

    public static string DownloadMeta(AppRelease release)
    {
        var meta = AppText.Format("Release_Version", release.Version, release.Build);
        // Without a known size, the text is only the version line.
        if (release.Size is not { } bytes)
        {
            return meta;
        }

        // Rounds bytes to whole mebibytes with Math.Round's default midpoint-to-even rule and
        // never shows less than 1. For example, 3,670,016 bytes is 3.5 and shows 4, while 500,000
        // bytes is about 0.48, rounds to 0 and is raised to 1.
        var megabytes = Math.Max(1, (int)Math.Round(bytes / (1024.0 * 1024.0)));
        return $"{meta} · {megabytes.ToString(CultureInfo.CurrentCulture)} MB";
    }

    public static string MoreAbout =>
        AppText.Format("Release_MoreAbout", "fenneria");

    public static string Imprint => AppText.Get("Release_Imprint");
    public static string Privacy => AppText.Get("Release_Privacy");

    public static string ProductOf =>
        AppText.Format("Release_ProductOf", "valsarex GmbH");

    /// <summary>
    /// The year comes from the local clock each time the property is read.
    /// </summary>
    public static string Copyright =>
        $"© {DateTime.Now.Year} {"valsarex GmbH"}";
}
