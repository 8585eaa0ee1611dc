/*
 * Declares shared enums and the two role name constants.
 */
namespace Fenneria.Domain;

public enum WorkMode
{
    Flexible = 0,
    Remote = 1,
    Hybrid = 2,
    OnSite = 3
}

public enum SkillStatus
{
    Approved = 0,
    Pending = 1,
    Rejected = 2
}

public static class Roles
{
    public const string Admin = "Admin";
    public const string User = "User";
}

/// <summary>
/// Starting at 1 means default(ProfileExportKind), which is 0, names no member, as with SkillArea,
/// while WorkMode and SkillStatus default to Flexible and Approved.
/// </summary>
public enum ProfileExportKind
{
    Long = 1,

    Short = 2
}

public enum SkillArea
{
    AiAutomation = 1,

    SoftwareDevelopment = 2,

    Methods = 3,

    SoftSkills = 4
}
