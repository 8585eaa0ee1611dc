/*
 * Lists kinds of recorded activity, written to JSON as member names rather than numbers.
 */
using System.Text.Json.Serialization;
namespace Fenneria.Domain;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ActivityType
{
    /// <summary>
    /// No member has the value 0, so default(ActivityType) matches none of them.
    /// </summary>
    Login = 1,
    ProfileUpdated = 2,
    AvailabilityUpdated = 3,
    SkillAdded = 4,
    SkillProposed = 5,
    ExportLong = 6,
    ExportShort = 7,
    BrokerNotified = 8,
    BrokerSaved = 9,
    SkillReviewed = 10,
    UserManaged = 11,
    ProfileTranslated = 12
}
