/*
 * Loads the admin activity log for a query built from four filters and shows it newest first. On
 * start it fetches the user accounts, sorted by display name, for the user filter, then loads the
 * log. Each filter setter writes its own field into the one shared query object and reloads, so
 * the filters combine and the server does the filtering. A failing load shows an error toast and
 * leaves an empty list.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Pages.Admin;

/// <summary>The full activity log behind the dashboard's recent activities, filtered on the server.</summary>
[Authorize(Roles = "Admin")]
[Route("/admin/aktivitaeten")]
public partial class Activities : ComponentBase
{
    [Inject] private ToastService Toasts { get; set; } = null!;
    [Inject] private IAdminClient Admin { get; set; } = null!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;

    /// <summary>The same periods as the dashboard.</summary>
    private static readonly int[] Periods = [7, 30, 90, 365];

    private readonly ActivityQuery query = new();
    /// <summary>
    /// Null until the first load ends; a failed load leaves an empty list rather than null.
    /// </summary>
    private List<ActivityItem>? activities;

    /// <summary>A null value is the "all" entry of each filter.</summary>
    private sealed record Option<T>(T Value, string Text);

    /// <summary>
    /// Each option list begins with the null "all" entry, followed by one entry per enum value with
    /// its display text; the list is rebuilt on every read.
    /// </summary>
    private List<Option<ActivityType?>> TypeOptions => [new(null, L["Common_All"]), .. Enum.GetValues<ActivityType>().Select(t => new Option<ActivityType?>(t, t.ToDisplay()))];
    private List<Option<AppPlatform?>> PlatformOptions => [new(null, L["Common_All"]), .. Enum.GetValues<AppPlatform>().Select(p => new Option<AppPlatform?>(p, p.ToDisplay()))];
    /// <summary>
    /// Read from users on each access, so the options follow the list once OnInitializedAsync
    /// replaces it.
    /// </summary>
    private List<Option<Guid?>> UserOptions => [new(null, L["Common_All"]), .. users.Select(u => new Option<Guid?>(u.Id, u.DisplayName))];

    private List<AdminUser> users = [];

    protected override async Task OnInitializedAsync()
    {
        try
        {
            users = (await Admin.GetUsersAsync()).OrderBy(u => u.DisplayName).ToList();
        }
        catch (Exception ex)
        {
            // Without the accounts the user filter offers only "all"; the log still loads.
            await Toasts.ErrorAsync(L["Activities_LoadFailed"], UserFacingException.MessageFor(ex));
        }
        // Runs whether the account fetch succeeded or threw.
        await LoadAsync();
    }

    /// <summary>
    /// Returning LoadAsync's task lets the event handling await the reload.
    /// </summary>
    private Task SetDays(int days) { query.Days = days; return LoadAsync(); }
    private Task SetType(ActivityType? type) { query.Type = type; return LoadAsync(); }
    private Task SetPlatform(AppPlatform? platform) { query.Platform = platform; return LoadAsync(); }
    private Task SetUser(Guid? userId) { query.UserId = userId; return LoadAsync(); }

    private async Task LoadAsync()
    {
        try
        {
            // Sorted newest first on the client by Timestamp, whatever order the server returns.
            activities = (await Admin.GetActivitiesAsync(query)).OrderByDescending(a => a.Timestamp).ToList();
        }
        catch (Exception ex)
        {
            // Clears the earlier results, so a failed reload shows no rows that belong to the old
            // filters.
            activities = [];
            await Toasts.ErrorAsync(L["Activities_LoadFailed"], UserFacingException.MessageFor(ex));
        }
    }
}
