/*
 * Renders a named icon as an inline SVG element. The Name parameter selects one constant SVG
 * fragment from a fixed table, and BuildRenderTree wraps that fragment in an svg element with a
 * 24-unit square viewBox and the caller's extra class. The component holds no state beyond its
 * parameters, so every render rebuilds the markup from the current Name and Class. Other
 * components, such as the stat card, embed it by passing Name and Class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Shared.Localization;

namespace Fenneria.Shared.Components;

/// <summary>
/// A small inline icon — a closed, local set of 24×24 paths rendered as
/// an SVG. Unknown names fall back to a plain circle.
/// </summary>
public class Icon : ComponentBase
{
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;

    /// <summary>Icon name, e.g. "home", "users", "plus".</summary>
    [Parameter, EditorRequired]
    public string Name { get; set; } = "";

    /// <summary>Extra class, e.g. "sm".</summary>
    [Parameter]
    public string? Class { get; set; }

    /// <summary>
    /// Each name maps to a constant string of SVG child elements drawn in the 0 to 24 coordinate
    /// space. Matching is exact and case-sensitive, so "Home" or " home" falls to the default arm.
    /// An empty Name, which is the value when the parameter is not bound, also gets that default.
    /// Adding an icon means adding one arm here, with coordinates kept inside that space.
    /// </summary>
    private string Path => Name switch
    {
        "home" => "<path d=\"M3 11.5 12 3.5l9 8M5.5 9.5V20.5h13V9.5\"/>",
        "user" => "<circle cx=\"12\" cy=\"8\" r=\"4\"/><path d=\"M4 20.5c1.2-3.6 4.3-5.5 8-5.5s6.8 1.9 8 5.5\"/>",
        "users" => "<circle cx=\"9\" cy=\"8\" r=\"3.5\"/><path d=\"M2.5 19.5c.9-3 3.4-4.8 6.5-4.8s5.6 1.8 6.5 4.8\"/><path d=\"M15.5 4.8a3.5 3.5 0 0 1 0 6.4M17.5 14.9c2 .6 3.4 2.2 4 4.6\"/>",
        "briefcase" => "<rect x=\"3\" y=\"7\" width=\"18\" height=\"13\" rx=\"2\"/><path d=\"M8.5 7V5a1.5 1.5 0 0 1 1.5-1.5h4A1.5 1.5 0 0 1 15.5 5v2M3 12.5h18\"/>",
        "star" => "<path d=\"m12 3.5 2.6 5.3 5.9.9-4.3 4.1 1 5.8L12 16.9l-5.2 2.7 1-5.8-4.3-4.1 5.9-.9z\"/>",
        "calendar" => "<rect x=\"3.5\" y=\"5\" width=\"17\" height=\"15.5\" rx=\"2\"/><path d=\"M3.5 10h17M8 3v4M16 3v4\"/>",
        "send" => "<path d=\"M21 3 10 14M21 3l-7 18-4-7-7-4z\"/>",
        "download" => "<path d=\"M12 3.5v12M7 10.5l5 5 5-5M4 20.5h16\"/>",
        "share" => "<circle cx=\"18\" cy=\"5.5\" r=\"2.5\"/><circle cx=\"6\" cy=\"12\" r=\"2.5\"/><circle cx=\"18\" cy=\"18.5\" r=\"2.5\"/><path d=\"m8.2 10.8 7.6-4.1M8.2 13.2l7.6 4.1\"/>",
        "file" => "<path d=\"M14 3.5H6.5a1.5 1.5 0 0 0-1.5 1.5v14a1.5 1.5 0 0 0 1.5 1.5h11a1.5 1.5 0 0 0 1.5-1.5V8.5z\"/><path d=\"M14 3.5v5h5M8.5 13h7M8.5 16.5h5\"/>",
        "chart" => "<path d=\"M3.5 20.5h17M6.5 16.5v-5M11 16.5v-9M15.5 16.5v-6M20 16.5V5\"/>",
        "tags" => "<path d=\"M3.5 12.6V4.5a1 1 0 0 1 1-1h8.1l8.4 8.4a1.5 1.5 0 0 1 0 2.1l-6.4 6.4a1.5 1.5 0 0 1-2.1 0z\"/><circle cx=\"8.5\" cy=\"8.5\" r=\"1.5\"/>",
        "activity" => "<path d=\"M3 12h4l3-8 4 16 3-8h4\"/>",
        "logout" => "<path d=\"M14.5 4.5h4a1.5 1.5 0 0 1 1.5 1.5v12a1.5 1.5 0 0 1-1.5 1.5h-4M10 16.5 14.5 12 10 7.5M14.5 12H3.5\"/>",
        "plus" => "<path d=\"M12 4.5v15M4.5 12h15\"/>",
        "edit" => "<path d=\"M14.5 5.5l4 4M4 20l1-5L15.5 4.5a1.4 1.4 0 0 1 2 0l2 2a1.4 1.4 0 0 1 0 2L9 19z\"/>",
        "trash" => "<path d=\"M3.5 6.5h17M8.5 6.5V4h7v2.5M6 6.5l1 14h10l1-14\"/>",
        "check" => "<path d=\"m4.5 12.5 5 5 10-11\"/>",
        "close" => "<path d=\"M5 5l14 14M19 5 5 19\"/>",
        "menu" => "<path d=\"M3.5 6.5h17M3.5 12h17M3.5 17.5h17\"/>",
        "eye" => "<path d=\"M2.5 12S6 5.5 12 5.5 21.5 12 21.5 12 18 18.5 12 18.5 2.5 12 2.5 12z\"/><circle cx=\"12\" cy=\"12\" r=\"3\"/>",
        "mail" => "<rect x=\"3\" y=\"5\" width=\"18\" height=\"14\" rx=\"2\"/><path d=\"m3.5 6.5 8.5 7 8.5-7\"/>",
        "phone" => "<path d=\"M8 3.5H5.5a2 2 0 0 0-2 2.2C4.5 14 10 19.5 18.3 20.5a2 2 0 0 0 2.2-2V16l-4-1.5-2 2a12 12 0 0 1-6-6l2-2z\"/>",
        "map" => "<path d=\"M12 21s-7-6.2-7-11.5a7 7 0 0 1 14 0C19 14.8 12 21 12 21z\"/><circle cx=\"12\" cy=\"9.5\" r=\"2.5\"/>",
        "globe" => "<circle cx=\"12\" cy=\"12\" r=\"9\"/><path d=\"M3 12h18M12 3c2.5 2.5 3.5 5.5 3.5 9s-1 6.5-3.5 9c-2.5-2.5-3.5-5.5-3.5-9S9.5 5.5 12 3z\"/>",
        "info" => "<circle cx=\"12\" cy=\"12\" r=\"9\"/><path d=\"M12 11v6M12 7.5v.5\"/>",
        "arrow-right" => "<path d=\"M4.5 12h15M13.5 6l6 6-6 6\"/>",
        "arrow-up" => "<path d=\"M12 19.5v-15M6 10.5l6-6 6 6\"/>",
        "arrow-down" => "<path d=\"M12 4.5v15M6 13.5l6 6 6-6\"/>",
        "clock" => "<circle cx=\"12\" cy=\"12\" r=\"9\"/><path d=\"M12 7v5l3.5 2\"/>",
        "settings" => "<circle cx=\"12\" cy=\"12\" r=\"3\"/><path d=\"M19.4 15a1.6 1.6 0 0 0 .3 1.8l.1.1a2 2 0 1 1-2.8 2.8l-.1-.1a1.6 1.6 0 0 0-2.7 1.1V21a2 2 0 0 1-4 0v-.1a1.6 1.6 0 0 0-2.7-1.1l-.1.1a2 2 0 1 1-2.8-2.8l.1-.1a1.6 1.6 0 0 0-1.1-2.7H3a2 2 0 0 1 0-4h.1a1.6 1.6 0 0 0 1.1-2.7l-.1-.1a2 2 0 1 1 2.8-2.8l.1.1a1.6 1.6 0 0 0 2.7-1.1V3a2 2 0 0 1 4 0v.1a1.6 1.6 0 0 0 2.7 1.1l.1-.1a2 2 0 1 1 2.8 2.8l-.1.1a1.6 1.6 0 0 0 1.1 2.7H21a2 2 0 0 1 0 4h-.1a1.6 1.6 0 0 0-1.5 1.3z\"/>",
        "layers" => "<path d=\"m12 3.5 9 5-9 5-9-5z\"/><path d=\"m3 13 9 5 9-5\"/>",
        "shield" => "<path d=\"M12 3.5 4.5 6v6c0 4.5 3.2 7.6 7.5 8.5 4.3-.9 7.5-4 7.5-8.5V6z\"/><path d=\"m9 12 2 2 4-4\"/>",
        "spark" => "<path d=\"M12 3.5v4M12 16.5v4M3.5 12h4M16.5 12h4M6 6l2.8 2.8M15.2 15.2 18 18M6 18l2.8-2.8M15.2 8.8 18 6\"/>",
        "monitor" => "<rect x=\"3\" y=\"4\" width=\"18\" height=\"12.5\" rx=\"1.5\"/><path d=\"M8.5 20.5h7M12 16.5v4\"/>",
        "smartphone" => "<rect x=\"6.5\" y=\"2.5\" width=\"11\" height=\"19\" rx=\"2\"/><path d=\"M11 18.5h2\"/>",
        "search" => "<circle cx=\"10.5\" cy=\"10.5\" r=\"6.5\"/><path d=\"m15.5 15.5 5 5\"/>",
        "refresh" => "<path d=\"M20 11.5A8 8 0 0 0 5.6 6.8L4 8.5M4 4v4.5h4.5M4 12.5a8 8 0 0 0 14.4 4.7l1.6-1.7M20 20v-4.5h-4.5\"/>",
        "graduation" => "<path d=\"m12 4.5 10 5-10 5-10-5z\"/><path d=\"M6 11.5v5c3.5 2.5 8.5 2.5 12 0v-5M22 9.5v6\"/>",
        "award" => "<circle cx=\"12\" cy=\"9\" r=\"5.5\"/><path d=\"m8.5 13.5-1.5 7 5-2.5 5 2.5-1.5-7\"/>",
        "translate" => "<path d=\"m4.5 8.5 6 6M3.5 14.5l6-6 2-3M2.5 5.5h12M7.5 2.5h1M21.5 21.5l-5-10-5 10M13.5 17.5h6\"/>",
        "sun" => "<circle cx=\"12\" cy=\"12\" r=\"4\"/><path d=\"M12 2.5v2M12 19.5v2M4.6 4.6l1.4 1.4M18 18l1.4 1.4M2.5 12h2M19.5 12h2M4.6 19.4 6 18M18 6l1.4-1.4\"/>",
        "moon" => "<path d=\"M20.5 14.5A8.5 8.5 0 1 1 9.5 3.5a6.5 6.5 0 0 0 11 11z\"/>",
        "contrast" => "<circle cx=\"12\" cy=\"12\" r=\"9\"/><path d=\"M12 3v18a9 9 0 0 0 0-18z\"/>",
        "sparkle" => "<path d=\"M12 3.5 14 10l6.5 2-6.5 2-2 6.5-2-6.5-6.5-2L10 10z\"/>",
        _ => "<circle cx=\"12\" cy=\"12\" r=\"8\"/>"
    };

    /// <summary>
    /// Writes the render tree by hand. The integer on each call is a sequence number that the
    /// Blazor diff uses to match frames between renders, so each one must stay a fixed literal tied
    /// to its position and never be computed or reused.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "svg");
        // With Class null the concatenation yields "icon " with a trailing space, which browsers
        // ignore; with Class "sm" it yields "icon sm".
        __builder.AddAttribute(1, "class", "icon " + Class);
        // The viewBox matches the coordinate space of every fragment in the table, so the icon
        // scales to whatever width and height the CSS classes give it.
        __builder.AddAttribute(2, "viewBox", "0 0 24 24");
        // Hides the graphic from assistive technology, so any accessible name must come from the
        // surrounding element.
        __builder.AddAttribute(3, "aria-hidden", "true");
        // Keeps the svg out of keyboard focus in browsers that would otherwise make it focusable.
        __builder.AddAttribute(4, "focusable", "false");
        // Casting to MarkupString inserts the string as raw markup instead of HTML-encoding it.
        // Name itself never reaches the output; it only picks one of the constant strings above.
        __builder.AddContent(5, (MarkupString)Path);
        __builder.CloseElement();
    }
}
