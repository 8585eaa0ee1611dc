// Stand-in for Syncfusion Blazor Navigations, written from the app's calls: a tab strip of native buttons.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Navigations
{
    public enum OverflowMode { Scrollable }

    /// <summary>
    /// The tab items register here for the header buttons; each item renders its own content while
    /// selected, so the content is rebuilt on every page render.
    /// </summary>
    public class SfTab : ComponentBase
    {
        internal readonly List<TabItem> Items = [];
        internal int Selected;

        [Parameter] public string? CssClass { get; set; }
        /// <summary>
        /// OverflowMode is accepted but never read, so the header row does not scroll; Syncfusion's
        /// Scrollable mode scrolls headers that overflow.
        /// </summary>
        [Parameter] public OverflowMode OverflowMode { get; set; }
        [Parameter] public int SelectedItem { get; set; }
        [Parameter] public EventCallback<int> SelectedItemChanged { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void OnParametersSet() => Selected = SelectedItem;

        internal void Refresh() => StateHasChanged();

        private async Task SelectAsync(int index)
        {
            Selected = index;
            await SelectedItemChanged.InvokeAsync(index);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", Sf.Css("sf-tab", CssClass));
            b.OpenElement(2, "div");
            b.AddAttribute(3, "class", "sf-tab-header");
            b.AddAttribute(4, "role", "tablist");
            for (var i = 0; i < Items.Count; i++)
            {
                var index = i;
                b.OpenElement(5, "button");
                b.AddAttribute(6, "type", "button");
                b.AddAttribute(7, "role", "tab");
                b.AddAttribute(8, "class", Sf.Css("sf-tab-item", index == Selected ? "sf-tab-active" : null));
                b.AddAttribute(9, "aria-selected", index == Selected ? "true" : "false");
                b.AddAttribute(10, "onclick", EventCallback.Factory.Create(this, () => SelectAsync(index)));
                b.AddContent(11, Items[index].HeaderText);
                b.CloseElement();
            }
            b.CloseElement();
            b.OpenElement(12, "div");
            b.AddAttribute(13, "class", "sf-tab-content");
            b.AddAttribute(14, "role", "tabpanel");
            Sf.Cascade(b, 15, this, ChildContent);
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class TabItems : ContentOnly { }

    public class TabItem : ComponentBase, IDisposable
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public RenderFragment? ContentTemplate { get; set; }

        internal SfTab? Tab => Host as SfTab;
        internal string? HeaderText;

        protected override void OnInitialized()
        {
            Tab?.Items.Add(this);
            Tab?.Refresh();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Sf.Cascade(b, 0, this, ChildContent);
            if (Tab is { } tab && tab.Items.IndexOf(this) == tab.Selected) b.AddContent(1, ContentTemplate);
        }

        public void Dispose()
        {
            Tab?.Items.Remove(this);
            Tab?.Refresh();
        }
    }

    public class TabHeader : ComponentBase
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public string? Text { get; set; }

        protected override void OnParametersSet()
        {
            if (Host is not TabItem item || item.HeaderText == Text) return;
            item.HeaderText = Text;
            item.Tab?.Refresh();
        }
    }
}
