/*
 * Provides small shared Blazor page components: one that renders nothing and redirects to login
 * with a return address, a loading indicator, a page header with optional parts, and a statistic
 * card. Each builds its render tree by hand with fixed sequence numbers. Texts fall back to
 * strings from the injected localizer. The card embeds the Icon component in its label and can
 * show the signed change between two period values.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
 
namespace Fenneria.Shared.Components;

public class RedirectToLogin : ComponentBase
{
    [Inject] private IAppEnvironment Environment { get; set; } = null!;
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
    }

    protected override void OnInitialized()
    {
        var returnUrl = Uri.EscapeDataString("/" + Navigation.ToBaseRelativePath(Navigation.Uri));
        // Outside the hybrid host, forceLoad makes the browser do a full request for the login
        // path. Inside it, forceLoad is false and the navigation goes through the in-app router.
        Navigation.NavigateTo(
            $"{Environment.LoginPath}?returnUrl={returnUrl}",
            forceLoad: !Environment.IsHybrid);
    }
}

public class PageLoading : ComponentBase
{
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;
    [Parameter] public string? Text { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "page-loading");
        // role="status" lets assistive technology announce the loading text as a polite live
        // region.
        __builder.AddAttribute(2, "role", "status");
        __builder.OpenElement(3, "div");
        __builder.AddMarkupContent(4, "<div class=\"spinner\"></div>\r\n        ");
        // Only a null Text falls back to the localized "Common_Loading" string; an empty Text
        // renders an empty label.
        __builder.AddContent(5, Text ?? L["Common_Loading"]);
        __builder.CloseElement();
        __builder.CloseElement();
    }
}

public class PageHeader : ComponentBase
{
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;
    [Parameter, EditorRequired] public string Title { get; set; } = "";
    [Parameter] public string? Eyebrow { get; set; }
    [Parameter] public string? Lead { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public RenderFragment? Actions { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "header");
        __builder.AddAttribute(1, "class", "page-hero");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "page-hero-inner");
        __builder.OpenElement(4, "div");
        // Eyebrow and Lead are skipped when null or empty, so passing "" removes the element
        // instead of leaving an empty div or paragraph.
        if (!string.IsNullOrEmpty(Eyebrow))
        {
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "eyebrow");
            __builder.AddContent(7, Eyebrow);
            __builder.CloseElement();
        }

        __builder.OpenElement(8, "h1");
        __builder.AddContent(9, Title);
        __builder.CloseElement();
        if (!string.IsNullOrEmpty(Lead))
        {
            __builder.OpenElement(10, "p");
            __builder.AddAttribute(11, "class", "lead");
            __builder.AddContent(12, Lead);
            __builder.CloseElement();
        }

        // ChildContent goes inside the title column after the lead. Actions instead gets its own
        // sibling div, and only when that fragment is non-null.
        __builder.AddContent(13, ChildContent);
        __builder.CloseElement();
        if (Actions != null)
        {
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "page-hero-actions");
            __builder.AddContent(16, Actions);
            __builder.CloseElement();
        }

        __builder.CloseElement();
        __builder.CloseElement();
    }
}

public class StatCard : ComponentBase
{
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;
    [Parameter, EditorRequired] public string Label { get; set; } = "";
    [Parameter, EditorRequired] public string Value { get; set; } = "";
    [Parameter] public string? Unit { get; set; }
    [Parameter] public string? IconName { get; set; }
    [Parameter] public string? Hint { get; set; }
    [Parameter] public string? Variant { get; set; }

    /// <summary>Current-period value. When <see cref="Previous"/> is also
    /// set, the card renders a change indicator beneath the value.
    /// </summary>
    [Parameter] public double? Current { get; set; }

    /// <summary>Previous-period value for the delta comparison. When both
    /// this and <see cref="Current"/> are set, the card shows the signed
    /// difference instead of the hint, classed by direction (up, down, flat).
    /// </summary>
    [Parameter] public double? Previous { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "stat " + Variant);
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "stat-label");
        if (!string.IsNullOrEmpty(IconName))
        {
            __builder.OpenComponent<Icon>(4);
            __builder.AddComponentParameter(5, "Name", IconName);
            __builder.AddComponentParameter(6, "Class", "sm");
            __builder.CloseComponent();
        }

        __builder.AddContent(7, Label);
        __builder.CloseElement();
        __builder.AddMarkupContent(8,
            "\r\n    ");
        __builder.OpenElement(9, "div");
        __builder.AddAttribute(10, "class", "stat-value");
        __builder.AddContent(11, Value);
        if (!string.IsNullOrEmpty(Unit))
        {
            __builder.OpenElement(12, "small");
            __builder.AddContent(13, Unit);
            __builder.CloseElement();
        }

        __builder.CloseElement();
        // The delta needs both values. With only one of them the card falls through to Hint, and
        // with both the Hint is never shown.
        if (Previous.HasValue && Current.HasValue)
        {
            var delta = Current.Value - Previous.Value;
            // Current 120 and Previous 95 give delta 25, class "up" and text "+25". Swapped, they
            // give -25, and the formatter supplies the minus sign itself. N0 rounds to whole
            // numbers, so Current 10.4 and Previous 10 are classed "up" but display "+0".
            var direction = delta > 0 ? "up" : delta < 0 ? "down" : "flat";
            __builder.OpenElement(14, "div");
            __builder.AddAttribute(15, "class", "stat-delta " + direction);
            // The signed number is the argument of the localized "Stat_Delta" format, so the
            // wording comes from the resource while digit grouping follows the current culture.
            __builder.AddContent(16, L["Stat_Delta", (delta > 0 ? "+" : "") + delta.ToString("N0", CultureInfo.CurrentCulture)]);
            __builder.CloseElement();
        }
        else if (!string.IsNullOrEmpty(Hint))
        {
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "stat-delta flat");
            __builder.AddContent(19, Hint);
            __builder.CloseElement();
        }

        __builder.CloseElement();
    }
}
