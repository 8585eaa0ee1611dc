/*
 * Guesses whether a text is German, English or Spanish. Each stop word scores one point for every
 * list that contains it, and each typical accented character adds half a point. The top score
 * wins, and its confidence is its share of all points, scaled down while the total is below 8.
 * Empty text, or text that scores too little, yields German with confidence 0.
 */
namespace Fenneria.Domain.Localization;

public sealed record DetectedLanguage(string Language, double Confidence)
{
    /// <summary>
    /// 0.6 is the threshold on Detect's rounded confidence. For example, 0.38 is not confident.
    /// </summary>
    public bool IsConfident => Confidence >= 0.6;
}

/// <summary>
/// Erkennt die Sprache eines Profiltexts — für Freitexte, die in einem anderen
/// Feld eingegeben wurden, und um unvollständige Übersetzungen zu finden.
/// </summary>
public static class LanguageDetector
{
    /// <summary>
    /// Lookups ignore case. A word found in several lists, such as "in" (German and English),
    /// scores for each of them.
    /// </summary>
    private static readonly Dictionary<string, HashSet<string>> StopWords = new()
    {
        ["de"] = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "und", "der", "die", "das", "mit", "für", "von", "im", "in", "zu", "den", "des", "ist", "auf",
            "bei", "eine", "ein", "einer", "sowie", "durch", "als", "nach", "über", "aus", "wurde", "werden",
            "ich", "mein", "meine", "seit", "bis", "nicht", "auch", "oder", "wie", "dem", "zur", "zum",
            "unter", "vom", "einem", "mehr", "jahre", "kunden", "entwicklung",
        },
        ["en"] = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "and", "the", "of", "with", "for", "to", "in", "on", "at", "by", "is", "a", "an", "as", "from",
            "was", "were", "be", "i", "my", "since", "until", "not", "also", "or", "how", "this", "that",
            "which", "into", "more", "years", "customers", "development", "responsible", "including", "using", "team",
        },
        ["es"] = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "y", "el", "la", "los", "las", "de", "del", "con", "para", "por", "en", "un", "una", "es",
            "como", "desde", "hasta", "que", "se", "al", "mi", "mis", "sobre", "entre", "también", "o", "más",
            "años", "clientes", "desarrollo", "equipo", "proyectos", "gestión",
        },
    };

    public static DetectedLanguage Detect(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return new DetectedLanguage(ContentLanguages.German, 0);

        // Splits on whitespace and strips punctuation from both ends, so "(Java)," becomes "Java",
        // while inner hyphens stay.
        var words = text
            .Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries)
            .Select(w => w.Trim('.', ',', ';', ':', '!', '?', '(', ')', '[', ']', '"', '„', '“', '”', '\'', '–', '-', '/', '·', '•'))
            .Where(w => w.Length > 0)
            .ToList();

        // A stop word that repeats counts every time it occurs.
        var scores = StopWords.ToDictionary(p => p.Key, p => (double)words.Count(w => p.Value.Contains(w)));

        // Deutsche Umlaute und ß sind ein sicheres Zeichen, spanische ¡ñ¿á… ebenso.
        scores[ContentLanguages.German] += text.Count(c => "ÄÖÜäöüß".Contains(c)) * 0.5;
        scores[ContentLanguages.Spanish] += text.Count(c => "¡¿ñáéíóú".Contains(c)) * 0.5;

        var total = scores.Values.Sum();
        // A total below 1 means no stop word and at most one marked character, which is worth 0.5.
        if (total < 1)
            return new DetectedLanguage(ContentLanguages.German, 0);

        // On a tie, the entry that comes first in the dictionary's order wins.
        var best = scores.OrderByDescending(p => p.Value).First();
        // Example: 3 English and 1 German stop word give a total of 4. The score is 3/4 × 4/8 =
        // 0.375, which rounds to 0.38. With 6 and 2, the total is 8 and the result is 0.75.
        return new DetectedLanguage(best.Key, Math.Round(best.Value / total * Math.Min(1, total / 8), 2));
    }
}
