using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Models;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Pages;

/// <summary>The profile's projects. They are part of the profile, so they load and save with it.</summary>
[Authorize]
[Route("/projekte")]
public partial class Projects : ComponentBase
{
    [Inject] private ToastService Toasts { get; set; } = null!;
    [Inject] private IProfileClient Profiles { get; set; } = null!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;

    private UserProfile? profile;
    private bool saving;

    /// <summary>The projects as last loaded or saved; only they are compared, as the rest of the profile is not edited here.</summary>
    private string? snapshot;

    private bool Dirty => profile is not null && snapshot != Snapshot(profile);

    private static string Snapshot(UserProfile p) => JsonSerializer.Serialize(p.Projects, FenneriaJson.Options);

    /// <summary>New projects start this month, as new career entries do in the profile editor.</summary>
    private static Project NewProject() => new() { Start = new DateOnly(DateTime.Today.Year, DateTime.Today.Month, 1) };

    private static string Join(List<string> items) => string.Join(", ", items);

    /// <summary>Commas and line breaks both separate entries; blanks are dropped.</summary>
    private static List<string> Split(string? text) =>
        (text ?? "").Split([',', '\n'], StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries).ToList();

    /// <summary>Intentionally empty: as an EventCallback of this page it re-renders the page, so the
    /// save bar follows projects added or removed in the list.</summary>
    private void Touch() { }

    protected override async Task OnInitializedAsync()
    {
        try { Load(await Profiles.GetProfileAsync()); }
        catch (Exception ex) { await Toasts.ErrorAsync(L["Projects_LoadFailed"], UserFacingException.MessageFor(ex)); }
    }

    private void Load(UserProfile loaded)
    {
        profile = loaded;
        snapshot = Snapshot(loaded);
    }

    /// <summary>Saves the whole profile, as the profile editor does; the server's copy (with ids for new projects) replaces the local one.</summary>
    private async Task SaveAsync()
    {
        saving = true;
        try
        {
            Load(await Profiles.SaveProfileAsync(profile!));
            await Toasts.SuccessAsync(L["Projects_Saved"]);
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["Projects_SaveFailed"], UserFacingException.MessageFor(ex));
        }
        finally { saving = false; }
    }
}
