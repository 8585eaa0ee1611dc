// Stand-in for Syncfusion Blazor Popups, written from the app's calls: a dialog rendered only while Visible.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Popups
{
    /// <summary>Controlled: the close icon only reports VisibleChanged(false); the page hides it.</summary>
    public class SfDialog : ComponentBase
    {
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public EventCallback<bool> VisibleChanged { get; set; }
        [Parameter] public bool IsModal { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public bool ShowCloseIcon { get; set; }
        [Parameter] public string? Header { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            if (IsModal)
            {
                b.OpenElement(0, "div");
                b.AddAttribute(1, "class", "sf-dialog-overlay");
            }
            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "sf-dialog");
            b.AddAttribute(4, "role", "dialog");
            b.AddAttribute(5, "aria-modal", IsModal ? "true" : null);
            b.AddAttribute(6, "style", Width is null ? null : $"width:{Sf.Px(Width)}");
            b.OpenElement(7, "div");
            b.AddAttribute(8, "class", "sf-dialog-header");
            b.OpenElement(9, "span");
            b.AddAttribute(10, "class", "sf-dialog-title");
            b.AddContent(11, Header);
            b.CloseElement();
            if (ShowCloseIcon)
            {
                b.OpenElement(12, "button");
                b.AddAttribute(13, "type", "button");
                b.AddAttribute(14, "class", "sf-dialog-close");
                b.AddAttribute(15, "aria-label", "Close");
                // Only raises VisibleChanged here; Syncfusion's dialog closes itself on the close
                // icon. Here it stays until the page sets Visible to false.
                b.AddAttribute(16, "onclick", EventCallback.Factory.Create(this, () => VisibleChanged.InvokeAsync(false)));
                b.AddContent(17, "×");
                b.CloseElement();
            }
            b.CloseElement();
            b.AddContent(18, ChildContent);
            b.CloseElement();
            if (IsModal) b.CloseElement();
        }
    }

    public class DialogTemplates : ComponentBase
    {
        [Parameter] public RenderFragment? Content { get; set; }
        [Parameter] public RenderFragment? FooterTemplate { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "sf-dialog-content");
            b.AddContent(2, Content);
            b.CloseElement();
            if (FooterTemplate is null) return;
            b.OpenElement(3, "div");
            b.AddAttribute(4, "class", "sf-dialog-footer");
            b.AddContent(5, FooterTemplate);
            b.CloseElement();
        }
    }
}
