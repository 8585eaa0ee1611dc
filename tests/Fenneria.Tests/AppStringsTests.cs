using System.Text.RegularExpressions;
using System.Xml.Linq;
using Fenneria.Domain;
using Fenneria.Domain.Localization;
using Xunit;

namespace Fenneria.Tests;

/// <summary>
/// The UI reads its texts by key, so a key missing from a resource file only shows up on screen
/// as the bare key, and a placeholder the caller does not fill (or an argument with no
/// placeholder) only shows up as a wrong text. This reads the keys and argument counts straight
/// from the source of 003 and 004.
/// </summary>
public class AppStringsTests
{
    private static readonly Regex Read = new(@"(?<![\w.])L\[|\bAppText\.(?:Get|Format)\(");
    private static readonly Regex KeyLiteral = new(@"""([A-Z][A-Za-z]*_[A-Za-z_]*[A-Za-z])""");

    [Fact]
    public void Every_key_the_code_reads_is_in_both_languages_with_its_placeholders()
    {
        var root = RepoRoot();
        var sources = new[] { "003_Fenneria", "004_FenneriaShared" }
            .SelectMany(folder => Directory.EnumerateFiles(Path.Combine(root, folder), "*", SearchOption.AllDirectories))
            .Where(f => f.EndsWith(".cs") || f.EndsWith(".razor"))
            .Where(f => !f.Split(Path.DirectorySeparatorChar).Any(part => part is "obj" or "bin"))
            .Select(File.ReadAllText).ToList();

        var reads = new List<(string Key, int Args)>();
        foreach (var source in sources)
        {
            foreach (Match call in Read.Matches(source))
            {
                var args = Arguments(source, call.Index + call.Length);
                // A key built with + is composed at run time; those are listed further down.
                if (args[0].Contains('+')) continue;
                reads.AddRange(KeyLiteral.Matches(args[0]).Select(m => (m.Groups[1].Value, args.Count - 1)));
            }
        }

        // Keys held in a variable before they reach L[...]: the nav items' TextKey, the language
        // levels and the LengthHint pairs. LengthHint passes the count; the others pass nothing.
        var prefixes = reads.Select(r => r.Key[..r.Key.IndexOf('_')]).ToHashSet();
        var read = reads.Select(r => r.Key).ToHashSet();
        foreach (var line in sources.SelectMany(s => s.Split('\n')).Where(l => !l.TrimStart().StartsWith("//")))
        {
            foreach (Match m in KeyLiteral.Matches(line))
            {
                var key = m.Groups[1].Value;
                if (!read.Contains(key) && prefixes.Contains(key[..key.IndexOf('_')]))
                    reads.Add((key, line.Contains("LengthHint(") ? 1 : 0));
            }
        }

        // Settings builds keys from the theme and UI language options.
        foreach (var theme in ThemeOptions(sources))
            reads.AddRange([($"Settings_Theme_{theme}", 0), ($"Settings_Theme_{theme}_Hint", 0)]);
        reads.AddRange(ContentLanguages.Ui.Select(language => ($"Settings_Language_{language}_Hint", 0)));
        // The skill catalogue builds keys from the skill status.
        reads.AddRange(Enum.GetNames<SkillStatus>().Select(status => ($"SkillCatalog_Status_{status}", 0)));

        var problems = reads.GroupBy(r => r.Key).Where(g => g.Select(r => r.Args).Distinct().Count() > 1)
            .Select(g => $"{g.Key}: read with {string.Join(" and ", g.Select(r => r.Args).Distinct())} arguments").ToList();
        var localization = Path.Combine(root, "004_FenneriaShared", "src", "Localization");
        foreach (var file in new[] { "AppStrings.resx", "AppStrings.en.resx" })
        {
            var texts = XDocument.Load(Path.Combine(localization, file)).Root!.Elements("data")
                .ToDictionary(d => (string)d.Attribute("name")!, d => (string)d.Element("value")!);
            foreach (var (key, args) in reads.Distinct())
            {
                if (!texts.TryGetValue(key, out var text))
                    problems.Add($"{file}: {key} is missing");
                else if (!Regex.Matches(text, @"\{(\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToHashSet()
                             .SetEquals(Enumerable.Range(0, args)))
                    problems.Add($"{file}: {key} is read with {args} argument(s), but its text is \"{text}\"");
            }
        }

        Assert.True(reads.Count > 400, $"only {reads.Count} keys found; the scan no longer sees the localizer calls");
        Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
    }

    /// <summary>
    /// Splits the top-level arguments of the call or indexer that starts at <paramref name="start"/>
    /// (just after its opening bracket), skipping over nested brackets and string literals.
    /// </summary>
    private static List<string> Arguments(string source, int start)
    {
        var args = new List<string>();
        int depth = 0, from = start;
        for (var i = start; ; i++)
        {
            var c = source[i];
            if (c is '"' or '\'')
            {
                for (i++; source[i] != c; i++)
                    if (source[i] == '\\') i++;
            }
            else if (c is '(' or '[' or '{') depth++;
            else if (c is ')' or ']' or '}' && depth-- == 0)
            {
                args.Add(source[from..i]);
                return args;
            }
            else if (c == ',' && depth == 0)
            {
                args.Add(source[from..i]);
                from = i + 1;
            }
        }
    }

    /// <summary>
    /// ThemeService.Options as written in its source: string literals, or string constants of the
    /// same class.
    /// </summary>
    private static List<string> ThemeOptions(List<string> sources)
    {
        var source = sources.Single(s => Regex.IsMatch(s, @"\bclass ThemeService\b"));
        var constants = Regex.Matches(source, @"const string (\w+) = ""([^""]*)""")
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        var initializer = Regex.Match(source, @"\bOptions\b\s*(?:\{\s*get;\s*\}\s*=|=>?)([^;]*);").Groups[1].Value;
        var options = Regex.Matches(initializer, @"""([^""]*)""|\b(\w+)\b")
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value : constants.GetValueOrDefault(m.Groups[2].Value))
            .OfType<string>().ToList();
        Assert.True(options.Count > 1, "ThemeService.Options not found");
        return options;
    }

    private static string RepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Fenneria.slnx"))) dir = dir.Parent!;
        return dir.FullName;
    }
}
