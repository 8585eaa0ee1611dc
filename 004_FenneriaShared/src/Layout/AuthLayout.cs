using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Fenneria.Shared.Components;

namespace Fenneria.Shared.Layout;

/// <summary>
/// Layout of the sign-in page: the page's content in one card on the brand background, without
/// the app shell, since there is no session to navigate with yet.
/// </summary>
public class AuthLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "auth-page");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "auth-card");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "row");
        builder.OpenComponent<BrandMark>(6);
        builder.AddComponentParameter(7, "Size", 40);
        builder.CloseComponent();
        // Fixed text only: AddMarkupContent inserts raw HTML.
        builder.AddMarkupContent(8, "<span class=\"brand-name\">fenneria</span>");
        builder.CloseElement();
        builder.AddContent(9, Body);
        builder.CloseElement();
        builder.CloseElement();
    }
}
