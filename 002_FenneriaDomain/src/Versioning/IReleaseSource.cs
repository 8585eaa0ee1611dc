/*
 * Declares one asynchronous call that fetches a VersionResponse, with optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Fenneria.Domain.Models;

namespace Fenneria.Domain.Versioning;

public interface IReleaseSource
{
    Task<VersionResponse> GetVersionsAsync(CancellationToken ct = default);
}
