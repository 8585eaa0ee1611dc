// Stand-in for the Fenneria backend server: the lines of the exported profile, a plain stand-in for its PDF renderer.
using System.Globalization;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Formatting;
using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;

namespace Fenneria.Api;

/// <summary>
/// Builds the document under the caller's CultureScope, so dates, periods and labels come in the export language.
/// The long kind has every section; the short one the short summary and only the projects marked for it.
/// IncludePhoto is not honoured: this text-only PDF has no images.
/// </summary>
public static class ProfileDocument
{
    /// <summary>The Texts resources hold no section headings, so the stand-in carries its own (de, en, es).</summary>
    private static readonly Dictionary<string, string[]> Headings = new()
    {
        ["contact"] = ["Kontakt", "Contact", "Contacto"],
        ["availability"] = ["Verfügbarkeit", "Availability", "Disponibilidad"],
        ["profile"] = ["Profil", "Profile", "Perfil"],
        ["facts"] = ["Eckdaten", "Key facts", "Datos clave"],
        ["competences"] = ["Kernkompetenzen", "Core competences", "Competencias clave"],
        ["skills"] = ["Skills", "Skills", "Habilidades"],
        ["languages"] = ["Sprachen", "Languages", "Idiomas"],
        ["career"] = ["Werdegang", "Career", "Trayectoria"],
        ["education"] = ["Ausbildung", "Education", "Formación"],
        ["certifications"] = ["Zertifizierungen", "Certifications", "Certificaciones"],
        ["projects"] = ["Projekte", "Projects", "Proyectos"],
    };

    public static List<PdfLine> Lines(UserProfile p, ExportOptions options, DateOnly today)
    {
        var full = options.Kind != ProfileExportKind.Short;
        var lines = new List<PdfLine>();
        void Heading(string key) =>
            lines.Add(new PdfLine(Headings[key][ContentLanguages.Profile.ToList().IndexOf(ContentLanguages.Of(CultureInfo.CurrentCulture))], 13, true, 0, 12));
        void Text(string? text, int indent = 0, bool bold = false, float space = 0)
        {
            if (string.IsNullOrWhiteSpace(text)) return;
            foreach (var part in text.Replace("\r", "").Split('\n').Where(t => t.Trim().Length > 0))
            {
                lines.Add(new PdfLine(part, 10, bold, indent, space));
                space = 0;
            }
        }
        void Bullets(string? text, int indent) =>
            lines.AddRange(ProfileFormat.Bullets(text).Select(b => new PdfLine((b.Level == 0 ? "• " : "– ") + b.Text, 10, false, indent + b.Level)));

        lines.Add(new PdfLine(p.FullName, 18, true));
        Text(p.Headline, bold: true, space: 4);
        Text(p.Subtitle);
        Text(p.CompanyName);

        if (!options.HideContactDetails)
        {
            var contact = new List<string?>();
            if (p.ShowAddress) contact.Add(string.Join(", ", new[] { ProfileFormat.Address(p), p.Country }.Where(s => !string.IsNullOrWhiteSpace(s))));
            contact.AddRange([p.Phone, p.Email, p.Website, p.LinkedInUrl, p.XingUrl, p.GitHubUrl]);
            if (p.ShowBirthDate && p.BirthDate is { } born) contact.Add(ProfileFormat.Date(born));
            if (contact.Any(c => !string.IsNullOrWhiteSpace(c))) Heading("contact");
            foreach (var c in contact) Text(c);
        }

        if (p.AvailableFrom is { } from)
        {
            Heading("availability");
            Text(string.Join(" · ", new[] { BrokerMessages.AvailabilityPhrase(from, today),
                p.AvailabilityPercent is { } percent ? $"{percent} %" : null, p.WorkMode.ToDisplay() }.Where(s => s is not null)));
            Text(p.AvailabilityNote);
        }

        var summary = full ? p.Summary : string.IsNullOrWhiteSpace(p.ShortSummary) ? ProfileFormat.Shorten(p.Summary, 600) : p.ShortSummary;
        if (!string.IsNullOrWhiteSpace(summary)) { Heading("profile"); Text(summary); }

        if (p.KeyFacts.Count > 0)
        {
            Heading("facts");
            foreach (var f in p.KeyFacts.OrderBy(f => f.SortOrder)) Text($"{f.Label}: {ProfileFormat.KeyFactValue(f, p, today)}");
        }

        if (full && p.CoreCompetences.Count > 0)
        {
            Heading("competences");
            foreach (var c in p.CoreCompetences.OrderBy(c => c.SortOrder)) { Text(c.Title, bold: true, space: 4); Text(c.Description, 1); }
        }

        if (p.Skills.Count > 0)
        {
            Heading("skills");
            foreach (var group in p.Skills.Where(s => s.Skill is not null).GroupBy(s => s.Skill!.Category?.Name ?? "").OrderBy(g => g.Key))
                Text((group.Key.Length > 0 ? group.Key + ": " : "") + string.Join(", ", group
                    .OrderByDescending(s => s.IsTopSkill).ThenByDescending(s => s.Level).ThenBy(s => s.Skill!.Name)
                    .Select(s => full ? $"{s.Skill!.Name} ({Labels.SkillLevel(s.Level)})" : s.Skill!.Name)));
        }

        if (p.Languages.Count > 0) { Heading("languages"); Text(ProfileFormat.Languages(p.Languages)); }

        if (full)
        {
            foreach (var g in p.ListGroups.OrderBy(g => g.SortOrder))
            {
                lines.Add(new PdfLine(string.IsNullOrWhiteSpace(g.Title) ? g.Section.ToDisplay() : g.Title, 13, true, 0, 12));
                if (g.AsBullets) Bullets(g.Items, 0); else Text(string.Join(", ", ProfileFormat.Items(g.Items)));
            }
            if (p.CareerEntries.Count > 0)
            {
                Heading("career");
                foreach (var c in p.CareerEntries.OrderByDescending(c => c.Start)) { Text($"{ProfileFormat.CareerPeriod(c)}   {c.Title}", bold: true, space: 4); Text(c.Description, 1); }
            }
            if (p.Educations.Count > 0)
            {
                Heading("education");
                foreach (var e in p.Educations.OrderByDescending(e => e.Start)) { Text($"{ProfileFormat.EducationPeriod(e)}   {e.Degree}", bold: true, space: 4); Text(e.Description, 1); }
            }
            if (p.Certifications.Count > 0)
            {
                Heading("certifications");
                foreach (var c in p.Certifications.OrderByDescending(c => c.Date))
                    Text($"{ProfileFormat.MonthYear(c.Date)}   {c.Name}" + (string.IsNullOrWhiteSpace(c.Issuer) ? "" : $" ({c.Issuer})"));
            }
        }

        var projects = p.Projects.Where(x => x.IsVisible && (full || x.ShowInShortProfile)).OrderByDescending(x => x.Start).ToList();
        if (projects.Count > 0)
        {
            Heading("projects");
            foreach (var x in projects)
            {
                Text($"{ProfileFormat.ProjectPeriod(x)}   {x.Title}", bold: true, space: 6);
                Text(ProfileFormat.IndustryAndCustomer(x, options.AnonymizeCustomers), 1);
                // Projects that ended before the compaction year keep only their heading lines.
                if (full && p.CompactProjectsBeforeYear is { } year && (x.End ?? today).Year < year) continue;
                if (full) Text(x.Location, 1);
                Text(x.Roles, 1);
                if (full)
                {
                    Text(x.Description, 1);
                    Text(x.TasksTitle, 1, true);
                    Bullets(x.Tasks, 1);
                    Text(x.Result, 1);
                }
                if (x.Technologies.Count > 0) Text(string.Join(", ", x.Technologies), 1);
            }
            if (full) Text(p.ProjectsFootnote, space: 6);
        }
        return lines;
    }
}
