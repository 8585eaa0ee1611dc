/*
 * Holds the relative request paths of the server API and one header name. Fixed paths are
 * constants. Paths that need an id or a language code are built by methods that put the value into
 * the string. Related endpoints share a prefix: for example, the translation methods all start
 * with "api/me/translations/{language}", and some add one more segment.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Fenneria.Domain.Models;

namespace Fenneria.Domain.Api;

/// <summary>
/// Routen der Server-API, relativ zur Basisadresse.
/// </summary>
public static class ApiRoutes
{
    /// <summary>
    /// A header name rather than a path.
    /// </summary>
    public const string PlatformHeader = "X-Fenneria-Platform";
    public const string Login = "api/auth/login";
    public const string Me = "api/auth/me";
    public const string Home = "api/me/home";
    public const string Profile = "api/me/profile";
    public const string Availability = "api/me/availability";
    public const string Skills = "api/me/skills";
    /// <summary>
    /// For example, Skill(42) yields "api/me/skills/42". The id is a profile-skill id, not a
    /// catalog skill id like the one AdminSkill takes.
    /// </summary>
    public static string Skill(int profileSkillId) => $"api/me/skills/{profileSkillId}";
    public const string Export = "api/me/export";
    public const string Translations = "api/me/translations";
    public const string TranslationSource = "api/me/translations/source";
    /// <summary>
    /// The language code is inserted as given, so Translation("en") yields
    /// "api/me/translations/en".
    /// </summary>
    public static string Translation(string language) => $"api/me/translations/{language}";

    public static string TranslationSegments(string language) =>
        $"api/me/translations/{language}/segments";

    public static string TranslatedProfile(string language) =>
        $"api/me/translations/{language}/profile";
    public const string CatalogCategories = "api/catalog/categories";
    public const string CatalogSkills = "api/catalog/skills";
    public const string Brokers = "api/me/brokers";
    public static string Broker(int brokerId) => $"api/me/brokers/{brokerId}";
    public const string NotifyBrokers = "api/me/brokers/notify";
    public const string Notifications = "api/me/notifications";
    public const string AdminDashboard = "api/admin/dashboard";
    public const string AdminUsers = "api/admin/users";
    /// <summary>
    /// The Guid is written in its default hyphenated form, so the path carries a 36-character id.
    /// </summary>
    public static string AdminUser(Guid userId) => $"api/admin/users/{userId}";
    public const string AdminSkills = "api/admin/skills";
    public static string AdminSkill(int skillId) => $"api/admin/skills/{skillId}";
    /// <summary>
    /// Adds "/status" to the path that AdminSkill builds, so 7 gives "api/admin/skills/7/status".
    /// </summary>
    public static string AdminSkillStatus(int skillId) => $"api/admin/skills/{skillId}/status";
    public const string AdminCategories = "api/admin/categories";
    public const string AdminActivities = "api/admin/activities";
    public const string Version = "api/version";
    /// <summary>
    /// Downloads and Health are the only routes without the "api/" prefix.
    /// </summary>
    public const string Downloads = "downloads";
    public const string Health = "health";
}
