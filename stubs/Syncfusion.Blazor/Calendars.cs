// Stand-in for Syncfusion Blazor Calendars, written from the app's calls: a native date or month input.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.Calendars
{
    public enum CalendarView { Month, Year }

    /// <summary>
    /// Start and Depth both at Year make it a month picker (input type="month"), which stores the
    /// first of the month. Clearing gives null for DateOnly? and is ignored for DateOnly.
    /// </summary>
    public class SfDatePicker<TValue> : ComponentBase
    {
        [Parameter] public TValue Value { get; set; } = default!;
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>>? ValueExpression { get; set; }
        /// <summary>
        /// Format, ShowClearButton and FloatLabelType are not used. The browser's own date input
        /// decides the display and the clearing, while Syncfusion's picker formats its text by
        /// Format and draws its own clear button and floating label.
        /// </summary>
        [Parameter] public string? Format { get; set; }
        [Parameter] public string? Placeholder { get; set; }
        [Parameter] public bool ShowClearButton { get; set; }
        [Parameter] public FloatLabelType FloatLabelType { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public CalendarView Start { get; set; }
        [Parameter] public CalendarView Depth { get; set; }

        private bool MonthOnly => Start == CalendarView.Year && Depth == CalendarView.Year;
        private string Pattern => MonthOnly ? "yyyy-MM" : "yyyy-MM-dd";

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", MonthOnly ? "month" : "date");
            b.AddAttribute(2, "class", "sf-datepicker");
            b.AddAttribute(3, "placeholder", Placeholder);
            b.AddAttribute(4, "disabled", !Enabled);
            b.AddAttribute(5, "value", Value switch
            {
                DateOnly date => date.ToString(Pattern, CultureInfo.InvariantCulture),
                DateTime time => time.ToString(Pattern, CultureInfo.InvariantCulture),
                _ => "",
            });
            b.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            b.CloseElement();
        }

        private Task OnChange(ChangeEventArgs e)
        {
            if (!DateOnly.TryParseExact(e.Value as string, Pattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return default(TValue) is null ? ValueChanged.InvokeAsync(default!) : Task.CompletedTask;
            var type = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
            return ValueChanged.InvokeAsync((TValue)(type == typeof(DateTime) ? date.ToDateTime(TimeOnly.MinValue) : (object)date));
        }
    }
}
