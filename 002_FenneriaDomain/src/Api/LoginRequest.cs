namespace Fenneria.Domain.Api;

/// <summary>Body of api/auth/login.</summary>
public sealed record LoginRequest(string Email, string Password);
