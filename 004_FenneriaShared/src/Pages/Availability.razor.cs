/*
 * Code-behind for a page where the user edits their availability: a start date, a percentage and
 * work modes. On init it loads the availability from the home profile, or falls back to a fresh
 * model with percent 100 and shows an error toast. Quick-date choices set the date through
 * SetDate, and SaveAsync sends the model, keeps the server's reply and can then open the broker
 * page.
 */
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Pages;

public partial class Availability
{
    private AvailabilityInfo model = null!;
    /// <summary>
    /// True while a save is running; the finally block resets it even when the update throws.
    /// </summary>
    private bool saving;

    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    private IEnumerable<(string Label, DateOnly? Date)> QuickDates
    {
        get
        {
            var today = Today;
            // Month options start at the first of next month, labelled with the month name in the
            // current culture. For example, on 17 March they are 1 April, 1 May and 1 June.
            var firstOfMonth = new DateOnly(today.Year, today.Month, 1);
            var nextMonth = firstOfMonth.AddMonths(1);

            yield return (L["AvailabilityPage_QuickNow"], today);
            yield return (L["AvailabilityPage_QuickTwoWeeks"], today.AddDays(14));
            yield return (L["AvailabilityPage_QuickFromMonth", nextMonth.ToString("MMMM", System.Globalization.CultureInfo.CurrentCulture)], nextMonth);
            yield return (L["AvailabilityPage_QuickFromMonth", nextMonth.AddMonths(1).ToString("MMMM", System.Globalization.CultureInfo.CurrentCulture)], nextMonth.AddMonths(1));
            yield return (L["AvailabilityPage_QuickFromMonth", nextMonth.AddMonths(2).ToString("MMMM", System.Globalization.CultureInfo.CurrentCulture)], nextMonth.AddMonths(2));
        }
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            model = (await Profiles.GetHomeAsync()).Availability;
            // An existing percent is kept; only a missing value becomes 100.
            model.Percent ??= 100;
        }
        catch (Exception ex)
        {
            model = new AvailabilityInfo { Percent = 100 };
            await Toasts.ErrorAsync(L["AvailabilityPage_LoadFailed"], UserFacingException.MessageFor(ex));
        }
    }

    private void SetDate(DateOnly? date) => model.AvailableFrom = date;

    /// <summary>Saves the availability. When <paramref name="notify"/> is set, navigates to the
    /// broker page with the inform dialog requested.</summary>
    private async Task SaveAsync(bool notify)
    {
        saving = true;
        try
        {
            // The model is replaced with the returned object, so the page shows the saved state.
            model = await Profiles.UpdateAvailabilityAsync(model);
            await Toasts.SuccessAsync(L["AvailabilityPage_Saved"]);

            if (notify)
            {
                Navigation.NavigateTo("vermittler?informieren=1");
            }
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["AvailabilityPage_SaveFailed"], UserFacingException.MessageFor(ex));
        }
        finally
        {
            saving = false;
        }
    }

    private sealed record ModeOption(WorkMode Mode, string Text);

    /// <summary>
    /// Holds one option per WorkMode value, with its display text from Labels.ToDisplay.
    /// </summary>
    private readonly ModeOption[] Modes = Enum.GetValues<WorkMode>()
        .Select(m => new ModeOption(m, Labels.ToDisplay(m)))
        .ToArray();
}
