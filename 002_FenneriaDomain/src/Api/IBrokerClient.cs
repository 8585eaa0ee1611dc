/*
 * Declares asynchronous broker operations: listing, saving and deleting brokers, sending a
 * notification request, and reading past notifications.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Fenneria.Domain.Api;

public interface IBrokerClient
{
    Task<IReadOnlyList<Fenneria.Domain.Models.Broker>> GetBrokersAsync(CancellationToken ct = default);
    Task<Fenneria.Domain.Models.Broker> SaveBrokerAsync(Fenneria.Domain.Models.Broker broker, CancellationToken ct = default);
    Task DeleteBrokerAsync(int brokerId, CancellationToken ct = default);
    Task<NotifyBrokersResult> NotifyAsync(NotifyBrokersRequest request, CancellationToken ct = default);
    /// <summary>
    /// Omitting take asks for 50 notifications, and the cancellation token then also falls back to
    /// default.
    /// </summary>
    Task<IReadOnlyList<Fenneria.Domain.Models.BrokerNotification>> GetNotificationsAsync(int take = 50, CancellationToken ct = default);
}
