/*
 * Renders the admin dashboard for a selectable period of 7, 30, 90 or 365 days: period buttons in
 * the page header, eight stat cards, nine chart and list cards, and a closing line with the
 * generation time. The render tree is built by hand. BuildRenderTree wraps RenderContent in a
 * FeatureGate, and RenderContent calls one helper per card in a fixed order. LoadAsync is the only
 * method that assigns data and the Daily, Forecast, Completeness and Weekdays lists that the
 * charts bind to. It runs once on initialization with 30 days and again on each period button
 * click, and it drops any answer for a period that is no longer selected. Until the first answer
 * arrives, only the header and a loading placeholder are rendered.
 */
using Fenneria.Domain;
using Fenneria.Shared.Components;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
using Syncfusion.Blazor.Charts;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;

namespace Fenneria.Shared.Pages.Admin;

/// <summary>
/// Admin-only page. The real content is also wrapped in a FeatureGate for
/// AppFeature.Admin, so the role alone does not decide what is shown.
/// </summary>
[Authorize(Roles = "Admin")]
[Route("/admin")]
public class Dashboard : ComponentBase
{
    /// <summary>
    /// Used only in the catch block of LoadAsync, to show a failed load.
    /// </summary>
    [Inject]
    private ToastService Toasts { get; set; } = default!;

    /// <summary>
    /// Source of every figure on the page. LoadAsync calls GetDashboardAsync with the selected day
    /// count and keeps the returned snapshot in data.
    /// </summary>
    [Inject]
    private Domain.Api.IAdminClient Admin { get; set; } = default!;

    /// <summary>
    /// Localizer for every visible text. An indexer with arguments, such as L["Common_Days", 7],
    /// fills the resource string's placeholders, and .Value yields the formatted string passed to
    /// components.
    /// </summary>
    [Inject]
    private IStringLocalizer<AppStrings> L { get; set; } = default!;

    /// <summary>
    /// Rebuilt on every read, so the labels follow the current culture at render time. The 365-day
    /// entry is labelled with a month count (12) instead of a day count. Each Days value is both
    /// the argument LoadAsync receives on click and the value compared with days to mark the active
    /// button.
    /// </summary>
    private Period[] Periods => [
        new(7, L["Common_Days", 7]),
        new(30, L["Common_Days", 30]),
        new(90, L["Common_Days", 90]),
        new(365, L["Dashboard_PeriodMonths", 12]),
    ];
    /// <summary>
    /// Null until the first successful load, and RenderContent shows only the loading placeholder
    /// while it is null. LoadAsync replaces it with a new snapshot but does not clear it before a
    /// request, so older figures stay on screen while another period loads.
    /// </summary>
    private Domain.Api.AdminDashboard? data;
    /// <summary>
    /// Chart-ready rows built from the snapshot's ActivityByDay in LoadAsync. The activity chart
    /// binds to this field rather than to data.
    /// </summary>
    private List<DayPoint> Daily = [];
    /// <summary>
    /// Bound directly as the availability chart's DataSource. It is reassigned from each accepted
    /// snapshot.
    /// </summary>
    private List<Domain.Api.NamedValue> Forecast = [];
    /// <summary>
    /// Bound as the profile quality chart's DataSource, assigned from the snapshot's
    /// CompletenessDistribution.
    /// </summary>
    private List<Domain.Api.NamedValue> Completeness = [];
    /// <summary>
    /// Bound as the weekday chart's DataSource, assigned from the snapshot's ActivityByWeekday.
    /// </summary>
    private List<Domain.Api.NamedValue> Weekdays = [];
    /// <summary>
    /// The selected period in days. It starts at 30 to match the first load in OnInitializedAsync.
    /// LoadAsync sets it before the request, so it drives the active button at once and also serves
    /// as the marker for discarding answers to an older request.
    /// </summary>
    private int days = 30;

    /// <summary>
    /// Five colours shared by the activity chart, both doughnut series and their ChartLegendList
    /// components, so each legend list gets the same colour set as its chart.
    /// </summary>
    public static readonly string[] Palette = ["#1D9274", "#0061A7", "#BE5900", "#9A6FC0", "#A08A1E"];

    /// <summary>
    /// One period button: Days goes to LoadAsync, Text is the localized label.
    /// </summary>
    private sealed record Period(int Days, string Text);

    /// <summary>
    /// Row type for the stacked activity chart. The chart finds values through the strings given as
    /// XName and YName ("Date", "Logins", "Updates", "Exports", "Notifications"), so renaming a
    /// property here without changing those strings leaves a series without values, and the
    /// compiler gives no error.
    /// </summary>
    private sealed class DayPoint
    {
        /// <summary>
        /// A DateTime, because the activity chart's x axis uses the DateTime value type, and
        /// LoadAsync converts each day to midnight of that date.
        /// </summary>
        public DateTime Date { get; init; }
        public int Logins { get; init; }
        public int Updates { get; init; }
        public int Exports { get; init; }
        public int Notifications { get; init; }
    }

    /// <summary>
    /// Matched by the cascading value name "DarkMode". A change re-renders the page, which switches
    /// every chart's Theme and the GridLine and SeriesBorder colours.
    /// </summary>
    [CascadingParameter(Name = "DarkMode")]
    private bool Dark { get; set; }

    /// <summary>
    /// Empty while no snapshot exists; otherwise the localized text filled with the long and short
    /// export counts, shown in the activity card's header.
    /// </summary>
    private string ExportSplit => data == null ? ""
        : L["Dashboard_ExportSplit", data.ExportsLong, data.ExportsShort].Value;

    /// <summary>
    /// Colour of the y-axis grid lines in the cartesian charts, chosen by Dark.
    /// </summary>
    private string GridLine => Dark ? "#22303A" : "#EAEFF0";
    /// <summary>
    /// Border colour of each stacked column segment and each doughnut slice, chosen by Dark like
    /// GridLine.
    /// </summary>
    private string SeriesBorder => Dark ? "#111C26" : "#FCFEFD";

    /// <summary>
    /// Plain concatenation, not C# interpolation, so "${point.x}" and "${point.y}" reach the chart
    /// unchanged as tooltip placeholders that the chart fills per point. For a unit text "Profile"
    /// the format becomes "${point.x}: &lt;b&gt;${point.y}&lt;/b&gt; Profile".
    /// </summary>
    private static string Tip(string unit) => "${point.x}: <b>${point.y}</b> " + unit;
    /// <summary>
    /// Derives a day-and-month label format from the culture's short date pattern by removing every
    /// "y" and the separators left at the ends. "M/d/yyyy" becomes "M/d/" and then "M/d".
    /// "yyyy-MM-dd" becomes "-MM-dd" and then "MM-dd". "yyyy.MM.dd" becomes ".MM.dd", which only
    /// the final TrimStart turns into "MM.dd". A trailing dot survives, so "dd.MM.yyyy" yields
    /// "dd.MM.".
    /// </summary>
    private static string DayMonthFormat
        => System.Globalization.CultureInfo.CurrentCulture
            .DateTimeFormat.ShortDatePattern
            .Replace("y", "")
            .Trim(' ', '/', '-', ',')
            .TrimStart('.');

    /// <summary>
    /// Sequence numbers in this and the following render methods are literal constants that
    /// increase in source order across all methods. Blazor's diff matches frames by these numbers,
    /// so they must stay fixed per code position and must never be computed. New frames need
    /// numbers that keep the ascending order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // The page title becomes the localized page name followed by a fixed suffix.
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, L["Dashboard_PageTitle"].Value);
            title.AddMarkupContent(3, " – fenneria");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\n\n");
        // The gate receives the Admin feature, and everything the page shows beyond its title goes
        // into the gate's child content.
        builder.OpenComponent<FeatureGate>(5);
        builder.AddComponentParameter(6, "Feature", AppFeature.Admin);
        // The method group is cast to a RenderFragment, so RenderContent only runs when
        // FeatureGate invokes its child content. The loading placeholder, the period buttons and
        // every card all sit behind the gate.
        builder.AddAttribute(7, "ChildContent", (RenderFragment)RenderContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence numbers 8 to 95 and 614 to 617 itself. The card helpers use the ranges in
    /// between, and the markup separators placed between the helper calls (208, 247, 328 and so on)
    /// carry on from where the previous helper stopped.
    /// </summary>
    private void RenderContent(RenderTreeBuilder content)
    {
        content.OpenComponent<PageHeader>(8);
        content.AddComponentParameter(9, "Eyebrow", L["Nav_Admin"].Value);
        content.AddComponentParameter(10, "Title", L["Nav_Dashboard"].Value);
        content.AddComponentParameter(11, "Lead", L["Dashboard_Lead"].Value);
        // The Actions fragment holds the period buttons. It is rendered before the null check on
        // data, so the period can be changed even while the first load is still running.
        content.AddAttribute(12, "Actions", (RenderFragment)(actions =>
        {
            actions.OpenElement(13, "div");
            actions.AddAttribute(14, "class", "segmented");
            actions.AddAttribute(15, "role", "group");
            actions.AddAttribute(16, "aria-label", L["Dashboard_Period"].Value);
            // The loop reuses sequence numbers 17 to 21 on every pass, which is how repeated
            // frames are expected to be numbered. Blazor tells the buttons apart by their position
            // in the loop.
            foreach (var option in Periods)
            {
                actions.OpenElement(17, "button");
                actions.AddAttribute(18, "type", "button");
                // Exactly one button gets "active" when days matches one of the four periods. The
                // other buttons get an empty class value.
                actions.AddAttribute(19, "class", days == option.Days ? "active" : "");
                // Each pass of a C# foreach has its own option variable, so each lambda passes its
                // own button's Days. With this as receiver, ComponentBase re-renders right after
                // the handler starts and again when the returned task completes. The active button
                // therefore moves at once, while the old figures stay until the new snapshot is
                // in.
                actions.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LoadAsync(option.Days)));
                actions.AddContent(21, option.Text);
                actions.CloseElement();
            }
            actions.CloseElement();
        }));
        content.CloseComponent();

        // True only before the first successful load. A failed first load leaves it true, so the
        // placeholder stays until another period button succeeds.
        if (data == null)
        {
            content.OpenComponent<PageLoading>(22);
            content.AddComponentParameter(23, "Text", L["Dashboard_Loading"].Value);
            content.CloseComponent();
            return;
        }

        // The card helpers receive this local as a parameter, so the chart fragments they create
        // capture this render's snapshot. Only the Daily, Forecast, Completeness and Weekdays
        // fields are read when those fragments run.
        var dashboard = data;

        content.OpenElement(24, "div");
        content.AddAttribute(25, "class", "content");

        content.OpenElement(26, "div");
        content.AddAttribute(27, "class", "kpi-grid card-overlap");
        // The first row of four stat cards. Each passes the current count and the count from the
        // previous period as Current and Previous.
        content.OpenComponent<StatCard>(28);
        content.AddComponentParameter(29, "Label", L["Dashboard_ActiveUsers"].Value);
        content.AddComponentParameter(30, "IconName", "users");
        // N formats the count with the current culture's group separator and no decimals.
        content.AddComponentParameter(31, "Value", N(dashboard.ActiveUsers));
        // The unit text puts the active users in relation to the total user count.
        content.AddComponentParameter(32, "Unit", L["Dashboard_OfTotal", dashboard.TotalUsers].Value);
        // The count is cast so the boxed value is a double?, which is the type that Current and
        // Previous are set with.
        content.AddComponentParameter(33, "Current", (double?)dashboard.ActiveUsers);
        content.AddComponentParameter(34, "Previous", (double?)dashboard.ActiveUsersPrevious);
        content.CloseComponent();
        content.AddMarkupContent(35, "\n");
        content.OpenComponent<StatCard>(36);
        content.AddComponentParameter(37, "Label", L["Dashboard_Exports"].Value);
        content.AddComponentParameter(38, "IconName", "download");
        content.AddComponentParameter(39, "Value", N(dashboard.Exports));
        content.AddComponentParameter(40, "Current", (double?)dashboard.Exports);
        content.AddComponentParameter(41, "Previous", (double?)dashboard.ExportsPrevious);
        // Variant only picks a card style. Cards without it use the StatCard default.
        content.AddComponentParameter(42, "Variant", "navy");
        content.CloseComponent();
        content.AddMarkupContent(43, "\n");
        content.OpenComponent<StatCard>(44);
        content.AddComponentParameter(45, "Label", L["Dashboard_AgenciesNotified"].Value);
        content.AddComponentParameter(46, "IconName", "send");
        content.AddComponentParameter(47, "Value", N(dashboard.NotificationsSent));
        content.AddComponentParameter(48, "Current", (double?)dashboard.NotificationsSent);
        content.AddComponentParameter(49, "Previous", (double?)dashboard.NotificationsPrevious);
        content.AddComponentParameter(50, "Variant", "orange");
        content.CloseComponent();
        content.AddMarkupContent(51, "\n");
        content.OpenComponent<StatCard>(52);
        content.AddComponentParameter(53, "Label", L["Dashboard_Logins"].Value);
        content.AddComponentParameter(54, "IconName", "user");
        content.AddComponentParameter(55, "Value", N(dashboard.Logins));
        content.AddComponentParameter(56, "Current", (double?)dashboard.Logins);
        content.AddComponentParameter(57, "Previous", (double?)dashboard.LoginsPrevious);
        content.AddComponentParameter(58, "Variant", "muted-top");
        content.CloseComponent();
        content.CloseElement();
        content.AddMarkupContent(59, "\n");

        // The second row. Completeness and pending proposals show hints instead of a comparison
        // with the previous period.
        content.OpenElement(60, "div");
        content.AddAttribute(61, "class", "kpi-grid mt-16");
        content.OpenComponent<StatCard>(62);
        content.AddComponentParameter(63, "Label", L["Dashboard_NewUsers"].Value);
        content.AddComponentParameter(64, "IconName", "plus");
        content.AddComponentParameter(65, "Value", N(dashboard.NewUsers));
        content.AddComponentParameter(66, "Current", (double?)dashboard.NewUsers);
        content.AddComponentParameter(67, "Previous", (double?)dashboard.NewUsersPrevious);
        content.CloseComponent();
        content.AddMarkupContent(68, "\n");
        content.OpenComponent<StatCard>(69);
        content.AddComponentParameter(70, "Label", L["Dashboard_ProfileUpdates"].Value);
        content.AddComponentParameter(71, "IconName", "edit");
        content.AddComponentParameter(72, "Value", N(dashboard.ProfileUpdates));
        content.AddComponentParameter(73, "Current", (double?)dashboard.ProfileUpdates);
        content.AddComponentParameter(74, "Previous", (double?)dashboard.ProfileUpdatesPrevious);
        content.AddComponentParameter(75, "Variant", "navy");
        content.CloseComponent();
        content.AddMarkupContent(76, "\n");
        content.OpenComponent<StatCard>(77);
        content.AddComponentParameter(78, "Label", L["Dashboard_AverageCompleteness"].Value);
        content.AddComponentParameter(79, "IconName", "check");
        // Formatted with "N0", so no decimals are shown and the percent sign is added separately
        // through Unit.
        content.AddComponentParameter(80, "Value", dashboard.AverageCompleteness.ToString("N0", System.Globalization.CultureInfo.CurrentCulture));
        content.AddComponentParameter(81, "Unit", "%");
        // The hint is filled with two arguments, first the project count and then the broker
        // count, in that order.
        content.AddComponentParameter(82, "Hint", L["Dashboard_ProjectsAndAgencies", dashboard.TotalProjects, dashboard.TotalBrokers].Value);
        content.CloseComponent();
        content.AddMarkupContent(83, "\n");
        // The whole pending-proposals card is a link. The relative href resolves against the
        // document's base address, and the inline style removes the link's underline and bold text
        // from the card's content.
        content.OpenElement(84, "a");
        content.AddAttribute(85, "href", "admin/skills");
        content.AddAttribute(86, "style", "text-decoration:none;font-weight:400");
        content.OpenComponent<StatCard>(87);
        content.AddComponentParameter(88, "Label", L["Dashboard_PendingProposals"].Value);
        content.AddComponentParameter(89, "IconName", "layers");
        content.AddComponentParameter(90, "Value", N(dashboard.PendingSkills));
        content.AddComponentParameter(91, "Hint", L["Dashboard_CatalogSkills", dashboard.CatalogSkills].Value);
        // Highlights the card only when at least one proposal is pending, for example 3 gives
        // "orange" and 0 gives "muted-top".
        content.AddComponentParameter(92, "Variant", dashboard.PendingSkills > 0 ? "orange" : "muted-top");
        content.CloseComponent();
        content.CloseElement();
        content.CloseElement();
        content.AddMarkupContent(93, "\n\n");

        // A twelve-column grid whose card spans add up to 12 per row: 8+4 (activity, platform),
        // 6+6 (availability, top skills), 4+4+4 (quality, weekdays, skill areas) and 6+6 (top
        // users, recent). Reordering the calls or changing a span changes how the rows fill.
        content.OpenElement(94, "div");
        content.AddAttribute(95, "class", "grid grid-12 mt-24");
        // Takes no snapshot parameter, because it reads Daily and ExportSplit, which are both
        // derived from data.
        RenderActivityCard(content);
        content.AddMarkupContent(208, "\n\n");
        RenderPlatformCard(content, dashboard);
        content.AddMarkupContent(247, "\n\n");
        RenderAvailabilityCard(content, dashboard);
        content.AddMarkupContent(328, "\n\n");
        RenderTopSkillsCard(content, dashboard);
        content.AddMarkupContent(387, "\n\n");
        RenderQualityCard(content);
        content.AddMarkupContent(446, "\n\n");
        RenderWeekdayCard(content);
        content.AddMarkupContent(501, "\n\n");
        RenderSkillAreasCard(content, dashboard);
        content.AddMarkupContent(540, "\n\n");
        RenderTopUsersCard(content, dashboard);
        content.AddMarkupContent(572, "\n\n");
        RenderRecentCard(content, dashboard);
        content.CloseElement();
        content.AddMarkupContent(614, "\n");

        content.OpenElement(615, "p");
        content.AddAttribute(616, "class", "small muted mt-16");
        // Uses the day count stored in the snapshot, not the days field, so the text names the
        // period the shown figures were computed for.
        content.AddContent(617, L["Dashboard_GeneratedAt", UiFormat.LocalDateTime(dashboard.GeneratedAt), dashboard.Days].Value);
        content.CloseElement();
        content.CloseElement();
    }

    /// <summary>
    /// Activity card, sequence numbers 96 to 207: a header with the export split and a stacked
    /// column chart of four daily series from Daily.
    /// </summary>
    private void RenderActivityCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(96, "section");
        builder.AddAttribute(97, "class", "card chart-card span-8");
        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "card-header");
        builder.OpenElement(100, "h2");
        builder.AddContent(101, L["Dashboard_ActivityOverTime"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(102, "\n");
        builder.OpenElement(103, "span");
        builder.AddAttribute(104, "class", "muted small");
        builder.AddContent(105, ExportSplit);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(106, "\n");
        // A cartesian chart 320px high with a transparent background, so the card's own background
        // shows through in both themes.
        builder.OpenComponent<SfChart>(107);
        builder.AddComponentParameter(108, "Height", "320px");
        builder.AddComponentParameter(109, "Theme", Dark ? Syncfusion.Blazor.Theme.Fluent2Dark : Syncfusion.Blazor.Theme.Fluent2);
        builder.AddComponentParameter(110, "Background", "transparent");
        // The palette colours the four series in declaration order.
        builder.AddComponentParameter(111, "Palettes", Palette);
        builder.AddAttribute(112, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<ChartArea>(113);
            chart.AddAttribute(114, "ChildContent", (RenderFragment)(area =>
            {
                area.OpenComponent<ChartAreaBorder>(115);
                // A zero width hides the border around the plot area. The other cartesian charts
                // do the same.
                area.AddComponentParameter(116, "Width", 0d);
                area.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(117, "\n");
            chart.OpenComponent<ChartPrimaryXAxis>(118);
            // A DateTime axis needs DateTime x values, which is why LoadAsync converts each day
            // into a DayPoint with a DateTime.
            chart.AddComponentParameter(119, "ValueType", Syncfusion.Blazor.Charts.ValueType.DateTime);
            // The labels show day and month only. The chart picks the label interval itself
            // through IntervalType.Auto.
            chart.AddComponentParameter(120, "LabelFormat", DayMonthFormat);
            chart.AddComponentParameter(121, "IntervalType", IntervalType.Auto);
            // Shift moves the first and last labels inward so they are not cut off at the chart
            // edges.
            chart.AddComponentParameter(122, "EdgeLabelPlacement", EdgeLabelPlacement.Shift);
            chart.AddAttribute(123, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisMajorGridLines>(124);
                axis.AddComponentParameter(125, "Width", 0d);
                axis.CloseComponent();
                axis.AddMarkupContent(126, "\n");
                axis.OpenComponent<ChartAxisMajorTickLines>(127);
                axis.AddComponentParameter(128, "Width", 0d);
                axis.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(129, "\n");
            chart.OpenComponent<ChartPrimaryYAxis>(130);
            // Starts the count axis at zero, so column heights stay proportional to the values.
            chart.AddComponentParameter(131, "Minimum", 0);
            // "n0" prints axis labels without decimals.
            chart.AddComponentParameter(132, "LabelFormat", "n0");
            chart.AddAttribute(133, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisLineStyle>(134);
                axis.AddComponentParameter(135, "Width", 0d);
                axis.CloseComponent();
                axis.AddMarkupContent(136, "\n");
                axis.OpenComponent<ChartAxisMajorTickLines>(137);
                axis.AddComponentParameter(138, "Width", 0d);
                axis.CloseComponent();
                axis.AddMarkupContent(139, "\n");
                axis.OpenComponent<ChartAxisMajorGridLines>(140);
                // Only horizontal grid lines are drawn on this chart, in the theme-dependent
                // GridLine colour. The x-axis grid lines above have zero width.
                axis.AddComponentParameter(141, "Color", GridLine);
                axis.AddComponentParameter(142, "Width", 1d);
                axis.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(143, "\n");
            chart.OpenComponent<ChartTooltipSettings>(144);
            chart.AddComponentParameter(145, "Enable", true);
            // A shared tooltip lists all four series for the hovered date in one box, with the
            // date as header and one line per series.
            chart.AddComponentParameter(146, "Shared", true);
            chart.AddComponentParameter(147, "Header", "${point.x}");
            chart.AddComponentParameter(148, "Format", "${series.name}: <b>${point.y}</b>");
            chart.CloseComponent();
            chart.AddMarkupContent(149, "\n");
            chart.OpenComponent<ChartLegendSettings>(150);
            chart.AddComponentParameter(151, "Visible", true);
            // The legend sits to the left of the plot, aligned at its start.
            chart.AddComponentParameter(152, "Position", LegendPosition.Left);
            chart.AddComponentParameter(153, "Alignment", Alignment.Near);
            chart.CloseComponent();
            chart.AddMarkupContent(154, "\n");
            // Stacking series are piled in declaration order, so logins form the bottom of each
            // column and notifications the top.
            chart.OpenComponent<ChartSeriesCollection>(155);
            chart.AddAttribute(156, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<ChartSeries>(157);
                // XName and YName name DayPoint properties as strings, so they must match those
                // property names exactly.
                series.AddComponentParameter(158, "DataSource", Daily);
                series.AddComponentParameter(159, "XName", "Date");
                series.AddComponentParameter(160, "YName", "Logins");
                series.AddComponentParameter(161, "Name", L["Dashboard_Logins"].Value);
                series.AddComponentParameter(162, "Type", ChartSeriesType.StackingColumn);
                // A ColumnWidth of 0.7 leaves a gap between neighbouring days. All four series use
                // the same value, so the stacked segments line up.
                series.AddComponentParameter(163, "ColumnWidth", 0.7);
                series.AddAttribute(164, "ChildContent", (RenderFragment)(style =>
                {
                    style.OpenComponent<ChartSeriesBorder>(165);
                    style.AddComponentParameter(166, "Width", 1d);
                    // A thin border in the SeriesBorder colour separates adjacent stacked
                    // segments.
                    style.AddComponentParameter(167, "Color", SeriesBorder);
                    style.CloseComponent();
                }));
                series.CloseComponent();
                series.AddMarkupContent(168, "\n");
                series.OpenComponent<ChartSeries>(169);
                series.AddComponentParameter(170, "DataSource", Daily);
                series.AddComponentParameter(171, "XName", "Date");
                series.AddComponentParameter(172, "YName", "Updates");
                series.AddComponentParameter(173, "Name", L["Dashboard_SeriesUpdates"].Value);
                series.AddComponentParameter(174, "Type", ChartSeriesType.StackingColumn);
                series.AddComponentParameter(175, "ColumnWidth", 0.7);
                series.AddAttribute(176, "ChildContent", (RenderFragment)(style =>
                {
                    style.OpenComponent<ChartSeriesBorder>(177);
                    style.AddComponentParameter(178, "Width", 1d);
                    style.AddComponentParameter(179, "Color", SeriesBorder);
                    style.CloseComponent();
                }));
                series.CloseComponent();
                series.AddMarkupContent(180, "\n");
                series.OpenComponent<ChartSeries>(181);
                series.AddComponentParameter(182, "DataSource", Daily);
                series.AddComponentParameter(183, "XName", "Date");
                series.AddComponentParameter(184, "YName", "Exports");
                series.AddComponentParameter(185, "Name", L["Dashboard_SeriesExports"].Value);
                series.AddComponentParameter(186, "Type", ChartSeriesType.StackingColumn);
                series.AddComponentParameter(187, "ColumnWidth", 0.7);
                series.AddAttribute(188, "ChildContent", (RenderFragment)(style =>
                {
                    style.OpenComponent<ChartSeriesBorder>(189);
                    style.AddComponentParameter(190, "Width", 1d);
                    style.AddComponentParameter(191, "Color", SeriesBorder);
                    style.CloseComponent();
                }));
                series.CloseComponent();
                series.AddMarkupContent(192, "\n");
                series.OpenComponent<ChartSeries>(193);
                series.AddComponentParameter(194, "DataSource", Daily);
                series.AddComponentParameter(195, "XName", "Date");
                series.AddComponentParameter(196, "YName", "Notifications");
                series.AddComponentParameter(197, "Name", L["Dashboard_SeriesNotifications"].Value);
                series.AddComponentParameter(198, "Type", ChartSeriesType.StackingColumn);
                series.AddComponentParameter(199, "ColumnWidth", 0.7);
                series.AddAttribute(200, "ChildContent", (RenderFragment)(style =>
                {
                    style.OpenComponent<ChartSeriesBorder>(201);
                    style.AddComponentParameter(202, "Width", 1d);
                    style.AddComponentParameter(203, "Color", SeriesBorder);
                    style.CloseComponent();
                    style.AddMarkupContent(204, "\n");
                    // Only the last series, the top of the stack, gets rounded top corners. On a
                    // day with no notifications the visible top segment keeps square corners.
                    style.OpenComponent<ChartCornerRadius>(205);
                    style.AddComponentParameter(206, "TopLeft", 3d);
                    style.AddComponentParameter(207, "TopRight", 3d);
                    style.CloseComponent();
                }));
                series.CloseComponent();
            }));
            chart.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Platform card, sequence numbers 209 to 246: a doughnut of dashboard.PlatformUsage with the
    /// built-in legend hidden and a ChartLegendList below it.
    /// </summary>
    private void RenderPlatformCard(RenderTreeBuilder builder, Domain.Api.AdminDashboard dashboard)
    {
        builder.OpenElement(209, "section");
        builder.AddAttribute(210, "class", "card chart-card span-4");
        builder.OpenElement(211, "div");
        builder.AddAttribute(212, "class", "card-header");
        builder.OpenElement(213, "h2");
        builder.AddContent(214, L["Dashboard_UsageByPlatform"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(215, "\n");
        builder.OpenElement(216, "div");
        builder.AddAttribute(217, "class", "chart-box");
        // The wrapping box has the same fixed height as the chart, so the card keeps its size
        // while the chart draws.
        builder.AddAttribute(218, "style", "height:240px");
        builder.OpenComponent<SfAccumulationChart>(219);
        builder.AddComponentParameter(220, "Height", "240px");
        builder.AddComponentParameter(221, "Theme", Dark ? Syncfusion.Blazor.Theme.Fluent2Dark : Syncfusion.Blazor.Theme.Fluent2);
        builder.AddComponentParameter(222, "Background", "transparent");
        builder.AddAttribute(223, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<AccumulationChartTooltipSettings>(224);
            chart.AddComponentParameter(225, "Enable", true);
            // The percentage placeholder is filled by the chart with each slice's share of the
            // total.
            chart.AddComponentParameter(226, "Format", "${point.x}: <b>${point.y}</b> (${point.percentage} %)");
            chart.CloseComponent();
            chart.AddMarkupContent(227, "\n");
            chart.OpenComponent<AccumulationChartLegendSettings>(228);
            chart.AddComponentParameter(229, "Visible", false);
            chart.CloseComponent();
            chart.AddMarkupContent(230, "\n");
            chart.OpenComponent<AccumulationChartSeriesCollection>(231);
            chart.AddAttribute(232, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<AccumulationChartSeries>(233);
                // The data is read from the snapshot parameter, not from a field, because no field
                // copy of PlatformUsage exists.
                series.AddComponentParameter(234, "DataSource", dashboard.PlatformUsage);
                series.AddComponentParameter(235, "XName", "Name");
                series.AddComponentParameter(236, "YName", "Value");
                // An inner radius of 62% turns the pie into a doughnut.
                series.AddComponentParameter(237, "InnerRadius", "62%");
                series.AddComponentParameter(238, "Palettes", Palette);
                series.AddAttribute(239, "ChildContent", (RenderFragment)(style =>
                {
                    style.OpenComponent<AccumulationChartSeriesBorder>(240);
                    style.AddComponentParameter(241, "Width", 2d);
                    // A 2px border in the SeriesBorder colour separates the slices.
                    style.AddComponentParameter(242, "Color", SeriesBorder);
                    style.CloseComponent();
                }));
                series.CloseComponent();
            }));
            chart.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(243, "\n");
        // Gets the same items and palette as the doughnut, which shows no legend of its own.
        builder.OpenComponent<ChartLegendList>(244);
        builder.AddComponentParameter(245, "Items", dashboard.PlatformUsage);
        builder.AddComponentParameter(246, "Palette", Palette);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Availability card, sequence numbers 248 to 327: three count tags and a column chart over
    /// Forecast, with the unknown count in the header.
    /// </summary>
    private void RenderAvailabilityCard(RenderTreeBuilder builder, Domain.Api.AdminDashboard dashboard)
    {
        builder.OpenElement(248, "section");
        builder.AddAttribute(249, "class", "card chart-card span-6");
        builder.OpenElement(250, "div");
        builder.AddAttribute(251, "class", "card-header");
        builder.OpenElement(252, "h2");
        builder.AddContent(253, L["Dashboard_ConsultantAvailability"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(254, "\n");
        builder.OpenElement(255, "span");
        builder.AddAttribute(256, "class", "muted small");
        // Filled with the number of consultants whose availability is not known.
        builder.AddContent(257, L["Dashboard_AvailabilityUnknown", dashboard.AvailabilityUnknown].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(258, "\n");
        builder.OpenElement(259, "div");
        builder.AddAttribute(260, "class", "row small");
        builder.AddAttribute(261, "style", "gap:16px;margin-bottom:8px");
        builder.OpenElement(262, "span");
        builder.AddAttribute(263, "class", "tag sm success");
        // The three tags show the counts available now, soon and later, styled success, warning
        // and neutral.
        builder.AddContent(264, L["Dashboard_AvailableNow", dashboard.AvailableNow].Value);
        builder.CloseElement();
        builder.AddMarkupContent(265, "\n");
        builder.OpenElement(266, "span");
        builder.AddAttribute(267, "class", "tag sm warning");
        builder.AddContent(268, L["Dashboard_AvailableSoon", dashboard.AvailableSoon].Value);
        builder.CloseElement();
        builder.AddMarkupContent(269, "\n");
        builder.OpenElement(270, "span");
        builder.AddAttribute(271, "class", "tag sm neutral");
        builder.AddContent(272, L["Dashboard_AvailableLater", dashboard.AvailableLater].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(273, "\n");
        builder.OpenComponent<SfChart>(274);
        builder.AddComponentParameter(275, "Height", "270px");
        builder.AddComponentParameter(276, "Theme", Dark ? Syncfusion.Blazor.Theme.Fluent2Dark : Syncfusion.Blazor.Theme.Fluent2);
        builder.AddComponentParameter(277, "Background", "transparent");
        builder.AddAttribute(278, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<ChartArea>(279);
            chart.AddAttribute(280, "ChildContent", (RenderFragment)(area =>
            {
                area.OpenComponent<ChartAreaBorder>(281);
                area.AddComponentParameter(282, "Width", 0d);
                area.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(283, "\n");
            chart.OpenComponent<ChartPrimaryXAxis>(284);
            // A category axis takes the x labels from each item's Name as text, in list order.
            chart.AddComponentParameter(285, "ValueType", Syncfusion.Blazor.Charts.ValueType.Category);
            chart.AddAttribute(286, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisMajorGridLines>(287);
                axis.AddComponentParameter(288, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorTickLines>(289);
                axis.AddComponentParameter(290, "Width", 0d);
                axis.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(291, "\n");
            chart.OpenComponent<ChartPrimaryYAxis>(292);
            chart.AddComponentParameter(293, "Minimum", 0);
            // An interval of 1 gives one grid step per consultant, so labels show whole counts
            // only.
            chart.AddComponentParameter(294, "Interval", 1d);
            chart.AddComponentParameter(295, "LabelFormat", "n0");
            chart.AddAttribute(296, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisLineStyle>(297);
                axis.AddComponentParameter(298, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorTickLines>(299);
                axis.AddComponentParameter(300, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorGridLines>(301);
                axis.AddComponentParameter(302, "Color", GridLine);
                axis.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(303, "\n");
            chart.OpenComponent<ChartTooltipSettings>(304);
            chart.AddComponentParameter(305, "Enable", true);
            // Tip adds the localized unit after each hovered value.
            chart.AddComponentParameter(306, "Format", Tip(L["Dashboard_UnitConsultants"].Value));
            chart.CloseComponent();
            chart.AddMarkupContent(307, "\n");
            chart.OpenComponent<ChartSeriesCollection>(308);
            chart.AddAttribute(309, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<ChartSeries>(310);
                series.AddComponentParameter(311, "DataSource", Forecast);
                series.AddComponentParameter(312, "XName", "Name");
                series.AddComponentParameter(313, "YName", "Value");
                series.AddComponentParameter(314, "Name", L["Dashboard_SeriesConsultants"].Value);
                series.AddComponentParameter(315, "Type", ChartSeriesType.Column);
                // A fixed fill is used instead of the palette, so every column has the same
                // colour.
                series.AddComponentParameter(316, "Fill", "#1D9274");
                series.AddComponentParameter(317, "ColumnWidth", 0.55);
                series.AddAttribute(318, "ChildContent", (RenderFragment)(style =>
                {
                    style.OpenComponent<ChartCornerRadius>(319);
                    style.AddComponentParameter(320, "TopLeft", 4d);
                    style.AddComponentParameter(321, "TopRight", 4d);
                    style.CloseComponent();
                    style.AddMarkupContent(322, "\n");
                    style.OpenComponent<ChartMarker>(323);
                    style.AddAttribute(324, "ChildContent", (RenderFragment)(marker =>
                    {
                        marker.OpenComponent<ChartDataLabel>(325);
                        marker.AddComponentParameter(326, "Visible", true);
                        // Data labels show each column's value above the column.
                        marker.AddComponentParameter(327, "Position", LabelPosition.Outer);
                        marker.CloseComponent();
                    }));
                    style.CloseComponent();
                }));
                series.CloseComponent();
            }));
            chart.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Top skills card, sequence numbers 329 to 386: a horizontal bar chart of dashboard.TopSkills.
    /// </summary>
    private void RenderTopSkillsCard(RenderTreeBuilder builder, Domain.Api.AdminDashboard dashboard)
    {
        builder.OpenElement(329, "section");
        builder.AddAttribute(330, "class", "card chart-card span-6");
        builder.OpenElement(331, "div");
        builder.AddAttribute(332, "class", "card-header");
        builder.OpenElement(333, "h2");
        builder.AddContent(334, L["Dashboard_TopSkills"].Value);
        builder.CloseElement();
        builder.OpenElement(335, "span");
        builder.AddAttribute(336, "class", "muted small");
        builder.AddContent(337, L["Dashboard_ProfileCount"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(338, "\n");
        builder.OpenComponent<SfChart>(339);
        builder.AddComponentParameter(340, "Height", "320px");
        builder.AddComponentParameter(341, "Theme", Dark ? Syncfusion.Blazor.Theme.Fluent2Dark : Syncfusion.Blazor.Theme.Fluent2);
        builder.AddComponentParameter(342, "Background", "transparent");
        builder.AddAttribute(343, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<ChartArea>(344);
            chart.AddAttribute(345, "ChildContent", (RenderFragment)(area =>
            {
                area.OpenComponent<ChartAreaBorder>(346);
                area.AddComponentParameter(347, "Width", 0d);
                area.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(348, "\n");
            chart.OpenComponent<ChartPrimaryXAxis>(349);
            chart.AddComponentParameter(350, "ValueType", Syncfusion.Blazor.Charts.ValueType.Category);
            // For a bar chart the category axis is vertical, and inverting it puts the first item
            // of the list at the top instead of the bottom.
            chart.AddComponentParameter(351, "IsInversed", true);
            chart.AddAttribute(352, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisMajorGridLines>(353);
                axis.AddComponentParameter(354, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorTickLines>(355);
                axis.AddComponentParameter(356, "Width", 0d);
                axis.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(357, "\n");
            chart.OpenComponent<ChartPrimaryYAxis>(358);
            chart.AddComponentParameter(359, "Minimum", 0);
            chart.AddComponentParameter(360, "LabelFormat", "n0");
            chart.AddAttribute(361, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisLineStyle>(362);
                axis.AddComponentParameter(363, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorTickLines>(364);
                axis.AddComponentParameter(365, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorGridLines>(366);
                axis.AddComponentParameter(367, "Color", GridLine);
                axis.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(368, "\n");
            chart.OpenComponent<ChartTooltipSettings>(369);
            chart.AddComponentParameter(370, "Enable", true);
            chart.AddComponentParameter(371, "Format", Tip(L["Dashboard_UnitProfiles"].Value));
            chart.CloseComponent();
            chart.AddMarkupContent(372, "\n");
            chart.OpenComponent<ChartSeriesCollection>(373);
            chart.AddAttribute(374, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<ChartSeries>(375);
                series.AddComponentParameter(376, "DataSource", dashboard.TopSkills);
                series.AddComponentParameter(377, "XName", "Name");
                series.AddComponentParameter(378, "YName", "Value");
                series.AddComponentParameter(379, "Name", L["Dashboard_SeriesProfiles"].Value);
                // ChartSeriesType.Bar draws horizontal bars, so ColumnWidth sets each bar's
                // thickness.
                series.AddComponentParameter(380, "Type", ChartSeriesType.Bar);
                series.AddComponentParameter(381, "Fill", "#1D9274");
                series.AddComponentParameter(382, "ColumnWidth", 0.6);
                series.AddAttribute(383, "ChildContent", (RenderFragment)(style =>
                {
                    style.OpenComponent<ChartCornerRadius>(384);
                    // For horizontal bars the right-hand corners are the bar ends, so those are
                    // the ones rounded.
                    style.AddComponentParameter(385, "TopRight", 4d);
                    style.AddComponentParameter(386, "BottomRight", 4d);
                    style.CloseComponent();
                }));
                series.CloseComponent();
            }));
            chart.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Profile quality card, sequence numbers 388 to 445: a column chart over Completeness with a
    /// unit-carrying tooltip.
    /// </summary>
    private void RenderQualityCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(388, "section");
        builder.AddAttribute(389, "class", "card chart-card span-4");
        builder.OpenElement(390, "div");
        builder.AddAttribute(391, "class", "card-header");
        builder.OpenElement(392, "h2");
        builder.AddContent(393, L["Dashboard_ProfileQuality"].Value);
        builder.CloseElement();
        builder.OpenElement(394, "span");
        builder.AddAttribute(395, "class", "muted small");
        builder.AddContent(396, L["Dashboard_Completeness"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(397, "\n");
        builder.OpenComponent<SfChart>(398);
        builder.AddComponentParameter(399, "Height", "280px");
        builder.AddComponentParameter(400, "Theme", Dark ? Syncfusion.Blazor.Theme.Fluent2Dark : Syncfusion.Blazor.Theme.Fluent2);
        builder.AddComponentParameter(401, "Background", "transparent");
        builder.AddAttribute(402, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<ChartArea>(403);
            chart.AddAttribute(404, "ChildContent", (RenderFragment)(area =>
            {
                area.OpenComponent<ChartAreaBorder>(405);
                area.AddComponentParameter(406, "Width", 0d);
                area.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(407, "\n");
            chart.OpenComponent<ChartPrimaryXAxis>(408);
            chart.AddComponentParameter(409, "ValueType", Syncfusion.Blazor.Charts.ValueType.Category);
            chart.AddAttribute(410, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisMajorGridLines>(411);
                axis.AddComponentParameter(412, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorTickLines>(413);
                axis.AddComponentParameter(414, "Width", 0d);
                axis.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(415, "\n");
            chart.OpenComponent<ChartPrimaryYAxis>(416);
            chart.AddComponentParameter(417, "Minimum", 0);
            // An interval of 1 keeps the profile counts on whole-number steps, as in the
            // availability chart.
            chart.AddComponentParameter(418, "Interval", 1d);
            chart.AddComponentParameter(419, "LabelFormat", "n0");
            chart.AddAttribute(420, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisLineStyle>(421);
                axis.AddComponentParameter(422, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorTickLines>(423);
                axis.AddComponentParameter(424, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorGridLines>(425);
                axis.AddComponentParameter(426, "Color", GridLine);
                axis.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(427, "\n");
            chart.OpenComponent<ChartTooltipSettings>(428);
            chart.AddComponentParameter(429, "Enable", true);
            chart.AddComponentParameter(430, "Format", Tip(L["Dashboard_UnitProfiles"].Value));
            chart.CloseComponent();
            chart.AddMarkupContent(431, "\n");
            chart.OpenComponent<ChartSeriesCollection>(432);
            chart.AddAttribute(433, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<ChartSeries>(434);
                series.AddComponentParameter(435, "DataSource", Completeness);
                series.AddComponentParameter(436, "XName", "Name");
                series.AddComponentParameter(437, "YName", "Value");
                series.AddComponentParameter(438, "Name", L["Dashboard_SeriesProfiles"].Value);
                series.AddComponentParameter(439, "Type", ChartSeriesType.Column);
                // The only cartesian series with this fill. The others use the fixed fill or the
                // palette.
                series.AddComponentParameter(440, "Fill", "#0061A7");
                series.AddComponentParameter(441, "ColumnWidth", 0.55);
                series.AddAttribute(442, "ChildContent", (RenderFragment)(style =>
                {
                    style.OpenComponent<ChartCornerRadius>(443);
                    style.AddComponentParameter(444, "TopLeft", 4d);
                    style.AddComponentParameter(445, "TopRight", 4d);
                    style.CloseComponent();
                }));
                series.CloseComponent();
            }));
            chart.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Weekday card, sequence numbers 447 to 500: a column chart over Weekdays. Unlike the quality
    /// chart, its y axis sets no interval, so the chart picks the label steps.
    /// </summary>
    private void RenderWeekdayCard(RenderTreeBuilder builder)
    {
        builder.OpenElement(447, "section");
        builder.AddAttribute(448, "class", "card chart-card span-4");
        builder.OpenElement(449, "div");
        builder.AddAttribute(450, "class", "card-header");
        builder.OpenElement(451, "h2");
        builder.AddContent(452, L["Dashboard_ActivityByWeekday"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(453, "\n");
        builder.OpenComponent<SfChart>(454);
        builder.AddComponentParameter(455, "Height", "280px");
        builder.AddComponentParameter(456, "Theme", Dark ? Syncfusion.Blazor.Theme.Fluent2Dark : Syncfusion.Blazor.Theme.Fluent2);
        builder.AddComponentParameter(457, "Background", "transparent");
        builder.AddAttribute(458, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<ChartArea>(459);
            chart.AddAttribute(460, "ChildContent", (RenderFragment)(area =>
            {
                area.OpenComponent<ChartAreaBorder>(461);
                area.AddComponentParameter(462, "Width", 0d);
                area.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(463, "\n");
            chart.OpenComponent<ChartPrimaryXAxis>(464);
            chart.AddComponentParameter(465, "ValueType", Syncfusion.Blazor.Charts.ValueType.Category);
            chart.AddAttribute(466, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisMajorGridLines>(467);
                axis.AddComponentParameter(468, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorTickLines>(469);
                axis.AddComponentParameter(470, "Width", 0d);
                axis.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(471, "\n");
            chart.OpenComponent<ChartPrimaryYAxis>(472);
            chart.AddComponentParameter(473, "Minimum", 0);
            chart.AddComponentParameter(474, "LabelFormat", "n0");
            chart.AddAttribute(475, "ChildContent", (RenderFragment)(axis =>
            {
                axis.OpenComponent<ChartAxisLineStyle>(476);
                axis.AddComponentParameter(477, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorTickLines>(478);
                axis.AddComponentParameter(479, "Width", 0d);
                axis.CloseComponent();
                axis.OpenComponent<ChartAxisMajorGridLines>(480);
                axis.AddComponentParameter(481, "Color", GridLine);
                axis.CloseComponent();
            }));
            chart.CloseComponent();
            chart.AddMarkupContent(482, "\n");
            chart.OpenComponent<ChartTooltipSettings>(483);
            chart.AddComponentParameter(484, "Enable", true);
            chart.AddComponentParameter(485, "Format", Tip(L["Dashboard_UnitActions"].Value));
            chart.CloseComponent();
            chart.AddMarkupContent(486, "\n");
            chart.OpenComponent<ChartSeriesCollection>(487);
            chart.AddAttribute(488, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<ChartSeries>(489);
                // Categories appear in the order the snapshot's ActivityByWeekday list gives them.
                series.AddComponentParameter(490, "DataSource", Weekdays);
                series.AddComponentParameter(491, "XName", "Name");
                series.AddComponentParameter(492, "YName", "Value");
                series.AddComponentParameter(493, "Name", L["Dashboard_SeriesActions"].Value);
                series.AddComponentParameter(494, "Type", ChartSeriesType.Column);
                series.AddComponentParameter(495, "Fill", "#1D9274");
                series.AddComponentParameter(496, "ColumnWidth", 0.6);
                series.AddAttribute(497, "ChildContent", (RenderFragment)(style =>
                {
                    style.OpenComponent<ChartCornerRadius>(498);
                    style.AddComponentParameter(499, "TopLeft", 4d);
                    style.AddComponentParameter(500, "TopRight", 4d);
                    style.CloseComponent();
                }));
                series.CloseComponent();
            }));
            chart.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Skill area card, sequence numbers 502 to 539: the same doughnut-plus-list layout as the
    /// platform card, 200px high and without a percentage in the tooltip.
    /// </summary>
    private void RenderSkillAreasCard(RenderTreeBuilder builder, Domain.Api.AdminDashboard dashboard)
    {
        builder.OpenElement(502, "section");
        builder.AddAttribute(503, "class", "card chart-card span-4");
        builder.OpenElement(504, "div");
        builder.AddAttribute(505, "class", "card-header");
        builder.OpenElement(506, "h2");
        builder.AddContent(507, L["Dashboard_SkillsByArea"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(508, "\n");
        builder.OpenElement(509, "div");
        builder.AddAttribute(510, "class", "chart-box");
        builder.AddAttribute(511, "style", "height:200px");
        builder.OpenComponent<SfAccumulationChart>(512);
        builder.AddComponentParameter(513, "Height", "200px");
        builder.AddComponentParameter(514, "Theme", Dark ? Syncfusion.Blazor.Theme.Fluent2Dark : Syncfusion.Blazor.Theme.Fluent2);
        builder.AddComponentParameter(515, "Background", "transparent");
        builder.AddAttribute(516, "ChildContent", (RenderFragment)(chart =>
        {
            chart.OpenComponent<AccumulationChartTooltipSettings>(517);
            chart.AddComponentParameter(518, "Enable", true);
            chart.AddComponentParameter(519, "Format", "${point.x}: <b>${point.y}</b>");
            chart.CloseComponent();
            chart.AddMarkupContent(520, "\n");
            chart.OpenComponent<AccumulationChartLegendSettings>(521);
            chart.AddComponentParameter(522, "Visible", false);
            chart.CloseComponent();
            chart.AddMarkupContent(523, "\n");
            chart.OpenComponent<AccumulationChartSeriesCollection>(524);
            chart.AddAttribute(525, "ChildContent", (RenderFragment)(series =>
            {
                series.OpenComponent<AccumulationChartSeries>(526);
                // Bound straight to the snapshot, like the platform doughnut.
                series.AddComponentParameter(527, "DataSource", dashboard.SkillAreas);
                series.AddComponentParameter(528, "XName", "Name");
                series.AddComponentParameter(529, "YName", "Value");
                series.AddComponentParameter(530, "InnerRadius", "62%");
                series.AddComponentParameter(531, "Palettes", Palette);
                series.AddAttribute(532, "ChildContent", (RenderFragment)(style =>
                {
                    style.OpenComponent<AccumulationChartSeriesBorder>(533);
                    style.AddComponentParameter(534, "Width", 2d);
                    style.AddComponentParameter(535, "Color", SeriesBorder);
                    style.CloseComponent();
                }));
                series.CloseComponent();
            }));
            chart.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(536, "\n");
        builder.OpenComponent<ChartLegendList>(537);
        // Gets the same items and palette as the doughnut, so the list uses the same colours in
        // the same order.
        builder.AddComponentParameter(538, "Items", dashboard.SkillAreas);
        builder.AddComponentParameter(539, "Palette", Palette);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Top users card, sequence numbers 541 to 571: an empty state when nobody was active,
    /// otherwise a list with one bar per user scaled to the highest value.
    /// </summary>
    private void RenderTopUsersCard(RenderTreeBuilder builder, Domain.Api.AdminDashboard dashboard)
    {
        builder.OpenElement(541, "section");
        builder.AddAttribute(542, "class", "card span-6");
        builder.OpenElement(543, "div");
        builder.AddAttribute(544, "class", "card-header");
        builder.OpenElement(545, "h2");
        builder.AddContent(546, L["Dashboard_MostActiveUsers"].Value);
        builder.CloseElement();
        builder.OpenElement(547, "span");
        builder.AddAttribute(548, "class", "muted small");
        builder.AddContent(549, L["Dashboard_ActionsInPeriod"].Value);
        builder.CloseElement();
        builder.CloseElement();
        // Checked first because Enumerable.Max throws on an empty sequence. The else branch only
        // runs with at least one user.
        if (dashboard.TopUsers.Count == 0)
        {
            builder.OpenComponent<EmptyState>(550);
            builder.AddComponentParameter(551, "IconName", "users");
            builder.AddComponentParameter(552, "Title", L["Dashboard_NoActivity"].Value);
            builder.CloseComponent();
        }
        else
        {
            // The highest value becomes 100% for the bars. Comparing against it instead of a fixed
            // scale lets the most active user always fill the bar.
            double max = dashboard.TopUsers.Max(u => u.Value);
            builder.OpenElement(553, "ul");
            builder.AddAttribute(554, "class", "list");
            foreach (var user in dashboard.TopUsers)
            {
                builder.OpenElement(555, "li");
                builder.AddAttribute(556, "class", "list-item");
                builder.OpenElement(557, "div");
                builder.AddAttribute(558, "class", "grow");
                builder.OpenElement(559, "div");
                builder.AddAttribute(560, "class", "row between");
                builder.OpenElement(561, "span");
                builder.AddAttribute(562, "class", "title");
                // AddContent writes the name as text, so characters in it are encoded and not
                // parsed as markup.
                builder.AddContent(563, user.Name);
                builder.CloseElement();
                builder.OpenElement(564, "span");
                builder.AddAttribute(565, "class", "small");
                // The action count is formatted with the current culture, like the stat cards.
                builder.AddContent(566, user.Value.ToString("N0", System.Globalization.CultureInfo.CurrentCulture));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(567, "\n");
                builder.OpenElement(568, "div");
                builder.AddAttribute(569, "class", "level-bar mt-8");
                builder.OpenElement(570, "span");
                // Width is the value as a percentage of max: with max 40, a value of 30 gives
                // "75%" and 13 gives "32.5%". InvariantCulture keeps "." as the decimal mark that
                // CSS needs; a culture with a decimal comma would write "32,5%".
                builder.AddAttribute(571, "style", "width:" + (user.Value / max * 100d).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + "%");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Recent activity card, sequence numbers 573 to 613: a header link to the full activity page
    /// and one list item per entry in dashboard.RecentActivities.
    /// </summary>
    private void RenderRecentCard(RenderTreeBuilder builder, Domain.Api.AdminDashboard dashboard)
    {
        builder.OpenElement(573, "section");
        builder.AddAttribute(574, "class", "card span-6");
        builder.OpenElement(575, "div");
        builder.AddAttribute(576, "class", "card-header");
        builder.OpenElement(577, "h2");
        builder.AddContent(578, L["Dashboard_RecentActivities"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(579, "\n");
        builder.OpenElement(580, "a");
        builder.AddAttribute(581, "class", "btn-tertiary");
        // A relative link resolved against the document base, like the pending-proposals link.
        builder.AddAttribute(582, "href", "admin/aktivitaeten");
        builder.AddContent(583, L["Dashboard_ShowAll"].Value);
        builder.AddContent(584, " ");
        builder.OpenComponent<Icon>(585);
        builder.AddComponentParameter(586, "Name", "arrow-right");
        builder.AddComponentParameter(587, "Class", "sm");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(588, "\n");
        builder.OpenElement(589, "ul");
        builder.AddAttribute(590, "class", "list");
        // No empty state here. With no activities the list element is rendered without items.
        foreach (var activity in dashboard.RecentActivities)
        {
            builder.OpenElement(591, "li");
            builder.AddAttribute(592, "class", "list-item");
            builder.OpenElement(593, "span");
            builder.AddAttribute(594, "class", "platform-icon");
            // The title attribute shows the platform's display name on hover, beside its icon.
            builder.AddAttribute(595, "title", Labels.ToDisplay(activity.Platform));
            builder.OpenComponent<Icon>(596);
            builder.AddComponentParameter(597, "Name", UiFormat.PlatformIcon(activity.Platform));
            builder.AddComponentParameter(598, "Class", "sm");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(599, "\n");
            builder.OpenElement(600, "div");
            builder.AddAttribute(601, "class", "grow");
            builder.OpenElement(602, "div");
            builder.AddAttribute(603, "class", "title");
            builder.AddContent(604, activity.UserName);
            builder.CloseElement();
            builder.AddMarkupContent(605, "\n");
            builder.OpenElement(606, "div");
            builder.AddAttribute(607, "class", "meta");
            // The activity type is shown first. The details follow it only when they are present.
            builder.AddContent(608, Labels.ToDisplay(activity.Type));
            // Adds the " · " separator and the details only for a non-empty Details string, so an
            // activity without details shows its type alone.
            builder.AddContent(609, string.IsNullOrEmpty(activity.Details) ? "" : " · " + activity.Details);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(610, "\n");
            builder.OpenElement(611, "span");
            builder.AddAttribute(612, "class", "feed-time");
            // Shows the timestamp as a relative time through UiFormat.Relative.
            builder.AddContent(613, UiFormat.Relative(activity.Timestamp));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// ComponentBase renders once while this task is pending, when data is still null and the
    /// loading placeholder shows, and again when it completes. The 30 matches the initial value of
    /// days.
    /// </summary>
    protected override Task OnInitializedAsync() => LoadAsync(30);

    /// <summary>
    /// Fetches one period's snapshot and, if that period is still selected, swaps data and the
    /// chart lists in one step. Called from OnInitializedAsync and from every period button,
    /// possibly several times at once.
    /// </summary>
    private async Task LoadAsync(int period)
    {
        // Set before the await, so the button highlight follows the click at once and any request
        // still running for another period is recognized as outdated when it returns.
        days = period;
        try
        {
            // Any exception from the request, or from building the lists below, goes to the catch
            // block.
            var snapshot = await Admin.GetDashboardAsync(period);
            // A later click has changed the period meanwhile; its own load brings that period's
            // figures, so this older answer must not overwrite them.
            if (period != days)
            {
                return;
            }
            // Two clicks on the same period both pass the check above, and the one that finishes
            // last supplies the figures. All five assignments run without an await between them,
            // so no render sees a mix of old and new values.
            data = snapshot;
            // Each day becomes midnight of that date as a DateTime, for example a row for a given
            // day maps to that day at 00:00, which the DateTime x axis needs.
            Daily = data.ActivityByDay.Select(d => new DayPoint
            {
                Date = d.Date.ToDateTime(TimeOnly.MinValue),
                Logins = d.Logins,
                Updates = d.Updates,
                Exports = d.Exports,
                Notifications = d.Notifications,
            }).ToList();
            // These three lists are taken from the snapshot without change, and the charts bind to
            // them as they are.
            Forecast = data.AvailabilityForecast;
            Completeness = data.CompletenessDistribution;
            Weekdays = data.ActivityByWeekday;
        }
        catch (Exception ex)
        {
            // A failure leaves data and the lists as they were, while days already holds the new
            // period. The toast shows the localized title and the message that
            // UserFacingException.MessageFor returns for the exception.
            await Toasts.ErrorAsync(L["Dashboard_LoadFailed"], Domain.UserFacingException.MessageFor(ex));
        }
    }

    /// <summary>
    /// Formats a count with group separators and no decimals in the current culture, so 12345
    /// becomes "12,345" in en-US and "12.345" in de-DE.
    /// </summary>
    private static string N(int value) => value.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);
}
