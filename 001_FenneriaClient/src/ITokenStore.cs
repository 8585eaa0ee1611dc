/*
 * Defines where the client keeps its session: it can be read, saved and cleared. The in-memory
 * version holds at most one session, for the life of the instance.
 */
namespace Fenneria.Client;

public interface ITokenStore
{
    Task<ClientSession?> GetAsync(CancellationToken ct = default);
    Task SaveAsync(ClientSession session, CancellationToken ct = default);
    Task ClearAsync(CancellationToken ct = default);
}

public sealed class InMemoryTokenStore : ITokenStore
{
    /// <summary>
    /// A save replaces the previous session, and a clear sets it to null. Tokens are ignored
    /// because every call completes synchronously.
    /// </summary>
    private ClientSession? _session;
    public Task<ClientSession?> GetAsync(CancellationToken ct = default) => Task.FromResult(_session);
    public Task SaveAsync(ClientSession session, CancellationToken ct = default) { _session = session; return Task.CompletedTask; }
    public Task ClearAsync(CancellationToken ct = default) { _session = null; return Task.CompletedTask; }
}
