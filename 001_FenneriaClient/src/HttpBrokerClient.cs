/*
 * Wraps the current user's brokers and broker notifications in HTTP calls under the api/me routes.
 * Every call goes through the ApiClientBase helpers. Lists are awaited so they can be returned as
 * read-only lists.
 */
using Fenneria.Domain.Api;
using Fenneria.Domain.Models;

namespace Fenneria.Client;

public sealed class HttpBrokerClient : ApiClientBase, IBrokerClient
{
    public HttpBrokerClient(HttpClient http) : base(http) { }

    public async Task<IReadOnlyList<Broker>> GetBrokersAsync(CancellationToken ct = default)
        => await GetAsync<List<Broker>>("api/me/brokers", ct).ConfigureAwait(false);

    public Task<Broker> SaveBrokerAsync(Broker broker, CancellationToken ct = default)
        => PostAsync<Broker>("api/me/brokers", broker, ct);

    public Task DeleteBrokerAsync(int brokerId, CancellationToken ct = default)
        => DeleteAsync(ApiRoutes.Broker(brokerId), ct);

    /// <summary>
    /// The request is posted to the notify route, and the server's NotifyBrokersResult comes back
    /// unchanged.
    /// </summary>
    public Task<NotifyBrokersResult> NotifyAsync(NotifyBrokersRequest request, CancellationToken ct = default)
        => PostAsync<NotifyBrokersResult>("api/me/brokers/notify", request, ct);

    /// <summary>
    /// If no value is given, 50 is sent as take in the query string.
    /// </summary>
    public async Task<IReadOnlyList<BrokerNotification>> GetNotificationsAsync(int take = 50, CancellationToken ct = default)
        => await GetAsync<List<BrokerNotification>>(
            Query("api/me/notifications", ("take", take)), ct).ConfigureAwait(false);
}
