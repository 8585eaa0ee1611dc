using Fenneria.Domain.Api;

namespace Fenneria.Shared.Services;

/// <summary>
/// Hands a created file (the exported PDF) to the device: save and open, or share.
/// </summary>
public interface IFileService
{
    /// <summary>Whether the page can show a PDF itself, in an iframe.</summary>
    bool SupportsInlinePreview { get; }

    Task SaveAndOpenAsync(FileDownload file);

    Task ShareAsync(FileDownload file);
}
