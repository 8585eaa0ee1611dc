namespace Fenneria.Domain.Models;

/// <summary>A recruiter or agency the user has on file — target of a "to brokers" notification.</summary>
public class Broker
{
    /// <summary>
    /// Brokers belong to a single user through UserId.
    /// </summary>
    public int Id { get; set; }
    /// <summary>The user whose broker list this record belongs to.</summary>
    public Guid UserId { get; set; }
    public string Company { get; set; } = "";
    public string Email { get; set; } = "";
    public string? ContactName { get; set; }
    public string? Phone { get; set; }
    public string? Notes { get; set; }
    public bool IsActive { get; set; } = true;
    /// <summary>
    /// Which attachment a notification to this broker uses by default.
    /// </summary>
    public AttachmentKind PreferredAttachment { get; set; } = AttachmentKind.Short;
    /// <summary>
    /// Whether customer names are hidden in what this broker receives.
    /// </summary>
    public bool AnonymizeCustomers { get; set; }
    public DateTime CreatedAt { get; set; }
    /// <summary>
    /// Null until this broker has been notified for the first time.
    /// </summary>
    public DateTime? LastNotifiedAt { get; set; }
}

/// <summary>One "to brokers" notification — the record of what was sent and to whom.</summary>
public class BrokerNotification
{
    public int Id { get; set; }
    public Guid UserId { get; set; }
    /// <summary>The broker record the notification went to, if any.</summary>
    public int? BrokerId { get; set; }
    /// <summary>The broker's company and address at the time of sending (the broker may change or disappear later).</summary>
    public string BrokerCompany { get; set; } = "";
    public string BrokerEmail { get; set; } = "";
    public DateTime SentAt { get; set; }
    public DateOnly? AvailableFrom { get; set; }
    public AttachmentKind Attachment { get; set; }
    public string Subject { get; set; } = "";
    public string Message { get; set; } = "";
    /// <summary>
    /// Failed attempts are recorded too, with Error giving the reason.
    /// </summary>
    public bool Success { get; set; }
    public string? Error { get; set; }
}
