using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Fenneria.Shared.Versioning;

/// <summary>
/// The few icons of the About dialog and the update prompt. They carry their own stroke, so they
/// draw the same whatever styles the surrounding page has. Unknown names draw nothing.
/// </summary>
public class AppInfoIcon : ComponentBase
{
    /// <summary>"x", "sparkles", "alert", "check" or "download".</summary>
    [Parameter, EditorRequired] public string Name { get; set; } = "";

    /// <summary>Width and height in pixels.</summary>
    [Parameter] public int Size { get; set; } = 20;

    /// <summary>Only these constants reach the markup, never Name itself.</summary>
    private string Path => Name switch
    {
        "x" => "<path d=\"M6 6l12 12M18 6 6 18\"/>",
        "sparkles" => "<path d=\"M10 3.5 11.8 9l5.7 1.8-5.7 1.8L10 18.2l-1.8-5.6-5.7-1.8L8.2 9z\"/><path d=\"M18 14.5l.8 2.2 2.2.8-2.2.8-.8 2.2-.8-2.2-2.2-.8 2.2-.8z\"/>",
        "alert" => "<path d=\"M12 3.5 2.5 20h19z\"/><path d=\"M12 10v4.5M12 17v.5\"/>",
        "check" => "<path d=\"m4.5 12.5 5 5 10-11\"/>",
        "download" => "<path d=\"M12 3.5v12M7 10.5l5 5 5-5M4 20.5h16\"/>",
        _ => ""
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "svg");
        builder.AddAttribute(1, "width", Size);
        builder.AddAttribute(2, "height", Size);
        builder.AddAttribute(3, "viewBox", "0 0 24 24");
        builder.AddAttribute(4, "fill", "none");
        builder.AddAttribute(5, "stroke", "currentColor");
        builder.AddAttribute(6, "stroke-width", "2");
        builder.AddAttribute(7, "stroke-linecap", "round");
        builder.AddAttribute(8, "stroke-linejoin", "round");
        // Decorative: the button or text next to it says what it means.
        builder.AddAttribute(9, "aria-hidden", "true");
        builder.AddAttribute(10, "focusable", "false");
        builder.AddContent(11, (MarkupString)Path);
        builder.CloseElement();
    }
}
