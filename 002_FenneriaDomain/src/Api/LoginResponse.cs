namespace Fenneria.Domain.Api;

/// <summary>Token and basic profile payload returned after successful login.</summary>
public sealed record LoginResponse(string AccessToken, DateTime ExpiresAt, UserInfo User);
