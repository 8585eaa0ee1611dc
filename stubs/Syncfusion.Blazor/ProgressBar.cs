// Stand-in for Syncfusion Blazor ProgressBar, written from the app's calls: the value as a plain ring.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.ProgressBar
{
    /// <summary>
    /// Only Circular exists here, so an unset Type draws a ring; Syncfusion's ProgressType also has
    /// Linear, which is its default.
    /// </summary>
    public enum ProgressType { Circular }
    public enum CornerType { Round }

    /// <summary>A conic gradient masked to a ring of TrackThickness pixels; the app draws only the circular type.</summary>
    public class SfProgressBar : ComponentBase
    {
        [Parameter] public ProgressType Type { get; set; }
        [Parameter] public double Value { get; set; }
        [Parameter] public double Minimum { get; set; }
        [Parameter] public double Maximum { get; set; } = 100;
        [Parameter] public string? Height { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public double TrackThickness { get; set; } = 4;
        [Parameter] public double ProgressThickness { get; set; } = 4;
        /// <summary>
        /// CornerRadius and EnableProgressSegments are accepted but not drawn: the ring has square
        /// ends and no segments.
        /// </summary>
        [Parameter] public CornerType CornerRadius { get; set; }
        [Parameter] public string ProgressColor { get; set; } = "#0061A7";
        [Parameter] public string TrackColor { get; set; } = "#EAEFF0";
        [Parameter] public bool EnableProgressSegments { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var span = Maximum - Minimum;
            var percent = span <= 0 ? 0 : Math.Clamp((Value - Minimum) / span * 100, 0, 100);
            var pct = percent.ToString("0.##", CultureInfo.InvariantCulture) + "%";
            var size = Sf.Css(Width is null ? null : $"width:{Width};", Height is null ? null : $"height:{Height};");
            var ring = $"calc(100% - {Math.Max(TrackThickness, ProgressThickness).ToString(CultureInfo.InvariantCulture)}px)";
            b.OpenElement(0, "div");
            b.AddAttribute(1, "role", "progressbar");
            b.AddAttribute(2, "aria-valuemin", Sf.Invariant(Minimum));
            b.AddAttribute(3, "aria-valuemax", Sf.Invariant(Maximum));
            b.AddAttribute(4, "aria-valuenow", Sf.Invariant(Value));
            var mask = $"radial-gradient(farthest-side, transparent {ring}, #000 {ring})";
            b.AddAttribute(5, "class", "sf-progress sf-progress-circular");
            b.AddAttribute(6, "style", $"{size}border-radius:50%;background:conic-gradient({ProgressColor} {pct}, {TrackColor} 0);-webkit-mask:{mask};mask:{mask}");
            b.AddContent(11, ChildContent);
            b.CloseElement();
        }
    }

    /// <summary>Accepted; the stand-in draws without animation.</summary>
    public class ProgressBarAnimation : ComponentBase
    {
        [Parameter] public bool Enable { get; set; }
        [Parameter] public double Duration { get; set; }
    }
}
