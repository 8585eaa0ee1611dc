using System.Globalization;
using Fenneria.Domain;
using Fenneria.Domain.Formatting;

namespace Fenneria.Shared.Localization;

/// <summary>
/// Display helpers for the feeds and lists: server times (UTC) in the device's local time, and
/// the icon of an activity or platform. Icon names come from the set of <c>Icon</c>.
/// </summary>
public static class UiFormat
{
    /// <summary>
    /// "just now", minutes, hours today, "yesterday", days within the week; anything older shows
    /// its date, since "40 days ago" says less than the date itself.
    /// </summary>
    public static string Relative(DateTime utc)
    {
        var local = utc.ToLocalTime();
        var age = DateTime.Now - local;
        var days = (DateTime.Today - local.Date).Days;
        if (age < TimeSpan.FromMinutes(1)) return AppText.Get("Relative_JustNow");
        if (age < TimeSpan.FromHours(1)) return AppText.Format("Relative_Minutes", (int)age.TotalMinutes);
        if (days == 0) return AppText.Format("Relative_Hours", (int)age.TotalHours);
        if (days == 1) return AppText.Get("Relative_Yesterday");
        return days < 7 ? AppText.Format("Relative_Days", days) : ProfileFormat.Date(DateOnly.FromDateTime(local));
    }

    /// <summary>Date as the profile formats it, then the short time of the current culture.</summary>
    public static string LocalDateTime(DateTime utc)
    {
        var local = utc.ToLocalTime();
        return $"{ProfileFormat.Date(DateOnly.FromDateTime(local))} {local.ToString("t", CultureInfo.CurrentCulture)}";
    }

    public static string ActivityIcon(ActivityType type) => type switch
    {
        ActivityType.Login => "user",
        ActivityType.ProfileUpdated => "edit",
        ActivityType.AvailabilityUpdated => "calendar",
        ActivityType.SkillAdded => "tags",
        ActivityType.SkillProposed => "sparkle",
        ActivityType.ExportLong or ActivityType.ExportShort => "file",
        ActivityType.BrokerNotified => "send",
        ActivityType.BrokerSaved => "briefcase",
        ActivityType.SkillReviewed => "check",
        ActivityType.UserManaged => "users",
        ActivityType.ProfileTranslated => "translate",
        _ => "activity"
    };

    public static string PlatformIcon(AppPlatform platform) => platform switch
    {
        AppPlatform.Web => "globe",
        AppPlatform.Windows or AppPlatform.MacCatalyst => "monitor",
        AppPlatform.Android or AppPlatform.iOS => "smartphone",
        _ => "info"
    };
}
