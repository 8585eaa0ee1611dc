namespace Fenneria.Domain.Api;

/// <summary>Dashboard payload for the signed-in consultant.</summary>
public sealed class UserHome
{
    /// <summary>Profile display name.</summary>
    public string DisplayName { get; set; } = "";

    /// <summary>Profile completeness in percent.</summary>
    public int Completeness { get; set; }

    /// <summary>Total number of skills.</summary>
    public int SkillCount { get; set; }

    /// <summary>Number of highlighted top skills.</summary>
    public int TopSkillCount { get; set; }

    /// <summary>Number of skills awaiting admin approval.</summary>
    public int PendingSkillCount { get; set; }

    /// <summary>Number of projects.</summary>
    public int ProjectCount { get; set; }

    /// <summary>Number of brokers.</summary>
    public int BrokerCount { get; set; }

    /// <summary>Number of brokers with an active status.</summary>
    public int ActiveBrokerCount { get; set; }

    /// <summary>Number of generated profile exports.</summary>
    public int ExportCount { get; set; }

    /// <summary>Number of broker notification actions.</summary>
    public int NotificationCount { get; set; }

    /// <summary>UTC time of the latest export.</summary>
    public DateTime? LastExportAt { get; set; }

    /// <summary>UTC time of the latest broker notification.</summary>
    public DateTime? LastNotificationAt { get; set; }

    /// <summary>UTC time of the latest profile change.</summary>
    public DateTime? ProfileUpdatedAt { get; set; }

    /// <summary>Important missing sections.</summary>
    public List<string> MissingItems { get; set; } = [];

    /// <summary>Availability information.</summary>
    public AvailabilityInfo Availability { get; set; } = new();

    /// <summary>Recent user-owned activity.</summary>
    public List<ActivityItem> RecentActivities { get; set; } = [];
}

/// <summary>Consultant availability information.</summary>
public sealed class AvailabilityInfo
{
    /// <summary>Date from which the consultant is available.</summary>
    public DateOnly? AvailableFrom { get; set; }

    /// <summary>Availability in percent.</summary>
    public int? Percent { get; set; }

    /// <summary>Remote, hybrid, or onsite work mode.</summary>
    public WorkMode Mode { get; set; }

    /// <summary>Additional availability note.</summary>
    public string? Note { get; set; }

    /// <summary>UTC time of the last availability update.</summary>
    public DateTime? UpdatedAt { get; set; }
}

/// <summary>User request for adding a skill.</summary>
public sealed class AddSkillRequest
{
    /// <summary>Existing skill ID; omitted when a new skill is proposed.</summary>
    public int? SkillId { get; set; }

    /// <summary>Name for a newly proposed skill.</summary>
    public string? NewSkillName { get; set; }

    /// <summary>Existing or chosen category ID for a proposed skill.</summary>
    public int? CategoryId { get; set; }

    /// <summary>Skill level from 1 to 5.</summary>
    public int Level { get; set; } = 3;

    /// <summary>Marks the skill as a highlighted top skill.</summary>
    public bool IsTopSkill { get; set; }

    /// <summary>Optional skill note.</summary>
    public string? Note { get; set; }
}

/// <summary>User-selected export options.</summary>
public sealed class ExportOptions
{
    /// <summary>Export kind.</summary>
    public ProfileExportKind Kind { get; set; } = ProfileExportKind.Long;

    /// <summary>Includes the profile photo where the layout supports it.</summary>
    public bool IncludePhoto { get; set; } = true;

    /// <summary>Pseudonymizes customer names.</summary>
    public bool AnonymizeCustomers { get; set; }

    /// <summary>Hides contact details.</summary>
    public bool HideContactDetails { get; set; }

    /// <summary>Optional target language override.</summary>
    public string? Language { get; set; }
}

/// <summary>Generated file returned to clients.</summary>
public sealed class FileDownload
{
    /// <summary>Server-created file name.</summary>
    public string FileName { get; set; } = "";

    /// <summary>MIME type.</summary>
    public string ContentType { get; set; } = "application/pdf";

    /// <summary>File content.</summary>
    public byte[] Content { get; set; } = [];
}

/// <summary>Request for sending profile information to brokers.</summary>
public sealed class NotifyBrokersRequest
{
    /// <summary>Broker IDs; empty means all brokers.</summary>
    public List<int> BrokerIds { get; set; } = [];

    /// <summary>Email subject.</summary>
    public string? Subject { get; set; }

    /// <summary>Additional cover message.</summary>
    public string? Message { get; set; }

    /// <summary>Optional attachment kind.</summary>
    public AttachmentKind? Attachment { get; set; }

    /// <summary>Optional email language.</summary>
    public string? Language { get; set; }
}

/// <summary>Result of a broker notification action.</summary>
public sealed class NotifyBrokersResult
{
    /// <summary>Number of successfully sent emails.</summary>
    public int Sent { get; set; }

    /// <summary>Number of failed emails.</summary>
    public int Failed { get; set; }

    /// <summary>Persisted notification entries.</summary>
    public List<Fenneria.Domain.Models.BrokerNotification> Notifications { get; set; } = [];
}

/// <summary>Activity entry.</summary>
public sealed class ActivityItem
{
    /// <summary>Activity ID.</summary>
    public long Id { get; set; }

    /// <summary>UTC timestamp.</summary>
    public DateTime Timestamp { get; set; }

    /// <summary>Activity type.</summary>
    public ActivityType Type { get; set; }

    /// <summary>App or API platform.</summary>
    public AppPlatform Platform { get; set; }

    /// <summary>Related user ID.</summary>
    public Guid? UserId { get; set; }

    /// <summary>Related profile name.</summary>
    public string? UserName { get; set; }

    /// <summary>Short details.</summary>
    public string? Details { get; set; }
}
