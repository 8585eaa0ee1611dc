namespace Fenneria.Domain.Api;

/// <summary>User account in the portal administration.</summary>
public sealed class AdminUser
{
    /// <summary>Profile ID.</summary>
    public Guid Id { get; set; }

    /// <summary>Login email address.</summary>
    public string Email { get; set; } = "";

    /// <summary>Display name.</summary>
    public string DisplayName { get; set; } = "";

    /// <summary>Indicates administrator privileges.</summary>
    public bool IsAdmin { get; set; }

    /// <summary>Indicates whether the user may sign in.</summary>
    public bool IsActive { get; set; }

    /// <summary>UTC time when the account was created.</summary>
    public DateTime CreatedAt { get; set; }

    /// <summary>UTC time of the last successful sign-in.</summary>
    public DateTime? LastLoginAt { get; set; }

    /// <summary>Profile completeness in percent.</summary>
    public int Completeness { get; set; }

    /// <summary>Availability start date.</summary>
    public DateOnly? AvailableFrom { get; set; }

    /// <summary>Number of skills.</summary>
    public int SkillCount { get; set; }

    /// <summary>Number of projects.</summary>
    public int ProjectCount { get; set; }

    /// <summary>Number of brokers.</summary>
    public int BrokerCount { get; set; }

    /// <summary>Number of profile exports.</summary>
    public int ExportCount { get; set; }
}

/// <summary>Partial editing of a portal user.</summary>
public sealed class AdminUserUpdate
{
    /// <summary>User ID.</summary>
    public Guid Id { get; set; }

    /// <summary>Display name.</summary>
    public string DisplayName { get; set; } = "";

    /// <summary>Administrator privileges.</summary>
    public bool IsAdmin { get; set; }

    /// <summary>Active state.</summary>
    public bool IsActive { get; set; }
}

/// <summary>Request for creating a portal user.</summary>
public sealed class CreateUserRequest
{
    /// <summary>Login email address.</summary>
    public string Email { get; set; } = "";

    /// <summary>First name.</summary>
    public string FirstName { get; set; } = "";

    /// <summary>Last name.</summary>
    public string LastName { get; set; } = "";

    /// <summary>Administrator privileges.</summary>
    public bool IsAdmin { get; set; }

    /// <summary>Optional initial password; generated when omitted.</summary>
    public string? Password { get; set; }
}

/// <summary>Result of creating a portal user.</summary>
public sealed class CreateUserResult
{
    /// <summary>Created account.</summary>
    public AdminUser User { get; set; } = new();

    /// <summary>Generated initial password when none was provided.</summary>
    public string? GeneratedPassword { get; set; }
}

/// <summary>Skill in the administration.</summary>
public sealed class SkillInfo
{
    /// <summary>Skill ID.</summary>
    public int Id { get; set; }

    /// <summary>Category ID.</summary>
    public int CategoryId { get; set; }

    /// <summary>Skill name.</summary>
    public string Name { get; set; } = "";

    /// <summary>Category name.</summary>
    public string CategoryName { get; set; } = "";

    /// <summary>Skill area.</summary>
    public SkillArea Area { get; set; }

    /// <summary>Approval status.</summary>
    public SkillStatus Status { get; set; }

    /// <summary>Global usage count.</summary>
    public int UsageCount { get; set; }

    /// <summary>Creator of a user proposal.</summary>
    public string? CreatedBy { get; set; }

    /// <summary>UTC creation time.</summary>
    public DateTime CreatedAt { get; set; }
}

/// <summary>Request for changing a skill status.</summary>
/// <param name="Status">New skill status.</param>
public sealed record SetSkillStatusRequest(SkillStatus Status);

/// <summary>Filter parameters for activity entries.</summary>
public sealed class ActivityQuery
{
    /// <summary>Number of days back from now.</summary>
    public int Days { get; set; } = 30;

    /// <summary>Maximum number of entries.</summary>
    public int Take { get; set; } = 500;

    /// <summary>Activity type filter.</summary>
    public ActivityType? Type { get; set; }

    /// <summary>Platform filter.</summary>
    public AppPlatform? Platform { get; set; }

    /// <summary>Filter for a single user.</summary>
    public Guid? UserId { get; set; }
}

/// <summary>Named value for evaluations and diagrams.</summary>
/// <param name="Name">Display name.</param>
/// <param name="Value">Numeric value.</param>
public sealed record NamedValue(string Name, double Value);

/// <summary>Daily aggregate for the admin timeline.</summary>
public sealed class DailyActivity
{
    /// <summary>Date of the aggregate.</summary>
    public DateOnly Date { get; set; }

    /// <summary>Number of logins.</summary>
    public int Logins { get; set; }

    /// <summary>Number of exports.</summary>
    public int Exports { get; set; }

    /// <summary>Number of broker notification actions.</summary>
    public int Notifications { get; set; }

    /// <summary>Number of profile updates.</summary>
    public int Updates { get; set; }
}

/// <summary>Analytics for the admin dashboard.</summary>
public sealed class AdminDashboard
{
    /// <summary>Analysis period in days.</summary>
    public int Days { get; set; }

    /// <summary>UTC creation time.</summary>
    public DateTime GeneratedAt { get; set; }

    /// <summary>Total number of profiles.</summary>
    public int TotalUsers { get; set; }

    /// <summary>Active profiles.</summary>
    public int ActiveUsers { get; set; }

    /// <summary>Active profiles in the preceding period.</summary>
    public int ActiveUsersPrevious { get; set; }

    /// <summary>New profiles in the period.</summary>
    public int NewUsers { get; set; }

    /// <summary>New profiles in the preceding period.</summary>
    public int NewUsersPrevious { get; set; }

    /// <summary>Admin profiles.</summary>
    public int AdminCount { get; set; }

    /// <summary>Successful logins.</summary>
    public int Logins { get; set; }

    /// <summary>Logins in the preceding period.</summary>
    public int LoginsPrevious { get; set; }

    /// <summary>Successful exports.</summary>
    public int Exports { get; set; }

    /// <summary>Exports in the preceding period.</summary>
    public int ExportsPrevious { get; set; }

    /// <summary>Detailed exports.</summary>
    public int ExportsLong { get; set; }

    /// <summary>Short exports.</summary>
    public int ExportsShort { get; set; }

    /// <summary>Sent broker notifications.</summary>
    public int NotificationsSent { get; set; }

    /// <summary>Broker notifications in the preceding period.</summary>
    public int NotificationsPrevious { get; set; }

    /// <summary>Failed broker notifications.</summary>
    public int NotificationsFailed { get; set; }

    /// <summary>Profile updates.</summary>
    public int ProfileUpdates { get; set; }

    /// <summary>Profile updates in the preceding period.</summary>
    public int ProfileUpdatesPrevious { get; set; }

    /// <summary>Average profile strength in percent.</summary>
    public double AverageCompleteness { get; set; }

    /// <summary>Available for immediate project work.</summary>
    public int AvailableNow { get; set; }

    /// <summary>Available soon.</summary>
    public int AvailableSoon { get; set; }

    /// <summary>Available later.</summary>
    public int AvailableLater { get; set; }

    /// <summary>Availability not specified.</summary>
    public int AvailabilityUnknown { get; set; }

    /// <summary>Catalog skills.</summary>
    public int CatalogSkills { get; set; }

    /// <summary>Skill proposals awaiting approval.</summary>
    public int PendingSkills { get; set; }

    /// <summary>Stored brokers.</summary>
    public int TotalBrokers { get; set; }

    /// <summary>Stored projects.</summary>
    public int TotalProjects { get; set; }

    /// <summary>Activities per day.</summary>
    public List<DailyActivity> ActivityByDay { get; set; } = [];

    /// <summary>Platform usage.</summary>
    public List<NamedValue> PlatformUsage { get; set; } = [];

    /// <summary>Most common skills.</summary>
    public List<NamedValue> TopSkills { get; set; } = [];

    /// <summary>Skill area distribution.</summary>
    public List<NamedValue> SkillAreas { get; set; } = [];

    /// <summary>Profile strength distribution.</summary>
    public List<NamedValue> CompletenessDistribution { get; set; } = [];

    /// <summary>Future availability forecast.</summary>
    public List<NamedValue> AvailabilityForecast { get; set; } = [];

    /// <summary>Weekday usage.</summary>
    public List<NamedValue> ActivityByWeekday { get; set; } = [];

    /// <summary>Hourly usage.</summary>
    public List<NamedValue> ActivityByHour { get; set; } = [];

    /// <summary>Most active profiles.</summary>
    public List<NamedValue> TopUsers { get; set; } = [];

    /// <summary>Recent activity.</summary>
    public List<ActivityItem> RecentActivities { get; set; } = [];
}
