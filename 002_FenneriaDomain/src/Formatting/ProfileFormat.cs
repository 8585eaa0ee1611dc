using System.Globalization;
using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;

namespace Fenneria.Domain.Formatting;

public sealed record BulletLine(string Text, int Level);

/// <summary>
/// Formatierung netzunabhängig — WPF, Android und iOS rechnen dieselben Anzeigewerte.
/// Datum, Zeitraum und Freitext werden in der Ausgabesprache gebildet: die Kultur
/// des aktuellen Threads entscheidet (der PDF-Renderer folgt ihr ebenfalls).
/// </summary>
public static class ProfileFormat
{
    public const string Dash = "–";

    /// <summary>Die maßgebliche Kultur — die des aktuellen Threads.</summary>
    public static CultureInfo Culture => CultureInfo.CurrentCulture;

    /// <summary>Deutsche Kultur für Orts- und Maßangaben, die nicht übersetzt werden.</summary>
    public static readonly CultureInfo German = CultureInfo.GetCultureInfo("de-DE");

    /// <summary>
    /// Invariant culture keeps "01/2016" identical in every output language.
    /// </summary>
    public static string MonthYear(DateOnly date) => date.ToString("MM'/'yyyy", CultureInfo.InvariantCulture);

    public static string Date(DateOnly date) => date.ToString(Texts.Get("Format_Date"), Culture);

    public static string Date(DateOnly? date) => date.HasValue ? Date(date.Value) : "";

    public static string ProjectPeriod(Project project) =>
        $"{MonthYear(project.Start)} {Dash} {(project.End is { } end ? MonthYear(end) : Texts.Get("Period_Today"))}";

    public static string CareerPeriod(CareerEntry entry)
    {
        // Year-only entries show just "2016" instead of "01/2016".
        string Fmt(DateOnly d) => entry.YearOnly ? d.Year.ToString(CultureInfo.InvariantCulture) : MonthYear(d);
        if (entry.IsOngoing) return Texts.Format("Period_Since", Fmt(entry.Start));
        var end = entry.End;
        // A missing end, or one equal to the start, shows a single date instead of a range.
        return end is null || end == entry.Start ? Fmt(entry.Start) : $"{Fmt(entry.Start)} {Dash} {Fmt(end.Value)}";
    }

    public static string EducationPeriod(EducationEntry entry) =>
        entry.End is { } end
            ? $"{MonthYear(entry.Start)} {Dash} {MonthYear(end)}"
            : Texts.Format("Period_Since", MonthYear(entry.Start));

    public static string IndustryAndCustomer(Project project, bool anonymize)
    {
        var parts = new List<string>();
        if (!string.IsNullOrWhiteSpace(project.Industry)) parts.Add(project.Industry.Trim());
        if (!anonymize && !string.IsNullOrWhiteSpace(project.Customer)) parts.Add(project.Customer.Trim());
        return string.Join(" / ", parts);
    }

    /// <summary>
    /// Ein freier Stammdaten-Wert: „projects" zählt die sichtbaren Projekte, eine
    /// anzugebende Jahreszahl zählt die erreichten Jahre (Biografie-Index und Select-Werte).
    /// </summary>
    public static string KeyFactValue(KeyFact fact, UserProfile profile, DateOnly today)
    {
        if (fact.CountProjects) return profile.Projects.Count(p => p.IsVisible).ToString(Culture);
        // A year after today is clamped to 0 instead of a negative count.
        if (fact.SinceYear is { } year) return Math.Max(0, today.Year - year).ToString(Culture);
        return fact.Value ?? "";
    }

    public static string Languages(IEnumerable<ProfileLanguage> languages) =>
        string.Join(", ", languages.OrderBy(l => l.SortOrder).Select(l =>
            string.IsNullOrWhiteSpace(l.Level) ? l.Name : $"{l.Name} ({l.Level})"));

    /// <summary>Straße, PLZ Ort.</summary>
    public static string Address(UserProfile profile)
    {
        // Empty parts are dropped so no double spaces or leading commas appear, e.g. "Hauptstr. 1,
        // 10115 Berlin".
        var cityLine = string.Join(" ", new[] { profile.PostalCode, profile.City }.Where(s => !string.IsNullOrWhiteSpace(s)));
        return string.Join(", ", new[] { profile.Street, cityLine }.Where(s => !string.IsNullOrWhiteSpace(s)));
    }

    /// <summary>
    /// Merkmal: jede nicht leere Zeile — beginnt sie mit Leerraum oder einem Strich,
    /// liegt sie eine Ebene tiefer (Level 1).
    /// </summary>
    public static IReadOnlyList<BulletLine> Bullets(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return [];
        var lines = new List<BulletLine>();
        // Removing '\r' first makes Windows line endings split like '\n' alone.
        foreach (var raw in text.Replace("\r", "").Split('\n'))
        {
            if (string.IsNullOrWhiteSpace(raw)) continue;
            // Indentation is judged on the raw line before trimming; a '*' or '•' at the start
            // stays level 0.
            var indented = char.IsWhiteSpace(raw[0]) || raw.StartsWith('-') || raw.StartsWith('–');
            var content = raw.Trim().TrimStart('-', '–', '*', '•', '·').Trim();
            // Lines consisting only of markers, such as "--", are skipped.
            if (content.Length > 0) lines.Add(new BulletLine(content, indented ? 1 : 0));
        }
        return lines;
    }

    /// <summary>
    /// Die Texte der Merkmale eines Texts, ohne Ebenen.
    /// </summary>
    public static IReadOnlyList<string> Items(string? text) =>
        Bullets(text).Select(b => b.Text).ToList();

    /// <summary>
    /// Kürzt an einem Satzende bzw. Wort.
    /// </summary>
    public static string Shorten(string? text, int maxLength)
    {
        if (string.IsNullOrWhiteSpace(text)) return "";
        text = text.Trim();
        if (text.Length <= maxLength) return text;
        var window = text[..maxLength];
        var sentenceEnd = -1;
        // Starts at i = maxLength so a sentence ending on the last allowed character counts; stops
        // at i = 1 so window[i - 1] stays in range; text[i] is valid because i ≤ maxLength < text
        // length.
        for (var i = window.Length; i > 0; i--)
            if (window[i - 1] is '.' or '!' or '?' && char.IsWhiteSpace(text[i]))
            {
                sentenceEnd = i - 1;
                break;
            }
        // A sentence end in the first third is ignored: with maxLength 90 it must lie at index 30
        // or later.
        if (sentenceEnd >= maxLength / 3) return window[..(sentenceEnd + 1)];
        var word = window.LastIndexOf(' ');
        // Without a space the cut falls mid-word; the ellipsis adds two characters beyond
        // maxLength.
        return (word > 0 ? window[..word] : window).TrimEnd(',', ';', ' ') + " …";
    }

    /// <summary>Dateiname für den PDF-Export: KURZ_Vorname_Nachname_YYYY-MM.pdf.</summary>
    public static string ExportFileName(UserProfile profile, ProfileExportKind kind, DateOnly asOf)
    {
        // Keeps only letters, digits, '-' and '_', so spaces and path characters never reach the
        // file name.
        static string Clean(string s) => new string(s.Where(c => char.IsLetterOrDigit(c) || c is '-' or '_').ToArray());
        var name = string.Join("_", new[] { profile.FirstName, profile.LastName }.Select(Clean).Where(s => s.Length > 0));
        var code = kind == ProfileExportKind.Short ? "ExportFile_Short" : "ExportFile_Long";
        // Yields e.g. "<ExportFile_Short text>_Anna_Meier_2024-05.pdf"; the prefix text follows
        // the current UI culture.
        return $"{Texts.Get(code)}_{(name.Length > 0 ? name : Texts.Get("ExportFile_NoName"))}_{asOf.ToString("yyyy-MM", CultureInfo.InvariantCulture)}.pdf";
    }
}
