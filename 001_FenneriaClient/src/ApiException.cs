using System.Net;
using Fenneria.Domain;
using Fenneria.Domain.Localization;

namespace Fenneria.Client;

/// <summary>
/// A failed API call. A user-facing error, so MessageFor shows the server's problem detail; without a detail the
/// message is the general text plus the status code. StatusCode is null when no response arrived at all.
/// </summary>
public sealed class ApiException : UserFacingException
{
    public ApiException(HttpStatusCode statusCode, string? detail)
        : base(string.IsNullOrWhiteSpace(detail) ? $"{Texts.Get("Error_Unexpected")} ({(int)statusCode})" : detail)
    {
        StatusCode = statusCode;
        Detail = detail;
    }

    /// <summary>The server was not reached; shown as the network text, so callers catching ApiException see it too.</summary>
    public ApiException(HttpRequestException inner) : base(Texts.Get("Error_Network"), inner) { }

    public HttpStatusCode? StatusCode { get; }
    public bool IsUnauthorized => StatusCode == HttpStatusCode.Unauthorized;
    /// <summary>The "detail" of an application/problem+json body.</summary>
    public string? Detail { get; }
}
