/*
 * Checks the pure domain rules with no app or server running. It covers culture-dependent labels
 * and dates, translation coverage of the resource texts, feature gating by platform and role,
 * profile completeness, broker message texts, translation segment keys and hashing, language
 * detection, and export formatting. Tests that read localized text set the culture first through a
 * disposable scope, so each expected string belongs to one language.
 */
using System.Collections;
using System.Globalization;
using System.Resources;
using Fenneria.Domain;
using Fenneria.Domain.Formatting;
using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;
using Fenneria.Domain.Translation;
using Xunit;

namespace Fenneria.Tests;

/// <summary>The domain rules the screens, the server stand-in and the exports rest on.</summary>
public class DomainRulesTests
{
    /// <summary>
    /// Each row uses 9 March 2026. German writes it day-first with dots, English month-first with
    /// slashes, and Spanish day-first with slashes.
    /// </summary>
    [Theory]
    [InlineData("de", "Vor Ort", "Spezialist", "09.03.2026")]
    [InlineData("en", "On site", "Specialist", "03/09/2026")]
    [InlineData("es", "Presencial", "Especialista", "09/03/2026")]
    public void Labels_and_texts_follow_the_culture(string language, string onSite, string level5, string date)
    {
        // The scope is held in a using, so its Dispose runs when the method ends.
        using var _ = CultureScope.For(language);
        Assert.Equal(onSite, WorkMode.OnSite.ToDisplay());
        Assert.Equal(level5, Labels.SkillLevel(5));
        Assert.Equal(date, ProfileFormat.Date(new DateOnly(2026, 3, 9)));
    }

    /// <summary>A key missing in a translation would show German there.</summary>
    [Theory]
    [InlineData("en")]
    [InlineData("es")]
    public void Every_text_is_translated(string language)
    {
        // The neutral set is the reference list of keys. A key in it that the language's own set
        // lacks makes the test fail.
        var resources = new ResourceManager("Fenneria.Domain.Localization.Texts", typeof(Texts).Assembly);
        // tryParents is false, so only the keys stored for exactly that culture are counted, with
        // no fallback to the neutral texts. If a culture has no resource set, the null result
        // fails the call instead of the assertion.
        IEnumerable<object> Keys(CultureInfo c) => resources.GetResourceSet(c, true, false)!.Cast<DictionaryEntry>().Select(e => e.Key);
        Assert.Empty(Keys(CultureInfo.InvariantCulture).Except(Keys(new CultureInfo(language))));
    }

    /// <summary>
    /// Rows cover the rules: a non-admin gets Skills on Android but the profile editor only off
    /// mobile, an admin gets the editor on iOS too, and Admin needs both the admin role and a
    /// platform other than Web or Android.
    /// </summary>
    [Theory]
    [InlineData(AppFeature.Skills, AppPlatform.Android, false, true)]
    [InlineData(AppFeature.ProfileEditor, AppPlatform.Android, false, false)]
    [InlineData(AppFeature.ProfileEditor, AppPlatform.Windows, false, true)]
    [InlineData(AppFeature.ProfileEditor, AppPlatform.iOS, true, true)]
    [InlineData(AppFeature.Admin, AppPlatform.Web, false, false)]
    [InlineData(AppFeature.Admin, AppPlatform.Windows, true, true)]
    [InlineData(AppFeature.Admin, AppPlatform.Android, true, false)]
    public void Features_depend_on_platform_and_role(AppFeature feature, AppPlatform platform, bool isAdmin, bool expected)
    {
        Assert.Equal(expected, FeatureAccess.IsAvailable(feature, platform, isAdmin));
        // Mobile means exactly Android or iOS for every platform in the table.
        Assert.Equal(platform is AppPlatform.Android or AppPlatform.iOS, FeatureAccess.IsMobile(platform));
    }

    [Fact]
    public void Completeness_counts_the_checklist_and_names_what_is_missing()
    {
        using var _ = CultureScope.For("en");
        var profile = new UserProfile { Headline = "Architect", Phone = "+49 1", Skills = [new ProfileSkill()] };
        // Headline, contact (phone alone is enough) and skills make 3 of the 9 items that the full
        // profile below fills, and 3/9 rounds down to 33.
        Assert.Equal(33, ProfileCompleteness.Percent(profile));
        Assert.Equal(["Profile text", "Photo", "Projects", "Career", "Education", "Languages"], ProfileCompleteness.Missing(profile));

        // Email stands in for the phone here, so either one satisfies the contact item.
        var full = new UserProfile { Headline = "A", Summary = "B", Email = "c@d.e", Photo = [1], Skills = [new()], Projects = [new()], CareerEntries = [new()], Educations = [new()], Languages = [new()] };
        Assert.Equal(100, ProfileCompleteness.Percent(full));
        Assert.Empty(ProfileCompleteness.Missing(full));
    }

    [Theory]
    [InlineData("de", 0, "ab sofort")]
    [InlineData("en", 5, "from 03/14/2026")]
    [InlineData("es", 5, "a partir del 14/03/2026")]
    public void Availability_phrase_is_now_or_a_date(string language, int days, string expected)
    {
        using var _ = CultureScope.For(language);
        // The second date is the reference day. A start date equal to it reads as "now", and 9 + 5
        // gives the 14 March shown in the expected text.
        Assert.Equal(expected, BrokerMessages.AvailabilityPhrase(new DateOnly(2026, 3, 9 + days), new DateOnly(2026, 3, 9)));
    }

    [Theory]
    [InlineData("Anna", "Availability and profile – Anna Meier")]
    [InlineData(null, "Availability and profile")]
    public void Subject_names_the_consultant_when_known(string? firstName, string expected)
    {
        using var _ = CultureScope.For("en");
        var profile = firstName is null ? null : new UserProfile { FirstName = firstName, LastName = "Meier" };
        // The full name follows an en dash only when there is a profile. A null profile gives the
        // bare subject.
        Assert.Equal(expected, BrokerMessages.DefaultSubject(profile));
    }

    [Theory]
    [InlineData(AttachmentKind.None, null)]
    [InlineData(AttachmentKind.Short, "Please find my current short profile attached.")]
    [InlineData(AttachmentKind.Both, "Please find my current short and long profile attached.")]
    public void Body_mentions_the_attachment_availability_and_note(AttachmentKind attachment, string? attachmentLine)
    {
        using var _ = CultureScope.For("en");
        var profile = new UserProfile { FirstName = "Anna", LastName = "Meier", WorkMode = WorkMode.Remote, AvailableFrom = DateOnly.FromDateTime(DateTime.Today), AvailabilityPercent = 80, AvailabilityNote = "On site from March." };
        // With no attachment, the attachment line and its line break drop out, leaving one blank
        // line before the closing.
        var attached = attachmentLine is null ? "" : attachmentLine + "\n";
        Assert.Equal($"Hello,\n\nI am available for new projects immediately at 80 % (Remote).\nOn site from March.\n{attached}\nKind regards\nAnna Meier",
            BrokerMessages.DefaultBody(profile, attachment));
    }

    /// <summary>
    /// Built to hit each skip rule: a whitespace-only subtitle, a key fact with only a year, a key
    /// fact whose value is a number, and two profile skills sharing one skill and category.
    /// </summary>
    private static UserProfile SegmentProfile()
    {
        var testing = new Skill { Id = 5, Name = "Testen", Category = new SkillCategory { Id = 2, Name = "Methoden" } };
        return new UserProfile
        {
            Headline = "Softwarearchitekt", Subtitle = "  ",
            KeyFacts = [new KeyFact { Id = 3, Label = "Erfahrung", SinceYear = 2010 }, new KeyFact { Id = 4, Label = "Projekte", Value = "2015" }],
            Projects = [new Project { Id = 7, Title = "Portal", Customer = "Kunde AG", Tasks = "Planung" }],
            Skills = [new ProfileSkill { Id = 11, Skill = testing, Note = "mit Freude" }, new ProfileSkill { Id = 12, Skill = testing }],
        };
    }

    [Fact]
    public void Extract_keys_text_once_and_skips_blank_or_numeric()
    {
        var keys = ProfileSegments.Extract(SegmentProfile()).Select(s => s.Key);
        // Order runs profile, key facts, projects, categories, skills, notes. The subtitle and the
        // numeric value "2015" are left out, and the customer field is never extracted. The shared
        // skill and its category appear once, and profile skill 12 has no note.
        Assert.Equal(["p.headline", "kf.3.label", "kf.4.label", "pr.7.title", "pr.7.tasks", "sc.2.name", "sk.5.name", "ps.11.note"], keys);
    }

    [Fact]
    public void Apply_swaps_translated_text_and_keeps_the_rest()
    {
        var source = SegmentProfile();
        // The whitespace-only title must be ignored, and the tasks have no entry, so both keep
        // their German text.
        var translated = ProfileSegments.Apply(source, new Dictionary<string, string>
        {
            ["p.headline"] = "Software architect", ["pr.7.title"] = " ", ["sk.5.name"] = "Testing",
        });
        Assert.Equal("Software architect", translated.Headline);
        Assert.Equal("Portal", translated.Projects[0].Title);
        Assert.Equal("Planung", translated.Projects[0].Tasks);
        // One key updates every profile skill pointing at skill 5, including the second one.
        Assert.Equal("Testing", translated.Skills[1].Skill!.Name);
        // Apply builds a separate result and leaves the source profile as it was.
        Assert.Equal("Softwarearchitekt", source.Headline);
    }

    [Fact]
    public void Hash_ignores_line_endings_but_not_text()
    {
        // Leading space, CRLF line ends and a trailing line break must not change the hash. A
        // single changed character must.
        Assert.Equal(ProfileSegments.Hash("Zeile 1\nZeile 2"), ProfileSegments.Hash(" Zeile 1\r\nZeile 2\r\n"));
        Assert.NotEqual(ProfileSegments.Hash("Zeile 1\nZeile 2"), ProfileSegments.Hash("Zeile 1\nZeile 3"));
    }

    [Theory]
    [InlineData("Ich bin seit Jahren für Kunden in der Entwicklung tätig und mit dem Team.", "de", true)]
    [InlineData("I am responsible for the development of software for customers and the team.", "en", true)]
    [InlineData("Soy responsable del desarrollo de proyectos para los clientes y el equipo.", "es", true)]
    [InlineData("Kubernetes Terraform", "de", false)]
    public void Detector_names_the_language_of_a_sample(string text, string language, bool confident)
    {
        var detected = LanguageDetector.Detect(text);
        Assert.Equal(language, detected.Language);
        Assert.Equal(confident, detected.IsConfident);
    }

    [Theory]
    [InlineData("de", ProfileExportKind.Long, "Anna", "Meier", "PROFIL_Anna_Meier_2026-03.pdf")]
    [InlineData("en", ProfileExportKind.Short, "Anna Lena", "O'Neil/x", "SHORT_AnnaLena_ONeilx_2026-03.pdf")]
    [InlineData("es", ProfileExportKind.Long, " ", "", "PERFIL_Perfil_2026-03.pdf")]
    public void Export_file_name_follows_language_and_cleans_names(string language, ProfileExportKind kind, string first, string last, string expected)
    {
        using var _ = CultureScope.For(language);
        Assert.Equal(expected, ProfileFormat.ExportFileName(new UserProfile { FirstName = first, LastName = last }, kind, new(2026, 3, 9)));
    }

    [Theory]
    [InlineData("en", true, false, null, "since 01/2016")]
    [InlineData("de", true, true, null, "seit 2016")]
    [InlineData("de", false, true, "2019-06-01", "2016 – 2019")]
    [InlineData("de", false, false, "2016-01-15", "01/2016")]
    public void Career_period_shows_since_range_or_single_date(string language, bool ongoing, bool yearOnly, string? end, string expected)
    {
        using var _ = CultureScope.For(language);
        var entry = new CareerEntry { Start = new(2016, 1, 15), IsOngoing = ongoing, YearOnly = yearOnly, End = end is null ? null : DateOnly.Parse(end) };
        Assert.Equal(expected, ProfileFormat.CareerPeriod(entry));
    }

    [Theory]
    [InlineData("  Kurz.  ", 20, "Kurz.")]
    [InlineData("Erster Satz ist da. Zweiter Satz folgt hier.", 30, "Erster Satz ist da.")]
    [InlineData("Ein. Langer Text ohne weiteres Satzende hier", 30, "Ein. Langer Text ohne …")]
    [InlineData("Donaudampfschifffahrt", 10, "Donaudampf …")]
    public void Shorten_cuts_at_sentence_or_word(string text, int max, string expected)
        => Assert.Equal(expected, ProfileFormat.Shorten(text, max));

    [Fact]
    public void Bullets_split_lines_and_indent_dashes()
    {
        // CRLF and LF both split lines and blank lines vanish. "- " and leading whitespace give
        // level 1, while "* " stays at level 0. A line holding only "--" yields no bullet.
        var bullets = ProfileFormat.Bullets("Eins\r\n- Unterpunkt\n\n  Eingerückt\n* Zwei\n--");
        Assert.Equal([new BulletLine("Eins", 0), new BulletLine("Unterpunkt", 1), new BulletLine("Eingerückt", 1), new BulletLine("Zwei", 0)], bullets);
    }
}
