using System.Text.Json;
using Fenneria.Client;
using Fenneria.Domain.Api;

namespace Fenneria.Maui.Services;

/// <summary>
/// Keeps the session in the platform's secure storage, so a restarted app is still signed in.
/// </summary>
public sealed class SecureStorageTokenStore : ITokenStore
{
    private const string Key = "fenneria.session";

    public async Task<ClientSession?> GetAsync(CancellationToken ct = default)
    {
        var json = await SecureStorage.Default.GetAsync(Key);
        return json is null ? null : JsonSerializer.Deserialize<ClientSession>(json, FenneriaJson.Options);
    }

    public Task SaveAsync(ClientSession session, CancellationToken ct = default) =>
        SecureStorage.Default.SetAsync(Key, JsonSerializer.Serialize(session, FenneriaJson.Options));

    public Task ClearAsync(CancellationToken ct = default)
    {
        SecureStorage.Default.Remove(Key);
        return Task.CompletedTask;
    }
}
