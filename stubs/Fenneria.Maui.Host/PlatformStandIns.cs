// Stand-in for the MAUI platform's Essentials (Preferences, SecureStorage, FileSystem, AppInfo, DeviceInfo, Launcher, Share) on Linux.
using System.Reflection;
using System.Text.Json;
using Fenneria.Domain;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Fenneria.Maui.Host;

/// <summary>
/// Installs file-based implementations behind the Essentials statics the app calls, through their
/// internal setters. Call before MauiProgram.CreateMauiApp(), so nothing captures the unimplemented defaults.
/// </summary>
public static class PlatformStandIns
{
    public static void Install(string dataDir, AppPlatform platform)
    {
        Directory.CreateDirectory(dataDir);
        Set(typeof(Preferences), "SetDefault", new JsonPreferences(Path.Combine(dataDir, "preferences.json")));
        Set(typeof(SecureStorage), "SetDefault", new PlainSecureStorage(new JsonPreferences(Path.Combine(dataDir, "secure-storage.json"))));
        Set(typeof(FileSystem), "SetCurrent", new DataDirFileSystem(dataDir));
        Set(typeof(AppInfo), "SetCurrent", new SharedAssemblyAppInfo());
        Set(typeof(DeviceInfo), "SetCurrent", new SettingDeviceInfo(platform));
        Set(typeof(Launcher), "SetDefault", new FolderLauncher(Path.Combine(dataDir, "opened")));
        Set(typeof(Share), "SetDefault", new FolderShare(Path.Combine(dataDir, "shared")));
    }

    private static void Set(Type type, string method, object implementation) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);

    /// <summary>Copies a file the app hands to the platform into a folder and says so, since there is no viewer or share sheet here.</summary>
    internal static string Deliver(string folder, string path, string fileName, string what)
    {
        Directory.CreateDirectory(folder);
        var target = Path.Combine(folder, Path.GetFileName(fileName));
        File.Copy(path, target, overwrite: true);
        Console.WriteLine($"[{what}] {target}");
        return target;
    }

    internal static void Log(string folder, string what, string line)
    {
        Directory.CreateDirectory(folder);
        File.AppendAllLines(Path.Combine(folder, $"{what}.txt"), [line]);
        Console.WriteLine($"[{what}] {line}");
    }
}

sealed class JsonPreferences(string path) : IPreferences
{
    private readonly Dictionary<string, string> _values =
        File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))! : [];

    private static string K(string key, string? shared) => $"{shared}|{key}";
    public bool ContainsKey(string key, string? sharedName = null) { lock (_values) return _values.ContainsKey(K(key, sharedName)); }
    public void Remove(string key, string? sharedName = null) { lock (_values) { _values.Remove(K(key, sharedName)); Save(); } }
    public void Clear(string? sharedName = null)
    {
        lock (_values) { foreach (var k in _values.Keys.Where(k => k.StartsWith($"{sharedName}|")).ToList()) _values.Remove(k); Save(); }
    }
    /// <summary>
    /// Set and Get accept any T that System.Text.Json can write and read back, unlike MAUI
    /// Preferences, which throws NotSupportedException for types outside its supported set of
    /// primitives, string, DateTime and DateTimeOffset.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (_values) { if (value is null) _values.Remove(K(key, sharedName)); else _values[K(key, sharedName)] = JsonSerializer.Serialize(value); Save(); }
    }
    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        lock (_values) return _values.TryGetValue(K(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json)! : defaultValue;
    }
    private void Save() => File.WriteAllText(path, JsonSerializer.Serialize(_values));
}

/// <summary>Not encrypted: a plain JSON file, for development and tests only.</summary>
sealed class PlainSecureStorage(IPreferences store) : ISecureStorage
{
    public Task<string?> GetAsync(string key) => Task.FromResult(store.Get<string?>(key, null));
    public Task SetAsync(string key, string value) { store.Set(key, value); return Task.CompletedTask; }
    public bool Remove(string key) { var had = store.ContainsKey(key); store.Remove(key); return had; }
    public void RemoveAll() => store.Clear();
}

sealed class DataDirFileSystem(string dataDir) : IFileSystem
{
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(dataDir, "cache")).FullName;
    public string AppDataDirectory => Directory.CreateDirectory(Path.Combine(dataDir, "appdata")).FullName;
    /// <summary>
    /// Reads from the host's output folder, AppContext.BaseDirectory, rather than from an app
    /// package as MAUI does.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

/// <summary>The version of Fenneria.Shared, which UpdateMonitor takes as the running version.</summary>
sealed class SharedAssemblyAppInfo : IAppInfo
{
    private static readonly Version Shared = typeof(Fenneria.Shared.Versioning.UpdateMonitor).Assembly.GetName().Version!;
    public string PackageName => "fenneria";
    public string Name => "fenneria";
    public string VersionString => Shared.ToString(3);
    public Version Version => Shared;
    public string BuildString => Shared.Revision.ToString();
    /// <summary>
    /// Does nothing, unlike MAUI, which opens the app's settings page.
    /// </summary>
    public void ShowSettingsUI() { }
    /// <summary>
    /// Always Light, where MAUI reports the system's current theme.
    /// </summary>
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

/// <summary>The device the app believes it runs on, from the host's Platform setting.</summary>
sealed class SettingDeviceInfo(AppPlatform platform) : IDeviceInfo
{
    /// <summary>
    /// Model, Manufacturer and DeviceType are fixed values here, while MAUI reads them from the
    /// device.
    /// </summary>
    public string Model => "Linux stand-in";
    public string Manufacturer => "Linux";
    public string Name => Environment.MachineName;
    public string VersionString => Environment.OSVersion.VersionString;
    public Version Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => platform switch
    {
        AppPlatform.Windows => DevicePlatform.WinUI,
        AppPlatform.Android => DevicePlatform.Android,
        AppPlatform.iOS => DevicePlatform.iOS,
        AppPlatform.MacCatalyst => DevicePlatform.MacCatalyst,
        _ => DevicePlatform.Unknown
    };
    /// <summary>
    /// Only Phone or Desktop, chosen from the Platform setting, where MAUI reports the device's
    /// real idiom, such as Tablet.
    /// </summary>
    public DeviceIdiom Idiom => platform is AppPlatform.Android or AppPlatform.iOS ? DeviceIdiom.Phone : DeviceIdiom.Desktop;
    public DeviceType DeviceType => DeviceType.Virtual;
}

/// <summary>Files to open land in a folder and links in a list there, as there is no viewer or system browser.</summary>
sealed class FolderLauncher(string folder) : ILauncher
{
    /// <summary>
    /// Always true, unlike MAUI, which asks the system whether an app can handle the URI.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) { PlatformStandIns.Log(folder, "opened", uri.ToString()); return Task.FromResult(true); }
    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        PlatformStandIns.Deliver(folder, request.File!.FullPath, request.File.FileName, "opened");
        return Task.FromResult(true);
    }
}

/// <summary>What the app shares lands in a folder, as there is no share sheet.</summary>
sealed class FolderShare(string folder) : IShare
{
    public Task RequestAsync(ShareTextRequest request)
    {
        PlatformStandIns.Log(folder, "shared", $"{request.Title}: {request.Text} {request.Uri}".Trim());
        return Task.CompletedTask;
    }
    public Task RequestAsync(ShareFileRequest request)
    {
        PlatformStandIns.Deliver(folder, request.File!.FullPath, request.File.FileName, "shared");
        return Task.CompletedTask;
    }
    public Task RequestAsync(ShareMultipleFilesRequest request)
    {
        foreach (var file in request.Files!) PlatformStandIns.Deliver(folder, file.FullPath, file.FileName, "shared");
        return Task.CompletedTask;
    }
}
