// Stand-in for Syncfusion Blazor Charts, written from the app's calls: each series as a table of its points.
using System.Collections;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Charts
{
    public enum ValueType { Double, DateTime, Category }
    public enum IntervalType { Auto }
    public enum EdgeLabelPlacement { Shift }
    public enum LegendPosition { Left }
    public enum Alignment { Near }
    public enum ChartSeriesType { Column, Bar, StackingColumn }
    public enum LabelPosition { Outer }

    /// <summary>Renders its children in a cascade; the axes hand their label formats to it for the series tables.</summary>
    public class SfChart : ComponentBase
    {
        internal readonly List<ChartSeries> Series = [];
        internal string? XFormat, YFormat;

        /// <summary>
        /// Height and Theme are taken but not used. The chart is a div sized by its tables, where
        /// Syncfusion's chart draws at the given height in the given theme.
        /// </summary>
        [Parameter] public string? Height { get; set; }
        [Parameter] public Theme Theme { get; set; }
        [Parameter] public string? Background { get; set; }
        [Parameter] public string[]? Palettes { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Points.Chart(b, this, "sf-chart", Background, ChildContent);
    }

    public class SfAccumulationChart : ComponentBase
    {
        [Parameter] public string? Height { get; set; }
        [Parameter] public Theme Theme { get; set; }
        [Parameter] public string? Background { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => Points.Chart(b, this, "sf-chart sf-accumulation-chart", Background, ChildContent);
    }

    /// <summary>One table per series: X (or Name) and Y (or Value) read through XName/YName, with a bar scaled to the largest Y.</summary>
    public class ChartSeries : ComponentBase, IDisposable
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public IEnumerable? DataSource { get; set; }
        [Parameter] public string? XName { get; set; }
        [Parameter] public string? YName { get; set; }
        [Parameter] public string? Name { get; set; }
        /// <summary>
        /// Type and ColumnWidth change nothing here. Every series, stacked or not, gives the same
        /// table of bars, where Syncfusion draws columns, bars or stacks of the given width.
        /// </summary>
        [Parameter] public ChartSeriesType Type { get; set; }
        [Parameter] public string? Fill { get; set; }
        [Parameter] public double ColumnWidth { get; set; } = 0.7;
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void OnInitialized() => (Host as SfChart)?.Series.Add(this);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var chart = Host as SfChart;
            var palette = chart?.Palettes is { Length: > 0 } p ? p[Math.Max(0, chart.Series.IndexOf(this)) % p.Length] : null;
            Points.Table(b, Name, DataSource, XName, YName, chart?.XFormat, chart?.YFormat, _ => Fill ?? palette);
            b.AddContent(20, ChildContent);
        }

        public void Dispose() => (Host as SfChart)?.Series.Remove(this);
    }

    public class AccumulationChartSeries : ComponentBase
    {
        [Parameter] public IEnumerable? DataSource { get; set; }
        [Parameter] public string? XName { get; set; }
        [Parameter] public string? YName { get; set; }
        /// <summary>
        /// InnerRadius is ignored. The points come out as a table, not as a pie or doughnut.
        /// </summary>
        [Parameter] public string? InnerRadius { get; set; }
        [Parameter] public string[]? Palettes { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Points.Table(b, null, DataSource, XName, YName, null, null,
                i => Palettes is { Length: > 0 } p ? p[i % p.Length] : null);
            b.AddContent(20, ChildContent);
        }
    }

    public class ChartPrimaryXAxis : ContentOnly
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        /// <summary>
        /// Only LabelFormat reaches the chart. ValueType, IntervalType, EdgeLabelPlacement and
        /// IsInversed are ignored, so points keep their data order instead of being reversed as on
        /// an inversed Syncfusion axis.
        /// </summary>
        [Parameter] public ValueType ValueType { get; set; }
        [Parameter] public string? LabelFormat { get; set; }
        [Parameter] public IntervalType IntervalType { get; set; }
        [Parameter] public EdgeLabelPlacement EdgeLabelPlacement { get; set; }
        [Parameter] public bool IsInversed { get; set; }
        protected override void OnParametersSet()
        {
            if (Host is SfChart chart) chart.XFormat = LabelFormat;
        }
    }

    public class ChartPrimaryYAxis : ContentOnly
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        /// <summary>
        /// Minimum and Interval are ignored. Bar widths always run from zero to the largest
        /// absolute Y, not over an axis range as in Syncfusion's chart.
        /// </summary>
        [Parameter] public object? Minimum { get; set; }
        [Parameter] public double Interval { get; set; }
        [Parameter] public string? LabelFormat { get; set; }
        protected override void OnParametersSet()
        {
            if (Host is SfChart chart) chart.YFormat = LabelFormat;
        }
    }

    public class ChartArea : ContentOnly { }

    public class ChartSeriesCollection : ContentOnly { }

    public class AccumulationChartSeriesCollection : ContentOnly { }

    public class ChartMarker : ContentOnly { }

    // Styling settings of the drawn chart: accepted, nothing to draw in a table.
    public class ChartAreaBorder : ComponentBase { [Parameter] public double Width { get; set; } }
    public class ChartAxisMajorGridLines : ComponentBase { [Parameter] public double Width { get; set; } [Parameter] public string? Color { get; set; } }
    public class ChartAxisMajorTickLines : ComponentBase { [Parameter] public double Width { get; set; } }
    public class ChartAxisLineStyle : ComponentBase { [Parameter] public double Width { get; set; } }
    public class ChartSeriesBorder : ComponentBase { [Parameter] public double Width { get; set; } [Parameter] public string? Color { get; set; } }
    public class AccumulationChartSeriesBorder : ComponentBase { [Parameter] public double Width { get; set; } [Parameter] public string? Color { get; set; } }

    public class ChartCornerRadius : ComponentBase
    {
        [Parameter] public double TopLeft { get; set; }
        [Parameter] public double TopRight { get; set; }
        [Parameter] public double BottomRight { get; set; }
    }

    public class ChartDataLabel : ComponentBase
    {
        [Parameter] public bool Visible { get; set; }
        [Parameter] public LabelPosition Position { get; set; }
    }

    /// <summary>
    /// Tooltip and legend settings have no effect here. The table shows every value, and a series
    /// caption shows only when the series has a Name.
    /// </summary>
    public class ChartTooltipSettings : ComponentBase
    {
        [Parameter] public bool Enable { get; set; }
        [Parameter] public bool Shared { get; set; }
        [Parameter] public string? Header { get; set; }
        [Parameter] public string? Format { get; set; }
    }

    public class ChartLegendSettings : ComponentBase
    {
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public LegendPosition Position { get; set; }
        [Parameter] public Alignment Alignment { get; set; }
    }

    public class AccumulationChartTooltipSettings : ComponentBase
    {
        [Parameter] public bool Enable { get; set; }
        [Parameter] public string? Format { get; set; }
    }

    public class AccumulationChartLegendSettings : ComponentBase
    {
        [Parameter] public bool Visible { get; set; } = true;
    }

    internal static class Points
    {
        public static void Chart(RenderTreeBuilder b, object chart, string css, string? background, RenderFragment? content)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", css);
            b.AddAttribute(2, "style", background is null ? null : $"background:{background}");
            Sf.Cascade(b, 3, chart, content);
            b.CloseElement();
        }

        public static void Table(RenderTreeBuilder b, string? caption, IEnumerable? data, string? xName, string? yName,
            string? xFormat, string? yFormat, Func<int, string?> color)
        {
            var points = (data ?? Array.Empty<object>()).Cast<object?>()
                .Select(item => (X: Sf.Read(item, xName), Y: Sf.Read(item, yName))).ToList();
            double Number(object? y) => double.TryParse(Sf.Invariant(y), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
            var max = points.Count == 0 ? 0 : points.Max(p => Math.Abs(Number(p.Y)));
            b.OpenElement(0, "table");
            b.AddAttribute(1, "class", "sf-chart-series");
            if (caption is not null)
            {
                b.OpenElement(2, "caption");
                b.AddContent(3, caption);
                b.CloseElement();
            }
            b.OpenElement(4, "tbody");
            for (var i = 0; i < points.Count; i++)
            {
                var width = max == 0 ? 0 : Math.Abs(Number(points[i].Y)) / max * 100;
                b.OpenElement(5, "tr");
                b.OpenElement(6, "th");
                b.AddAttribute(7, "scope", "row");
                b.AddContent(8, Sf.Text(points[i].X, xFormat));
                b.CloseElement();
                b.OpenElement(9, "td");
                b.AddContent(10, Sf.Text(points[i].Y, yFormat));
                b.CloseElement();
                b.OpenElement(11, "td");
                b.AddAttribute(12, "class", "sf-chart-bar");
                b.OpenElement(13, "span");
                b.AddAttribute(14, "style", $"display:inline-block;width:{width.ToString("0.#", CultureInfo.InvariantCulture)}%;background:{color(i) ?? "currentColor"}");
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
        }
    }
}
