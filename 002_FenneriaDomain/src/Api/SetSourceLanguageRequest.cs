/*
 * Immutable request carrying one language string; record equality compares that value.
 */
namespace Fenneria.Domain.Api;

public sealed record SetSourceLanguageRequest(string Language);
