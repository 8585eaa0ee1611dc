// Stand-in for Syncfusion Blazor DropDowns, written from the app's calls: native select, input and datalist elements.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.DropDowns
{
    /// <summary>
    /// The only FilterType: the Grids filter settings use it too, so pages importing both
    /// namespaces never see two of them.
    /// </summary>
    public enum FilterType { Contains, Excel }

    public class ChangeEventArgs<TValue, TItem>
    {
        public TValue Value { get; set; } = default!;
        public TItem? ItemData { get; set; }
    }

    /// <summary>
    /// A select whose options carry the item index, so enum, int and int? values round-trip
    /// without string parsing. Without field settings the item itself is value and text.
    /// </summary>
    public class SfDropDownList<TValue, TItem> : ComponentBase, IFieldHost
    {
        private (string? Value, string? Text, string? GroupBy) fields;
        private List<TItem> items = [];

        [Parameter] public IEnumerable<TItem>? DataSource { get; set; }
        [Parameter] public TValue Value { get; set; } = default!;
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        /// <summary>
        /// AllowFiltering and PopupHeight are accepted and ignored in this stub, because a native
        /// select has no popup. Syncfusion's dropdown list shows a filter box in its popup when
        /// AllowFiltering is on, and sizes the popup by PopupHeight.
        /// </summary>
        [Parameter] public bool AllowFiltering { get; set; }
        [Parameter] public string? PopupHeight { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        void IFieldHost.SetFields(string? value, string? text, string? groupBy)
        {
            if (fields == (value, text, groupBy)) return;
            fields = (value, text, groupBy);
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Sf.Cascade(b, 0, this, ChildContent);
            items = DataSource?.ToList() ?? [];
            var selected = items.FindIndex(item => Equals(Sf.Read(item, fields.Value), Value));
            b.OpenElement(1, "select");
            b.AddAttribute(2, "class", "sf-dropdown");
            b.AddAttribute(3, "value", selected < 0 ? "" : selected.ToString());
            b.AddAttribute(4, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            if (Placeholder is not null || selected < 0) AddOption(b, 5, "", Placeholder ?? "", selected < 0);
            var indexed = items.Select((item, index) => (item, index));
            foreach (var group in indexed.GroupBy(p => string.IsNullOrEmpty(fields.GroupBy) ? "" : Sf.Text(Sf.Read(p.item, fields.GroupBy))))
            {
                if (group.Key != "")
                {
                    b.OpenElement(6, "optgroup");
                    b.AddAttribute(7, "label", group.Key);
                }
                foreach (var (item, index) in group)
                    AddOption(b, 8, index.ToString(), Sf.Text(Sf.Read(item, fields.Text)), index == selected);
                if (group.Key != "") b.CloseElement();
            }
            b.CloseElement();
        }

        private static void AddOption(RenderTreeBuilder b, int sequence, string value, string text, bool selected)
        {
            b.OpenRegion(sequence);
            b.OpenElement(0, "option");
            b.AddAttribute(1, "value", value);
            b.AddAttribute(2, "selected", selected);
            b.AddContent(3, text);
            b.CloseElement();
            b.CloseRegion();
        }

        private Task OnChange(ChangeEventArgs e)
        {
            var value = int.TryParse(e.Value as string, out var i) && i >= 0 && i < items.Count
                && Sf.Read(items[i], fields.Value) is TValue v ? v : default!;
            return ValueChanged.InvokeAsync(value);
        }
    }

    /// <summary>Names the item properties used as value, text and option group; renders nothing.</summary>
    public class DropDownListFieldSettings : ComponentBase
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public string? Value { get; set; }
        [Parameter] public string? Text { get; set; }
        [Parameter] public string? GroupBy { get; set; }

        protected override void OnParametersSet() => (Host as IFieldHost)?.SetFields(Value, Text, GroupBy);
    }

    /// <summary>
    /// Free text with suggestions: a text input and a datalist of the items matching the typed
    /// text (containing it, from MinLength characters on). Every keystroke is reported.
    /// </summary>
    public class SfAutoComplete<TValue, TItem> : ComponentBase, IFieldHost
    {
        private readonly string listId = Sf.NextId("sf-list-");
        private (string? Value, string? GroupBy) fields;
        internal AutoCompleteEvents<TValue, TItem>? Events;

        [Parameter] public IEnumerable<TItem>? DataSource { get; set; }
        [Parameter] public TValue Value { get; set; } = default!;
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        /// <summary>
        /// FilterType, ShowPopupButton, Highlight, PopupHeight and AllowCustom are ignored here.
        /// Matching is always a case-insensitive contains, there is no popup button or
        /// highlighting, and any typed text is kept as the value.
        /// </summary>
        [Parameter] public FilterType FilterType { get; set; }
        [Parameter] public int MinLength { get; set; } = 1;
        [Parameter] public bool ShowPopupButton { get; set; }
        [Parameter] public bool Highlight { get; set; }
        [Parameter] public string? PopupHeight { get; set; }
        [Parameter] public bool AllowCustom { get; set; } = true;
        [Parameter] public RenderFragment? ChildContent { get; set; }

        void IFieldHost.SetFields(string? value, string? text, string? groupBy)
        {
            if (fields == (value, groupBy)) return;
            fields = (value, groupBy);
            StateHasChanged();
        }

        /// <summary>
        /// Below MinLength this stub lists every item as a suggestion, whereas Syncfusion shows no
        /// suggestions until the typed text reaches MinLength. A MinLength of 0 acts as 1 here.
        /// </summary>
        private bool Matches(string candidate, string typed) =>
            typed.Length < Math.Max(1, MinLength) || candidate.Contains(typed, StringComparison.CurrentCultureIgnoreCase);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Sf.Cascade(b, 0, this, ChildContent);
            var typed = Sf.Text(Value);
            b.OpenElement(1, "input");
            b.AddAttribute(2, "type", "text");
            b.AddAttribute(3, "class", "sf-autocomplete");
            b.AddAttribute(4, "list", listId);
            b.AddAttribute(5, "placeholder", Placeholder);
            b.AddAttribute(6, "value", typed);
            b.AddAttribute(7, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            b.CloseElement();
            b.OpenElement(8, "datalist");
            b.AddAttribute(9, "id", listId);
            foreach (var item in DataSource ?? [])
            {
                var text = Sf.Text(Sf.Read(item, fields.Value));
                if (!Matches(text, typed)) continue;
                b.OpenElement(10, "option");
                b.AddAttribute(11, "value", text);
                b.AddAttribute(12, "label", string.IsNullOrEmpty(fields.GroupBy) ? null : Sf.Text(Sf.Read(item, fields.GroupBy)));
                b.CloseElement();
            }
            b.CloseElement();
        }

        private async Task OnInput(ChangeEventArgs e)
        {
            var text = e.Value as string ?? "";
            var value = text is TValue v ? v : default!;
            // The value goes out on every keystroke here, while Syncfusion's AutoComplete commits
            // its value on selecting an item or leaving the box.
            await ValueChanged.InvokeAsync(value);
            if (Events is not null)
                await Events.ValueChange.InvokeAsync(new ChangeEventArgs<TValue, TItem>
                {
                    Value = value,
                    ItemData = (DataSource ?? []).FirstOrDefault(item => Sf.Text(Sf.Read(item, fields.Value)) == text),
                });
        }
    }

    public class AutoCompleteFieldSettings : ComponentBase
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public string? Value { get; set; }
        [Parameter] public string? GroupBy { get; set; }

        protected override void OnParametersSet() => (Host as IFieldHost)?.SetFields(Value, null, GroupBy);
    }

    /// <summary>Hands its ValueChange handler to the surrounding SfAutoComplete; renders nothing.</summary>
    public class AutoCompleteEvents<TValue, TItem> : ComponentBase
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public EventCallback<ChangeEventArgs<TValue, TItem>> ValueChange { get; set; }

        protected override void OnParametersSet()
        {
            if (Host is SfAutoComplete<TValue, TItem> parent) parent.Events = this;
        }
    }

    /// <summary>A text input with the items as suggestions; any typed text is accepted on commit.</summary>
    public class SfComboBox<TValue, TItem> : ComponentBase
    {
        private readonly string listId = Sf.NextId("sf-list-");

        [Parameter] public IEnumerable<TItem>? DataSource { get; set; }
        /// <summary>
        /// AllowCustom is ignored in this stub: typed text is always passed on. Syncfusion's
        /// ComboBox with AllowCustom false keeps only values found in the list.
        /// </summary>
        [Parameter] public bool AllowCustom { get; set; } = true;
        [Parameter] public TValue Value { get; set; } = default!;
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "text");
            b.AddAttribute(2, "class", "sf-combobox");
            b.AddAttribute(3, "list", listId);
            b.AddAttribute(4, "value", Sf.Text(Value));
            b.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
                e => ValueChanged.InvokeAsync(e.Value is TValue v ? v : default!)));
            b.CloseElement();
            b.OpenElement(6, "datalist");
            b.AddAttribute(7, "id", listId);
            foreach (var item in DataSource ?? [])
            {
                b.OpenElement(8, "option");
                b.AddAttribute(9, "value", Sf.Text(item));
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
