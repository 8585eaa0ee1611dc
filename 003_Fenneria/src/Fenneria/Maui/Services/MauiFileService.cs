using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Shared.Services;

namespace Fenneria.Maui.Services;

/// <summary>
/// Files from the server are written to the cache directory first, because the platform's
/// viewer and share sheet take a file path, not bytes.
/// </summary>
public sealed class MauiFileService(IAppEnvironment environment) : IFileService
{
    /// <summary>Android's WebView has no PDF viewer; WebView2 and WKWebView show PDFs in a frame.</summary>
    public bool SupportsInlinePreview => environment.Platform != AppPlatform.Android;

    public async Task SaveAndOpenAsync(FileDownload file)
    {
        var path = await SaveAsync(file);
        await Launcher.Default.OpenAsync(new OpenFileRequest(file.FileName, new ReadOnlyFile(path, file.ContentType)));
    }

    public async Task ShareAsync(FileDownload file)
    {
        var path = await SaveAsync(file);
        await Share.Default.RequestAsync(new ShareFileRequest(file.FileName, new ShareFile(path, file.ContentType)));
    }

    private static async Task<string> SaveAsync(FileDownload file)
    {
        var path = Path.Combine(FileSystem.CacheDirectory, file.FileName);
        await File.WriteAllBytesAsync(path, file.Content);
        return path;
    }
}
