// Stand-in for Syncfusion Blazor Inputs, written from the app's calls: native input, textarea and range elements.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Inputs
{
    public enum InputType { Text, Email, Password, Tel }
    public enum AutoComplete { On }
    public enum Resize { None, Both, Vertical }
    public enum FloatLabelType { Never }
    public enum Placement { None, Both }

    public class InputEventArgs { public string Value { get; set; } = ""; }
    public class ChangedEventArgs { public string Value { get; set; } = ""; }

    /// <summary>
    /// Input fires on every keystroke (Login enables its button from it), ValueChange on commit;
    /// ValueChanged follows both, so @bind-Value stays current while typing.
    /// </summary>
    public class SfTextBox : ComponentBase
    {
        [Parameter] public string? ID { get; set; }
        [Parameter] public string? Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public Expression<Func<string>>? ValueExpression { get; set; }
        [Parameter] public EventCallback<InputEventArgs> Input { get; set; }
        [Parameter] public EventCallback<ChangedEventArgs> ValueChange { get; set; }
        [Parameter] public InputType Type { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        [Parameter] public AutoComplete Autocomplete { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "input");
            b.AddAttribute(1, "id", ID);
            b.AddAttribute(2, "type", Type.ToString().ToLowerInvariant());
            b.AddAttribute(3, "class", "sf-textbox");
            b.AddAttribute(4, "value", Value ?? "");
            b.AddAttribute(5, "placeholder", Placeholder);
            b.AddAttribute(6, "autocomplete", Autocomplete.ToString().ToLowerInvariant());
            b.AddAttribute(7, "disabled", !Enabled);
            b.AddAttribute(8, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                var text = e.Value as string ?? "";
                await Input.InvokeAsync(new InputEventArgs { Value = text });
                await ValueChanged.InvokeAsync(text);
            }));
            b.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
            {
                var text = e.Value as string ?? "";
                await ValueChange.InvokeAsync(new ChangedEventArgs { Value = text });
                await ValueChanged.InvokeAsync(text);
            }));
            b.CloseElement();
        }
    }

    public class SfTextArea : ComponentBase
    {
        [Parameter] public string? Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public Expression<Func<string>>? ValueExpression { get; set; }
        [Parameter] public int RowCount { get; set; } = 2;
        [Parameter] public Resize ResizeMode { get; set; }
        [Parameter] public string? Placeholder { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "textarea");
            b.AddAttribute(1, "class", "sf-textarea");
            b.AddAttribute(2, "rows", RowCount);
            b.AddAttribute(3, "style", "resize:" + ResizeMode.ToString().ToLowerInvariant());
            b.AddAttribute(4, "placeholder", Placeholder);
            b.AddAttribute(5, "value", Value ?? "");
            b.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this,
                e => ValueChanged.InvokeAsync(e.Value as string ?? "")));
            b.CloseElement();
        }
    }

    /// <summary>type="number" with the bounds enforced on commit; an empty box gives null for int?.</summary>
    public class SfNumericTextBox<TValue> : ComponentBase
    {
        [Parameter] public TValue Value { get; set; } = default!;
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
        /// <summary>
        /// A Min, Max or Step equal to the type's default, such as 0 for int, counts as unset in
        /// this stub. It is neither rendered nor enforced, although Syncfusion honours a bound of
        /// 0.
        /// </summary>
        [Parameter] public TValue Min { get; set; } = default!;
        [Parameter] public TValue Max { get; set; } = default!;
        [Parameter] public TValue Step { get; set; } = default!;
        /// <summary>
        /// Format is accepted and ignored: the box shows the plain invariant number. Syncfusion
        /// displays the value in the given format, such as currency or fixed decimals, while the
        /// box is not focused.
        /// </summary>
        [Parameter] public string? Format { get; set; }
        [Parameter] public bool ShowSpinButton { get; set; } = true;
        [Parameter] public string? Placeholder { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "number");
            b.AddAttribute(2, "class", Sf.Css("sf-numeric", ShowSpinButton ? null : "sf-numeric-nospin"));
            b.AddAttribute(3, "min", Sf.IsSet(Min) ? Sf.Invariant(Min) : null);
            b.AddAttribute(4, "max", Sf.IsSet(Max) ? Sf.Invariant(Max) : null);
            b.AddAttribute(5, "step", Sf.IsSet(Step) ? Sf.Invariant(Step) : null);
            b.AddAttribute(6, "placeholder", Placeholder);
            b.AddAttribute(7, "value", Sf.Invariant(Value));
            b.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
            {
                var value = Sf.Number<TValue>(e.Value as string);
                var compare = Comparer<TValue>.Default;
                if (value is not null && Sf.IsSet(Min) && compare.Compare(value, Min) < 0) value = Min;
                if (value is not null && Sf.IsSet(Max) && compare.Compare(value, Max) > 0) value = Max;
                return ValueChanged.InvokeAsync(value);
            }));
            b.CloseElement();
        }
    }

    /// <summary>A range input that reports while dragging, so the page's percent label follows live.</summary>
    public class SfSlider<TValue> : ComponentBase, ISliderHost
    {
        private readonly string listId = Sf.NextId("sf-ticks-");

        [Parameter] public TValue Value { get; set; } = default!;
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
        [Parameter] public double Min { get; set; }
        [Parameter] public double Max { get; set; } = 100;
        [Parameter] public double Step { get; set; } = 1;
        [Parameter] public RenderFragment? ChildContent { get; set; }

        string ISliderHost.ListId => listId;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "range");
            b.AddAttribute(2, "class", "sf-slider");
            b.AddAttribute(3, "min", Sf.Invariant(Min));
            b.AddAttribute(4, "max", Sf.Invariant(Max));
            b.AddAttribute(5, "step", Sf.Invariant(Step));
            b.AddAttribute(6, "list", listId);
            b.AddAttribute(7, "value", Sf.Invariant(Value));
            b.AddAttribute(8, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this,
                e => ValueChanged.InvokeAsync(Sf.Number<TValue>(e.Value as string))));
            b.CloseElement();
            Sf.Cascade(b, 9, this, ChildContent);
        }
    }

    /// <summary>The slider's tick marks as the datalist its range input points at.</summary>
    public class SliderTicks : ComponentBase
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public Placement Placement { get; set; }
        [Parameter] public double LargeStep { get; set; } = 10;
        [Parameter] public double SmallStep { get; set; } = 1;
        /// <summary>
        /// With ShowSmallTicks on, only SmallStep ticks are listed and none are labelled.
        /// Syncfusion draws large and small ticks together.
        /// </summary>
        [Parameter] public bool ShowSmallTicks { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (Host is not ISliderHost slider || Placement == Placement.None) return;
            var step = ShowSmallTicks ? SmallStep : LargeStep;
            b.OpenElement(0, "datalist");
            b.AddAttribute(1, "id", slider.ListId);
            for (var tick = slider.Min; step > 0 && tick <= slider.Max; tick += step)
            {
                b.OpenElement(2, "option");
                b.AddAttribute(3, "value", Sf.Invariant(tick));
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>One button per star; the page resets Value from code, so the stars always follow it.</summary>
    public class SfRating : ComponentBase
    {
        [Parameter] public double? Value { get; set; }
        [Parameter] public EventCallback<double> ValueChanged { get; set; }
        [Parameter] public int ItemsCount { get; set; } = 5;
        [Parameter] public bool ShowTooltip { get; set; } = true;
        [Parameter] public bool AllowReset { get; set; } = true;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", "sf-rating");
            b.AddAttribute(2, "role", "radiogroup");
            for (var i = 1; i <= ItemsCount; i++)
            {
                var star = i;
                var on = star <= (Value ?? 0);
                b.OpenElement(3, "button");
                b.AddAttribute(4, "type", "button");
                b.AddAttribute(5, "class", Sf.Css("sf-rating-item", on ? "sf-rating-selected" : null));
                b.AddAttribute(6, "aria-pressed", on ? "true" : "false");
                b.AddAttribute(7, "aria-label", star.ToString());
                b.AddAttribute(8, "title", ShowTooltip ? star.ToString() : null);
                b.AddAttribute(9, "onclick", EventCallback.Factory.Create(this,
                    () => ValueChanged.InvokeAsync(AllowReset && Value == star ? 0 : star)));
                b.AddContent(10, "★");
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
