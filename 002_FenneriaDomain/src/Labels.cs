using Fenneria.Domain.Localization;

namespace Fenneria.Domain;

/// <summary>
/// Display names of the domain's enums and skill levels, from the Texts resources in the current UI language.
/// Extension methods, so pages can write <c>area.ToDisplay()</c>.
/// </summary>
public static class Labels
{
    public static string ToDisplay(this AppPlatform value) => Texts.Get($"Platform_{value}");
    public static string ToDisplay(this WorkMode value) => Texts.Get($"WorkMode_{value}");
    public static string ToDisplay(this ProfileExportKind value) => Texts.Get($"ExportKind_{value}");
    public static string ToDisplay(this ActivityType value) => Texts.Get($"Activity_{value}");
    public static string ToDisplay(this AttachmentKind value) => Texts.Get($"Attachment_{value}");
    public static string ToDisplay(this ListSection value) => Texts.Get($"ListSection_{value}");
    public static string ToDisplay(this SkillArea value) => Texts.Get($"SkillArea_{value}");

    /// <summary>Level 1 to 5 of a profile skill.</summary>
    public static string SkillLevel(int level) => Texts.Get($"SkillLevel_{level}");
}
