namespace Fenneria.Domain.Models;

/// <summary>A group in the skill catalogue (e.g. "Programming languages").</summary>
public class SkillCategory
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    /// <summary>
    /// The area this category belongs to, taken from the SkillArea enum.
    /// </summary>
    public SkillArea Area { get; set; }
    public int SortOrder { get; set; }
}

/// <summary>One entry of the skill catalogue — shared across all profiles.</summary>
public class Skill
{
    public int Id { get; set; }
    public int CategoryId { get; set; }
    /// <summary>
    /// Can be null when the category is not loaded. Translation then skips the category name and
    /// uses an empty context.
    /// </summary>
    public SkillCategory? Category { get; set; } // navigation
    public string Name { get; set; } = "";
    public SkillStatus Status { get; set; }
    /// <summary>
    /// Null when the entry has no creating user recorded.
    /// </summary>
    public Guid? CreatedByUserId { get; set; }
    public DateTime CreatedAt { get; set; }
}
