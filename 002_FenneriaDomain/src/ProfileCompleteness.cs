using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;

namespace Fenneria.Domain;

/// <summary>
/// The one completeness rule: the share of the checklist a profile fills. The editor's save bar, the home page
/// and the admin figures all read it from here, so they never disagree.
/// </summary>
public static class ProfileCompleteness
{
    private static readonly (string Key, Func<UserProfile, bool> Done)[] Checklist =
    [
        ("Completeness_Headline", p => !string.IsNullOrWhiteSpace(p.Headline)),
        ("Completeness_Summary", p => !string.IsNullOrWhiteSpace(p.Summary)),
        ("Completeness_Photo", p => p.Photo is { Length: > 0 }),
        ("Completeness_Contact", p => !string.IsNullOrWhiteSpace(p.Email) || !string.IsNullOrWhiteSpace(p.Phone)),
        ("Completeness_Skills", p => p.Skills.Count > 0),
        ("Completeness_Projects", p => p.Projects.Count > 0),
        ("Completeness_Career", p => p.CareerEntries.Count > 0),
        ("Completeness_Education", p => p.Educations.Count > 0),
        ("Completeness_Languages", p => p.Languages.Count > 0),
    ];

    public static int Percent(UserProfile profile) =>
        Checklist.Count(c => c.Done(profile)) * 100 / Checklist.Length;

    /// <summary>The names of the checklist items still open, in the current UI language.</summary>
    public static List<string> Missing(UserProfile profile) =>
        Checklist.Where(c => !c.Done(profile)).Select(c => Texts.Get(c.Key)).ToList();
}
