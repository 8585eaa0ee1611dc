namespace Fenneria.Domain.Models;

/// <summary>
/// One usage event from a client or from the website: app start/interaction, sign-in/sign-out and the like.
/// </summary>
public class ActivityLog
{
    /// <summary>
    /// The key is a long because a row is written for each usage event.
    /// </summary>
    public long Id { get; set; }
    /// <summary>The signed-in user the event belongs to; null for events without a sign-in (e.g. a failed login).</summary>
    public Guid? UserId { get; set; }
    /// <summary>
    /// Type and Platform together tell where the event came from, whether an app or the website.
    /// </summary>
    public ActivityType Type { get; set; }
    public AppPlatform Platform { get; set; }
    /// <summary>When the event happened.</summary>
    public DateTime Timestamp { get; set; }
    /// <summary>Free-form context, e.g. the page name, "key: value" pairs, or the sign-in error message.</summary>
    public string? Details { get; set; }
}
