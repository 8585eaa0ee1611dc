namespace Fenneria.Domain.Api;

/// <summary>Translation state for a profile.</summary>
public sealed class ProfileTranslationOverview
{
    /// <summary>Source language of the profile.</summary>
    public string SourceLanguage { get; set; } = "de";

    /// <summary>Detected language of the profile texts.</summary>
    public string DetectedLanguage { get; set; } = "de";

    /// <summary>Confidence of the language detection.</summary>
    public double DetectionConfidence { get; set; }

    /// <summary>Configured override language of the profile.</summary>
    public string? ConfiguredLanguage { get; set; }

    /// <summary>Indicates whether automatic translation is available.</summary>
    public bool AutomaticTranslationAvailable { get; set; }

    /// <summary>Number of translatable text segments.</summary>
    public int SegmentCount { get; set; }

    /// <summary>Existing or available language variants.</summary>
    public List<ProfileTranslationStatus> Translations { get; set; } = [];
}

/// <summary>Status of a stored profile translation.</summary>
public sealed class ProfileTranslationStatus
{
    /// <summary>Language code.</summary>
    public string Language { get; set; } = "";

    /// <summary>Indicates an existing translation.</summary>
    public bool Exists { get; set; }

    /// <summary>Number of up-to-date translated segments.</summary>
    public int Current { get; set; }

    /// <summary>Number of outdated translated segments.</summary>
    public int Outdated { get; set; }

    /// <summary>Number of translatable segments without an existing translation.</summary>
    public int Missing { get; set; }

    /// <summary>Number of segments from direct user edits.</summary>
    public int Manual { get; set; }

    /// <summary>Last update time.</summary>
    public DateTime? UpdatedAt { get; set; }

    /// <summary>Indicates whether all segments are available and up to date.</summary>
    public bool IsComplete => Exists && Outdated == 0 && Missing == 0;
}

/// <summary>Translatable text segment from a profile, project, or broker.</summary>
public sealed class TranslationSegment
{
    /// <summary>Stable segment identifier.</summary>
    public string Key { get; set; } = "";

    /// <summary>Resume section.</summary>
    public string Section { get; set; } = "";

    /// <summary>Field name.</summary>
    public string Field { get; set; } = "";

    /// <summary>Related record.</summary>
    public string Context { get; set; } = "";

    /// <summary>Source text.</summary>
    public string Source { get; set; } = "";

    /// <summary>Target-language text; null means that no translation exists.</summary>
    public string? Translation { get; set; }

    /// <summary>Indicates a translation from an older source text.</summary>
    public bool Outdated { get; set; }

    /// <summary>Indicates a manual user edit.</summary>
    public bool Manual { get; set; }
}

/// <summary>Partial update for a translation segment.</summary>
/// <param name="Key">Segment identifier.</param>
/// <param name="Text">Manually edited translation.</param>
public sealed record TranslationSegmentUpdate(string Key, string? Text);
