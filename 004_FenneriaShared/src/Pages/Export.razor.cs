/*
 * Blazor page where a signed-in user picks an export kind, privacy options and a language, then
 * gets the profile export as a file to save, share or preview. On start it loads the translation
 * overview to build the language list. All three actions go through CreateAsync, which sends a
 * copy of the options to the profile client, keeps busy set during the call and turns failures
 * into an error toast and a null result. The preview becomes a browser object URL through JS
 * interop; the previous URL is revoked before a new one is made and again on disposal.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Localization;
using Fenneria.Shared.Components;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Pages;

/// <summary>Choose what should be exported and produce it as a file.</summary>
[Authorize]
[Route("/export")]
public partial class Export : ComponentBase, IAsyncDisposable
{
    [Inject]
    private ToastService Toasts { get; set; } = default!;

    [Inject]
    private IJSRuntime JS { get; set; } = default!;

    /// <summary>Plattformunterschiede kapselt der Dienst.</summary>
    [Inject]
    private IAppEnvironment Environment { get; set; } = default!;

    [Inject]
    private IFileService Files { get; set; } = default!;

    [Inject]
    private ITranslationClient Translations { get; set; } = default!;

    /// <summary>Geladener Stand der Sprachen; null, wenn das Laden fehlschlug.</summary>
    private List<(string Language, bool Exists)>? languages;

    [SupplyParameterFromQuery(Name = "language")]
    public string? RequestedLanguage { get; set; }

    [Inject]
    private IProfileClient Profiles { get; set; } = default!;

    /// <summary>Localized strings (resource-based, <see cref="AppStrings"/>).</summary>
    [Inject]
    private IStringLocalizer<AppStrings> L { get; set; } = default!;

    /// <summary>
    /// The defaults are a long export with photo. A null Language means the source language.
    /// </summary>
    private readonly ExportOptions options = new() { Kind = ProfileExportKind.Long, IncludePhoto = true };
    private ProfileTranslationOverview? translations;
    private string sourceLanguage = "de";
    private bool busy;

    /// <summary>
    /// Falls back to the source language when none is chosen, so it reads "de" until the overview
    /// has loaded.
    /// </summary>
    private string Language => options.Language ?? sourceLanguage;

    /// <summary>Fortschritt der gewählten Sprache; null für die Ausgangssprache.</summary>
    private ProfileTranslationStatus? SelectedStatus
        => translations?.Translations.FirstOrDefault(t => t.Language == Language);

    protected override async Task OnInitializedAsync()
    {
        try
        {
            translations = await Translations.GetOverviewAsync();
            sourceLanguage = translations.SourceLanguage;
            // The source language comes first and always counts as existing, followed by each
            // translation with its own Exists flag.
            languages = [(sourceLanguage, true), .. translations.Translations.Select(t => (t.Language, t.Exists))];
            // The query value is used only if it is a profile language with an existing
            // translation; otherwise options.Language stays null.
            if (ContentLanguages.IsProfileLanguage(RequestedLanguage)
                && languages.Any(l => l.Language == RequestedLanguage && l.Exists))
                options.Language = RequestedLanguage;
        }
        catch (Exception)
        {
            languages = null;
        }
    }

    private void Choose(ProfileExportKind kind) => options.Kind = kind;

    /// <summary>Voransicht nur da, wo der Browser PDF-Vorschau anbietet.</summary>
    private bool ShowPreviewColumn => Files.SupportsInlinePreview;

    /// <summary>
    /// Copies the current choices into a new object. An explicit choice of the source language is
    /// sent as null, the same as no choice.
    /// </summary>
    private ExportOptions Snapshot() => new()
    {
        Kind = options.Kind,
        AnonymizeCustomers = options.AnonymizeCustomers,
        HideContactDetails = options.HideContactDetails,
        IncludePhoto = options.IncludePhoto,
        Language = options.Language == sourceLanguage ? null : options.Language
    };

    private async Task<FileDownload?> CreateAsync()
    {
        // Reset in finally, so busy clears after both success and failure.
        busy = true;
        try
        {
            lastFile = await Profiles.ExportAsync(Snapshot());
            return lastFile;
        }
        catch (Exception ex)
        {
            // After the toast, callers get null and stop without saving, sharing or previewing.
            await Toasts.ErrorAsync(L["Export_Failed"], UserFacingException.MessageFor(ex));
            return null;
        }
        finally
        {
            busy = false;
        }
    }

    /// <summary>Erzeugt die Datei und übergibt sie dem Dienst.</summary>
    private async Task DownloadAsync()
    {
        var file = await CreateAsync();
        if (file is null) return;
        await Files.SaveAndOpenAsync(file);
        // This toast appears only after SaveAndOpenAsync completes, because an exception from it
        // is not caught here.
        await Toasts.SuccessAsync(L["Export_Created", Labels.ToDisplay(options.Kind)], file.FileName);
    }

    /// <summary>Teilen an die zugehörige Stelle des Geräts.</summary>
    private async Task ShareAsync()
    {
        var file = await CreateAsync();
        if (file is not null)
            await Files.ShareAsync(file);
    }

    /// <summary>Zeigt das erzeugte PDF eingebettet, ohne Datei- oder Popup-Fenster.</summary>
    private async Task PreviewAsync()
    {
        var file = await CreateAsync();
        if (file is null) return;
        // Revoking first keeps at most one preview object URL alive per page.
        await RevokeAsync();
        using var stream = new MemoryStream(file.Content);
        // Hands the bytes to the JS function as a stream; leaveOpen false lets the stream be
        // closed with the reference.
        using var reference = new DotNetStreamReference(stream, leaveOpen: false);
        previewUrl = await JS.InvokeAsync<string>("fenneria.createObjectUrl", file.ContentType, reference);
    }

    private async Task RevokeAsync()
    {
        if (previewUrl is null) return;
        // A disconnected JS runtime is ignored, and previewUrl is still cleared.
        try { await JS.InvokeVoidAsync("fenneria.revokeObjectUrl", previewUrl); }
        catch (JSDisconnectedException) { }
        previewUrl = null;
    }

    private string? previewUrl;
    private FileDownload? lastFile;

    /// <summary>
    /// Releases any remaining preview URL when the page goes away.
    /// </summary>
    public async ValueTask DisposeAsync() => await RevokeAsync();
}
