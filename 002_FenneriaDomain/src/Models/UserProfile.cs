namespace Fenneria.Domain.Models;

/// <summary>
/// The profile data of a user.
/// </summary>
public class UserProfile
{
    public int Id { get; set; }
    public Guid UserId { get; set; }

    /// <summary>Language the brochure text was originally authored in (ISO code, e.g. "de"/"en"). Null = unknown yet.</summary>
    public string? Language { get; set; }
    /// <summary>Profile title — shown on the cover page.</summary>
    public string? Headline { get; set; }
    /// <summary>Second line under the headline/title on the cover page.</summary>
    public string? Subtitle { get; set; }
    /// <summary>Profile text (1–2 paragraphs).</summary>
    public string? Summary { get; set; }
    /// <summary>Profile text for the short version (1 short paragraph).</summary>
    public string? ShortSummary { get; set; }

    public string? Street { get; set; }
    /// <summary>Postal/ZIP code.</summary>
    public string? PostalCode { get; set; }
    public string? City { get; set; }
    public string? Country { get; set; }
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? Website { get; set; }
    public string? XingUrl { get; set; }
    public string? LinkedInUrl { get; set; }
    public string? GitHubUrl { get; set; }
    public DateOnly? BirthDate { get; set; }

    /// <summary>Profile photo.</summary>
    public byte[]? Photo { get; set; }
    public string? PhotoContentType { get; set; }

    /// <summary>Display the date of birth on the cover page.</summary>
    public bool ShowBirthDate { get; set; } = true;

    /// <summary>Display the address on the cover page.</summary>
    public bool ShowAddress { get; set; } = true;

    /// <summary>Planned time of availability.</summary>
    public DateOnly? AvailableFrom { get; set; }
    /// <summary>Availability of the person in percent (100 = full-time; partial availability e.g. 60).</summary>
    public int? AvailabilityPercent { get; set; }
    /// <summary>Preferred working form (office / mixed / remote).</summary>
    public WorkMode WorkMode { get; set; }
    /// <summary>Free notice on availability/location (in the profile language) — e.g. "Available on request, remote work preferred".</summary>
    public string? AvailabilityNote { get; set; }
    /// <summary>When the availability was last set.</summary>
    public DateTime? AvailabilityUpdatedAt { get; set; }


    /// <summary>Employer of the person.</summary>
    public string? CompanyName { get; set; }

    /// <summary>Start year for collapsing older projects in brochures (null = show all at full length).</summary>
    public int? CompactProjectsBeforeYear { get; set; }

    /// <summary>Brochure note on the collapsing (e.g. a link to the full project list).</summary>
    public string? ProjectsFootnote { get; set; }

    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }

    /// <summary>
    /// If one of the names is empty, Trim drops the stray space, so "Anna" with an empty last name
    /// gives "Anna".
    /// </summary>
    public string FullName => (FirstName + " " + LastName).Trim();
    /// <summary>
    /// Takes the first letter of each non-blank name in upper case. "anna", "berg" gives "AB", and
    /// two blank names give "".
    /// </summary>
    public string Initials => new string(new[] { FirstName, LastName }.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => char.ToUpperInvariant(n.Trim()[0])).ToArray());

    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";

    /// <summary>Key facts (count projects, tool experience, …).</summary>
    public List<KeyFact> KeyFacts { get; set; } = new();
    /// <summary>
    /// These lists are matched to translations by each entry's Id, so an Id must stay the same for
    /// a translation to keep applying to it.
    /// </summary>
    public List<CoreCompetence> CoreCompetences { get; set; } = new();
    public List<CareerEntry> CareerEntries { get; set; } = new();
    public List<EducationEntry> Educations { get; set; } = new();
    public List<Certification> Certifications { get; set; } = new();
    /// <summary>Skills and to what extent — from the shared skill catalogue.</summary>
    public List<ProfileSkill> Skills { get; set; } = new();
    /// <summary>Languages and proficiency levels.</summary>
    public List<ProfileLanguage> Languages { get; set; } = new();
    /// <summary>Free list groups — industry knowledge, methods, other.</summary>
    public List<ProfileListGroup> ListGroups { get; set; } = new();
    public List<Project> Projects { get; set; } = new();
}

/// <summary>Key figure of a profile.</summary>
public class KeyFact
{
    public int Id { get; set; }
    public int ProfileId { get; set; }
    public string Label { get; set; } = "";
    public string? Value { get; set; }
    /// <summary>
    /// When SinceYear is set, the value counts as generated and is not extracted for translation.
    /// </summary>
    public int? SinceYear { get; set; }
    /// <summary>Value is computed from project data ("Projects: X") — generated, not free text.</summary>
    public bool CountProjects { get; set; }
    public int SortOrder { get; set; }
}

public class CoreCompetence
{
    public int Id { get; set; }
    public int ProfileId { get; set; }
    public string Title { get; set; } = "";
    public string? Description { get; set; }
    public int SortOrder { get; set; }
}

public class CareerEntry
{
    public int Id { get; set; }
    public int ProfileId { get; set; }
    public DateOnly Start { get; set; }
    public DateOnly? End { get; set; }
    public bool IsOngoing { get; set; }
    public bool YearOnly { get; set; }
    public string Title { get; set; } = "";
    public string? Description { get; set; }
}

public class EducationEntry
{
    public int Id { get; set; }
    public int ProfileId { get; set; }
    public DateOnly Start { get; set; }
    public DateOnly? End { get; set; }
    public string Degree { get; set; } = "";
    public string? Description { get; set; }
}

public class Certification
{
    public int Id { get; set; }
    public int ProfileId { get; set; }
    public DateOnly Date { get; set; }
    public string? Issuer { get; set; }
    public string Name { get; set; } = "";
}

/// <summary>One skill of a profile: a catalogue entry plus the extent of expertise in it.</summary>
public class ProfileSkill
{
    public int Id { get; set; }
    public int ProfileId { get; set; }
    public int SkillId { get; set; }
    public Skill? Skill { get; set; } // navigation
    /// <summary>
    /// A new profile skill starts at level 3.
    /// </summary>
    public int Level { get; set; } = 3;
    public bool IsTopSkill { get; set; }
    /// <summary>
    /// Free-text note for this profile only. It is translated separately from the shared skill
    /// name.
    /// </summary>
    public string? Note { get; set; }
    public int SortOrder { get; set; }
}

/// <summary>One of the profile's languages with its proficiency level (both translatable;
/// proficiency details like "(written and spoken)" belong in the level).</summary>
public class ProfileLanguage
{
    public int Id { get; set; }
    public int ProfileId { get; set; }
    public string Name { get; set; } = "";
    public string? Level { get; set; }
    public int SortOrder { get; set; }
}

/// <summary>Free list group of a profile (industry knowledge, methods, tools, other areas) — bullet list or compact text.</summary>
public class ProfileListGroup
{
    public int Id { get; set; }
    public int ProfileId { get; set; }
    public ListSection Section { get; set; }
    /// <summary>
    /// Title is optional. When it is present, it is also added to the translation context.
    /// </summary>
    public string? Title { get; set; } // empty = brochure shows the section heading
    /// <summary>Items as plain text (one per line) or, when <see cref="AsBullets"/> is off, compact text.</summary>
    public string Items { get; set; } = "";
    public bool AsBullets { get; set; } = true;
    public int SortOrder { get; set; }
}

public class Project
{
    public int Id { get; set; }
    public int ProfileId { get; set; }
    public DateOnly Start { get; set; }
    public DateOnly? End { get; set; }
    public string Title { get; set; } = "";
    /// <summary>
    /// Technologies are never extracted or translated.
    /// </summary>
    public List<string> Technologies { get; set; } = new();
    /// <summary>Technologies printed bold in brochures.</summary>
    public List<string> HighlightedTechnologies { get; set; } = new();
    /// <summary>Industry, e.g. "Software development", "IT / communication", "Automotive industry".</summary>
    public string? Industry { get; set; }
    /// <summary>
    /// Customer is never extracted or translated.
    /// </summary>
    public string? Customer { get; set; }
    /// <summary>Site/place of work (e.g. "Berlin/GER").</summary>
    public string? Location { get; set; }
    /// <summary>Roles/activities in the project, e.g. "Project manager, Quality and Configuration Manager".</summary>
    public string? Roles { get; set; }
    /// <summary>Project description / scope of work.</summary>
    public string? Description { get; set; }
    /// <summary>Title of the tasks block (e.g. "Tasks and technology").</summary>
    public string? TasksTitle { get; set; }
    /// <summary>
    /// Tasks is free text and is translated as a single piece.
    /// </summary>
    public string? Tasks { get; set; }
    /// <summary>Result the project delivered (e.g. "Support of 1.1 mln customers").</summary>
    public string? Result { get; set; }
    /// <summary>
    /// New projects are visible by default.
    /// </summary>
    public bool IsVisible { get; set; } = true;

    /// <summary>Include this project in the short version of the profile.</summary>
    public bool ShowInShortProfile { get; set; }
}
