// Stand-in for Syncfusion Blazor Grids, written from the app's calls: a native table with search, sorting and paging.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Grids
{
    public enum TextAlign { Left, Center }
    public enum ClipMode { Ellipsis, EllipsisWithTooltip }

    public class RecordClickEventArgs<TValue> { public TValue RowData { get; set; } = default!; }

    /// <summary>
    /// Reads DataSource anew on every render (pages mutate their lists in place). The search box
    /// matches the columns' Field values; a header click sorts by its Field.
    /// </summary>
    public class SfGrid<TValue> : ComponentBase, IGridHost
    {
        private readonly List<GridColumn> columns = [];
        private int pageSize = 12, page;
        private string search = "";
        private string? sortField;
        private bool descending;
        internal GridEvents<TValue>? Events;

        [Parameter] public IEnumerable<TValue>? DataSource { get; set; }
        [Parameter] public bool AllowPaging { get; set; }
        [Parameter] public bool AllowSorting { get; set; }
        /// <summary>
        /// AllowFiltering is accepted and ignored. Syncfusion shows a filter bar or menu per
        /// column, while here only the toolbar search box narrows the rows.
        /// </summary>
        [Parameter] public bool AllowFiltering { get; set; }
        [Parameter] public List<string>? ToolbarItems { get; set; }
        /// <summary>
        /// Height is applied as a max-height with scrolling, so a short table shrinks below it.
        /// Syncfusion gives the content area that height.
        /// </summary>
        [Parameter] public string? Height { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        void IGridHost.Register(GridColumn column)
        {
            if (!columns.Contains(column)) columns.Add(column);
            StateHasChanged();
        }

        void IGridHost.Unregister(GridColumn column)
        {
            columns.Remove(column);
            StateHasChanged();
        }

        void IGridHost.SetPageSize(int size)
        {
            if (pageSize == size) return;
            pageSize = size;
            StateHasChanged();
        }

        private void Sort(string field)
        {
            descending = sortField == field && !descending;
            sortField = field;
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            IEnumerable<TValue> rows = DataSource ?? [];
            var fields = columns.Where(c => !string.IsNullOrEmpty(c.Field)).Select(c => c.Field).ToList();
            if (search != "")
                rows = rows.Where(row => fields.Any(f => Sf.Text(Sf.Read(row, f)).Contains(search, StringComparison.CurrentCultureIgnoreCase)));
            if (sortField is not null)
                rows = descending ? rows.OrderByDescending(row => Sf.Read(row, sortField)) : rows.OrderBy(row => Sf.Read(row, sortField));
            var list = rows.ToList();
            var pages = AllowPaging ? Math.Max(1, (list.Count + pageSize - 1) / pageSize) : 1;
            page = Math.Clamp(page, 0, pages - 1);
            if (AllowPaging) list = list.Skip(page * pageSize).Take(pageSize).ToList();

            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "sf-grid");
            Sf.Cascade(b, 2, this, ChildContent);
            if (ToolbarItems?.Contains("Search", StringComparer.OrdinalIgnoreCase) == true)
            {
                b.OpenElement(3, "div");
                b.AddAttribute(4, "class", "sf-grid-toolbar");
                b.OpenElement(5, "input");
                b.AddAttribute(6, "type", "search");
                b.AddAttribute(7, "class", "sf-grid-search");
                b.AddAttribute(8, "placeholder", "Search");
                b.AddAttribute(9, "value", search);
                // Searching runs on every keystroke here and jumps back to the first page.
                // Syncfusion's toolbar search runs when Enter is pressed or the search icon is
                // clicked.
                b.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                {
                    search = e.Value as string ?? "";
                    page = 0;
                }));
                b.CloseElement();
                b.CloseElement();
            }
            b.OpenElement(11, "div");
            b.AddAttribute(12, "class", "sf-grid-content");
            b.AddAttribute(13, "style", Height is null ? null : $"max-height:{Sf.Px(Height)};overflow:auto");
            b.OpenElement(14, "table");
            b.AddAttribute(15, "class", "sf-grid-table");
            b.OpenElement(16, "thead");
            b.OpenElement(17, "tr");
            foreach (var column in columns)
            {
                var sortable = AllowSorting && !string.IsNullOrEmpty(column.Field);
                var sorted = sortable && column.Field == sortField;
                b.OpenElement(18, "th");
                b.AddAttribute(19, "class", Sf.Css(sortable ? "sf-grid-sortable" : null, sorted ? (descending ? "sf-grid-sorted-desc" : "sf-grid-sorted-asc") : null));
                b.AddAttribute(20, "style", Sf.Css(column.Width is null ? null : $"width:{Sf.Px(column.Width)};", $"text-align:{column.TextAlign.ToString().ToLowerInvariant()}"));
                b.AddAttribute(21, "aria-sort", sorted ? (descending ? "descending" : "ascending") : null);
                if (sortable) b.AddAttribute(22, "onclick", EventCallback.Factory.Create(this, () => Sort(column.Field!)));
                b.AddContent(23, column.HeaderText);
                if (sorted) b.AddContent(24, descending ? " ▼" : " ▲");
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(25, "tbody");
            foreach (var row in list)
            {
                b.OpenElement(26, "tr");
                b.AddAttribute(27, "class", "sf-grid-row");
                b.AddAttribute(28, "onclick", EventCallback.Factory.Create(this,
                    () => Events?.OnRecordClick.InvokeAsync(new RecordClickEventArgs<TValue> { RowData = row }) ?? Task.CompletedTask));
                foreach (var column in columns)
                {
                    var text = Sf.Text(string.IsNullOrEmpty(column.Field) ? null : Sf.Read(row, column.Field));
                    b.OpenElement(29, "td");
                    b.AddAttribute(30, "class", "sf-grid-clip");
                    b.AddAttribute(31, "title", column.ClipMode == ClipMode.EllipsisWithTooltip ? text : null);
                    b.AddAttribute(32, "style", $"text-align:{column.TextAlign.ToString().ToLowerInvariant()}");
                    if (column.Template is not null) b.AddContent(33, column.Template, row!);
                    else b.AddContent(34, text);
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            if (AllowPaging)
            {
                b.OpenElement(35, "div");
                b.AddAttribute(36, "class", "sf-grid-pager");
                b.OpenElement(37, "button");
                b.AddAttribute(38, "type", "button");
                b.AddAttribute(39, "aria-label", "Previous page");
                b.AddAttribute(40, "disabled", page == 0);
                b.AddAttribute(41, "onclick", EventCallback.Factory.Create(this, () => page--));
                b.AddContent(42, "‹");
                b.CloseElement();
                b.OpenElement(43, "span");
                b.AddContent(44, $"{page + 1} / {pages}");
                b.CloseElement();
                b.OpenElement(45, "button");
                b.AddAttribute(46, "type", "button");
                b.AddAttribute(47, "aria-label", "Next page");
                b.AddAttribute(48, "disabled", page >= pages - 1);
                b.AddAttribute(49, "onclick", EventCallback.Factory.Create(this, () => page++));
                b.AddContent(50, "›");
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class GridColumns : ContentOnly { }

    /// <summary>Registers with the grid; the grid renders header and cells from it.</summary>
    public class GridColumn : ComponentBase, IDisposable
    {
        private (string?, string?, string?, TextAlign, ClipMode)? shown;

        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public string? Field { get; set; }
        [Parameter] public string? HeaderText { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public TextAlign TextAlign { get; set; }
        [Parameter] public ClipMode ClipMode { get; set; } = ClipMode.Ellipsis;
        [Parameter] public RenderFragment<object>? Template { get; set; }

        protected override void OnParametersSet()
        {
            // Template is a new delegate on every page render, so only the plain values trigger a
            // grid refresh; the grid picks the latest Template up on its next render.
            var now = (Field, HeaderText, Width, TextAlign, ClipMode);
            if (shown == now) return;
            shown = now;
            (Host as IGridHost)?.Register(this);
        }

        public void Dispose() => (Host as IGridHost)?.Unregister(this);
    }

    public class GridPageSettings : ComponentBase
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public int PageSize { get; set; } = 12;

        protected override void OnParametersSet() => (Host as IGridHost)?.SetPageSize(PageSize);
    }

    /// <summary>Accepted; the stand-in's filtering is the toolbar search box.</summary>
    public class GridFilterSettings : ComponentBase
    {
        [Parameter] public FilterType Type { get; set; }
    }

    public class GridEvents<TValue> : ComponentBase
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public EventCallback<RecordClickEventArgs<TValue>> OnRecordClick { get; set; }

        protected override void OnParametersSet()
        {
            if (Host is SfGrid<TValue> grid) grid.Events = this;
        }
    }
}
