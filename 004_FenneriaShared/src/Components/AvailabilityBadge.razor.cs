/*
 * Maps an optional start date to a CSS class and a localized label by comparing it with today's
 * local date.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Domain.Formatting;
using Fenneria.Shared.Localization;

namespace Fenneria.Shared.Components;

/// <summary>Verfügbarkeitsanzeige (sofort/ab Datum/noch nicht bekannt).</summary>
public partial class AvailabilityBadge
{
    [Parameter] public DateOnly? AvailableFrom { get; set; }
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = default!;

    private DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// No date gives "later"; today or earlier gives no class; up to 30 days ahead gives "soon".
    /// </summary>
    private string Css => AvailableFrom is null ? "later"
        : AvailableFrom.Value <= Today ? ""
        : AvailableFrom.Value <= Today.AddDays(30) ? "soon"
        : "later";

    /// <summary>
    /// Only future dates get a formatted date argument.
    /// </summary>
    private string Text => AvailableFrom is null ? L["Availability_Open"].Value
        : AvailableFrom.Value <= Today ? L["Availability_Now"].Value
        : L["Availability_From", ProfileFormat.Date(AvailableFrom.Value)].Value;
}
