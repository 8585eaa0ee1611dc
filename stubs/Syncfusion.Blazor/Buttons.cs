// Stand-in for Syncfusion Blazor Buttons, written from the app's calls: native button and checkbox elements.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Buttons
{
    /// <summary>Button is the default, so buttons inside forms never submit by accident.</summary>
    public enum ButtonType { Button, Submit }

    /// <summary>Only Type Submit (Login's) gives a form button; everything else is type="button".</summary>
    public class SfButton : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public string? CssClass { get; set; }
        [Parameter] public bool IsPrimary { get; set; }
        [Parameter] public ButtonType Type { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", Type == ButtonType.Submit ? "submit" : "button");
            b.AddAttribute(2, "class", Sf.Css("sf-btn", IsPrimary ? "sf-btn-primary" : null, CssClass));
            b.AddAttribute(3, "disabled", Disabled);
            b.AddAttribute(4, "onclick", OnClick);
            b.AddContent(5, ChildContent);
            b.CloseElement();
        }
    }

    /// <summary>A bare switch input: the pages wrap it in their own label.</summary>
    public class SfSwitch<TChecked> : CheckInput<TChecked>
    {
        protected override string CssClass => "sf-switch";
        protected override string? Role => "switch";
    }

    public class SfCheckBox<TChecked> : CheckInput<TChecked>
    {
        protected override string CssClass => "sf-checkbox";
        protected override string? Role => null;
    }
}

namespace Syncfusion.Blazor.Internal
{
    /// <summary>Controlled checkbox: it always shows Checked and reports clicks through CheckedChanged.</summary>
    public abstract class CheckInput<TChecked> : ComponentBase
    {
        [Parameter] public TChecked Checked { get; set; } = default!;
        [Parameter] public EventCallback<TChecked> CheckedChanged { get; set; }
        [Parameter] public Expression<Func<TChecked>>? CheckedExpression { get; set; }

        protected abstract string CssClass { get; }
        protected abstract string? Role { get; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "checkbox");
            b.AddAttribute(2, "class", CssClass);
            b.AddAttribute(3, "role", Role);
            b.AddAttribute(4, "checked", Checked is true);
            b.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                e => CheckedChanged.InvokeAsync((TChecked)(object)(e.Value is true))));
            b.CloseElement();
        }
    }
}
