/*
 * Collects the translatable text of a profile as keyed segments, then writes translations back
 * into a copy of that profile. Extract builds keys such as "pr.12.tasks" from a record prefix, the
 * record's Id and the field. Apply rebuilds exactly the same keys to find each replacement, so a
 * key format changed in one method must be changed identically in the other. Hash fingerprints a
 * segment's text so a stored translation can be compared with the current source. Sample picks the
 * longest non-skill texts to feed language detection.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Fenneria.Domain.Api;
using Fenneria.Domain.Models;

namespace Fenneria.Domain.Translation;

/// <summary>A translatable piece of the profile.</summary>
public sealed record ProfileSegment(string Key, string Section, string Field, string Context, string Text)
{
    /// <summary>Changes when the source text changes — stale translations get flagged.</summary>
    public string Hash => ProfileSegments.Hash(Text);
}

/// <summary>
/// Which parts of a profile get translated: the prose and every label that shows up in the profile, the skill and
/// category names and the notes on the profile's skills. Customer names and technologies are not translated.
/// Applying a translation serializes the profile first and only swaps the string values at those paths, so structure,
/// IDs, dates and flags stay in sync by construction.
/// </summary>
public static class ProfileSegments
{
    /// <summary>
    /// Segments come out in a fixed order: header fields first, then each collection in list order,
    /// with skills last. The context argument is usually the owning item's title, so a short field
    /// like "location" can be read together with the project it belongs to.
    /// </summary>
    public static IReadOnlyList<ProfileSegment> Extract(UserProfile p)
    {
        var list = new List<ProfileSegment>();
        void Add(string key, string section, string field, string context, string? text)
        {
            // Skips null or blank text and text with no letter at all, such as "2019" or "—". The
            // stored text is trimmed, so Hash and later comparisons see the trimmed form.
            if (!string.IsNullOrWhiteSpace(text) && text.Any(char.IsLetter)) list.Add(new ProfileSegment(key, section, field, context, text.Trim()));
        }

        Add("p.headline", "header", "headline", "", p.Headline);
        Add("p.subtitle", "header", "subtitle", "", p.Subtitle);
        Add("p.summary", "header", "summary", "", p.Summary);
        Add("p.shortSummary", "header", "shortSummary", "", p.ShortSummary);
        Add("p.availabilityNote", "header", "availabilityNote", "", p.AvailabilityNote);
        Add("p.projectsFootnote", "header", "projectsFootnote", "", p.ProjectsFootnote);
        Add("p.country", "header", "country", "", p.Country);
        foreach (var f in p.KeyFacts)
        {
            Add($"kf.{f.Id}.label", "facts", "label", f.Label, f.Label);
            // A fact with SinceYear or CountProjects has a generated value, so only its label is
            // offered for translation.
            if (!f.SinceYear.HasValue && !f.CountProjects) Add($"kf.{f.Id}.value", "facts", "value", f.Label, f.Value);
        }
        foreach (var cc in p.CoreCompetences)
        {
            Add($"cc.{cc.Id}.title", "competences", "title", cc.Title, cc.Title);
            Add($"cc.{cc.Id}.description", "competences", "description", cc.Title, cc.Description);
        }
        foreach (var c in p.CareerEntries)
        {
            Add($"ca.{c.Id}.title", "career", "title", c.Title, c.Title);
            Add($"ca.{c.Id}.description", "career", "description", c.Title, c.Description);
        }
        foreach (var e in p.Educations)
        {
            Add($"ed.{e.Id}.degree", "education", "degree", e.Degree, e.Degree);
            Add($"ed.{e.Id}.description", "education", "description", e.Degree, e.Description);
        }
        foreach (var c in p.Certifications) Add($"ce.{c.Id}.name", "certifications", "name", c.Name, c.Name);
        foreach (var l in p.Languages)
        {
            Add($"la.{l.Id}.name", "languages", "name", l.Name, l.Name);
            Add($"la.{l.Id}.level", "languages", "level", l.Name, l.Level);
        }
        foreach (var g in p.ListGroups)
        {
            // For a Methods group titled "Agile", the context is the section's display name, then
            // " · ", then "Agile". An untitled group gets only the section name.
            var context = Labels.ToDisplay(g.Section) + (string.IsNullOrWhiteSpace(g.Title) ? "" : " · " + g.Title);
            Add($"lg.{g.Id}.title", "lists", "title", context, g.Title);
            Add($"lg.{g.Id}.items", "lists", "items", context, g.Items);
        }
        foreach (var pr in p.Projects)
        {
            Add($"pr.{pr.Id}.title", "projects", "title", pr.Title, pr.Title);
            Add($"pr.{pr.Id}.industry", "projects", "industry", pr.Title, pr.Industry);
            Add($"pr.{pr.Id}.location", "projects", "location", pr.Title, pr.Location);
            Add($"pr.{pr.Id}.roles", "projects", "roles", pr.Title, pr.Roles);
            Add($"pr.{pr.Id}.description", "projects", "description", pr.Title, pr.Description);
            Add($"pr.{pr.Id}.tasksTitle", "projects", "tasksTitle", pr.Title, pr.TasksTitle);
            Add($"pr.{pr.Id}.tasks", "projects", "tasks", pr.Title, pr.Tasks);
            Add($"pr.{pr.Id}.result", "projects", "result", pr.Title, pr.Result);
        }
        // Each category and skill name once, plus the free-text note on every skill of the profile.
        var categoriesDone = new HashSet<int>();
        // Catalogue skills and categories are shared, so several profile skills can point at the
        // same one. HashSet.Add returns false on a repeated Id, so each name is emitted once.
        var skillsDone = new HashSet<int>();
        foreach (var ps in p.Skills)
        {
            var skill = ps.Skill;
            if (skill is not null)
            {
                if (skill.Category is { } cat && categoriesDone.Add(cat.Id)) Add($"sc.{cat.Id}.name", "skills", "category", cat.Name, cat.Name);
                if (skillsDone.Add(skill.Id)) Add($"sk.{skill.Id}.name", "skills", "skill", skill.Category?.Name ?? "", skill.Name);
            }
            // Emitted for every profile skill, even one without a loaded Skill; in that case the
            // context is empty.
            Add($"ps.{ps.Id}.note", "skills", "note", ps.Skill?.Name ?? "", ps.Note);
        }
        return list;
    }

    /// <summary>The source profile with the given translations applied (keys without a translation keep the source text).</summary>
    public static UserProfile Apply(UserProfile source, IReadOnlyDictionary<string, string> translations)
    {
        // The JSON round trip yields a separate object graph, so the source profile is never
        // modified.
        var json = JsonSerializer.Serialize(source, FenneriaJson.Options);
        var p = JsonSerializer.Deserialize<UserProfile>(json, FenneriaJson.Options)!;
        // Keeps the original text when it is blank, when no translation exists for the key, or
        // when the translation is blank. A translation therefore can neither clear a field nor
        // fill one that was empty.
        string? T(string key, string? original) => string.IsNullOrWhiteSpace(original) || !translations.TryGetValue(key, out var value) || string.IsNullOrWhiteSpace(value) ? original : value;
        p.Headline = T("p.headline", p.Headline);
        p.Subtitle = T("p.subtitle", p.Subtitle);
        p.Summary = T("p.summary", p.Summary);
        p.ShortSummary = T("p.shortSummary", p.ShortSummary);
        p.AvailabilityNote = T("p.availabilityNote", p.AvailabilityNote);
        p.ProjectsFootnote = T("p.projectsFootnote", p.ProjectsFootnote);
        p.Country = T("p.country", p.Country);
        foreach (var f in p.KeyFacts) { f.Label = T($"kf.{f.Id}.label", f.Label)!; f.Value = T($"kf.{f.Id}.value", f.Value); }
        foreach (var cc in p.CoreCompetences) { cc.Title = T($"cc.{cc.Id}.title", cc.Title)!; cc.Description = T($"cc.{cc.Id}.description", cc.Description); }
        foreach (var c in p.CareerEntries) { c.Title = T($"ca.{c.Id}.title", c.Title)!; c.Description = T($"ca.{c.Id}.description", c.Description); }
        foreach (var e in p.Educations) { e.Degree = T($"ed.{e.Id}.degree", e.Degree)!; e.Description = T($"ed.{e.Id}.description", e.Description); }
        foreach (var c in p.Certifications) c.Name = T($"ce.{c.Id}.name", c.Name)!;
        foreach (var l in p.Languages) { l.Name = T($"la.{l.Id}.name", l.Name)!; l.Level = T($"la.{l.Id}.level", l.Level); }
        // Items is non-nullable, so a null result is turned into an empty string.
        foreach (var g in p.ListGroups) { g.Title = T($"lg.{g.Id}.title", g.Title); g.Items = T($"lg.{g.Id}.items", g.Items) ?? ""; }
        foreach (var pr in p.Projects)
        {
            pr.Title = T($"pr.{pr.Id}.title", pr.Title)!;
            pr.Industry = T($"pr.{pr.Id}.industry", pr.Industry);
            pr.Location = T($"pr.{pr.Id}.location", pr.Location);
            pr.Roles = T($"pr.{pr.Id}.roles", pr.Roles);
            pr.Description = T($"pr.{pr.Id}.description", pr.Description);
            pr.TasksTitle = T($"pr.{pr.Id}.tasksTitle", pr.TasksTitle);
            pr.Tasks = T($"pr.{pr.Id}.tasks", pr.Tasks);
            pr.Result = T($"pr.{pr.Id}.result", pr.Result);
        }
        // When several profile skills share a skill or category, T runs once per occurrence with
        // the same key. Each run gives the same result, so these repeats do no harm.
        foreach (var ps in p.Skills)
        {
            if (ps.Skill is { } skill)
            {
                skill.Name = T($"sk.{skill.Id}.name", skill.Name)!;
                if (skill.Category is { } cat) cat.Name = T($"sc.{cat.Id}.name", cat.Name)!;
            }
            ps.Note = T($"ps.{ps.Id}.note", ps.Note);
        }
        return p;
    }

    /// <summary>
    /// Trimming and dropping "\r" make CRLF and LF versions of the same text hash alike. The 16 hex
    /// characters kept are the first 8 bytes of the SHA-256 digest, in lowercase.
    /// </summary>
    public static string Hash(string text) =>
        Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text.Trim().Replace("\r", "")))).Substring(0, 16).ToLowerInvariant();

    /// <summary>A text sample for detecting the profile's language (longest texts first, skills left out).</summary>
    public static string Sample(IEnumerable<ProfileSegment> segments, int maxLength = 4000)
    {
        var sb = new StringBuilder();
        // Longest texts go first, so a length cap keeps the most substantial prose.
        foreach (var s in segments.Where(s => s.Section != "skills").OrderByDescending(s => s.Text.Length))
        {
            // The limit is checked before each append, so the sample can run past maxLength by one
            // segment. For example, at 3990 characters a 500-character segment is still added.
            if (sb.Length >= maxLength) break;
            sb.AppendLine(s.Text);
        }
        return sb.ToString();
    }
}
