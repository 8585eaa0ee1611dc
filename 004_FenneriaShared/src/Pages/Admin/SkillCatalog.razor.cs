/*
 * Admin page for the skill catalogue. It loads the categories and all skills, with pending
 * proposals first, and keeps both lists in memory while the admin changes statuses, edits or
 * deletes a skill, or adds a category. Each server call sets busy while it runs, swaps the
 * server's answer into the local list and reports the outcome with a toast. Edits work on a copy
 * held in editing, so the grid row stays unchanged until a save succeeds. A new category starts as
 * a fresh object with the first area preselected.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Models;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Pages.Admin;

/// <summary>The shared skill catalogue: review user proposals, correct names and categories, add categories.</summary>
[Authorize(Roles = "Admin")]
[Route("/admin/skills")]
public partial class SkillCatalog : ComponentBase
{
    [Inject] private ToastService Toasts { get; set; } = null!;
    [Inject] private IAdminClient Admin { get; set; } = null!;
    [Inject] private ISkillCatalogClient Catalog { get; set; } = null!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;

    /// <summary>
    /// Null until loading ends; a failed load sets an empty list instead.
    /// </summary>
    private List<SkillInfo>? skills;
    /// <summary>
    /// Stays empty when the category fetch throws.
    /// </summary>
    private List<SkillCategory> categories = new();

    // Edit dialog state.
    private SkillInfo? editing;
    private bool editVisible;

    // Category dialog state.
    private SkillCategory category = new();
    private bool categoryVisible;

    /// <summary>
    /// Set for the duration of each server call; every finally clears it, whether the call
    /// succeeded or threw.
    /// </summary>
    private bool busy;

    private sealed record CategoryOption(int Id, string Name, string Area);
    private sealed record AreaOption(SkillArea Area, string Text);

    /// <summary>
    /// Rebuilt from categories on each read, so a category added by SaveCategoryAsync appears in
    /// the picker at once.
    /// </summary>
    private List<CategoryOption> CategoryOptions =>
        categories.Select(c => new CategoryOption(c.Id, c.Name, c.Area.ToDisplay())).ToList();

    /// <summary>
    /// Built once per component from every SkillArea value in declaration order; OpenCategory reads
    /// its first entry.
    /// </summary>
    private readonly AreaOption[] Areas = Enum.GetValues<SkillArea>()
        .Select(a => new AreaOption(a, a.ToDisplay()))
        .ToArray();

    /// <summary>
    /// Approved and Pending get their own style names; any other status falls to "neutral".
    /// </summary>
    private static string StatusClass(SkillStatus status) => status switch
    {
        SkillStatus.Approved => "success",
        SkillStatus.Pending => "warning",
        _ => "neutral",
    };

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Categories load before skills, so if the skill call throws, categories keeps what it
            // got. OrderBy on a bool sorts false before true, which puts pending skills first, and
            // it is stable, so the server's order holds within each group.
            categories = (await Catalog.GetCategoriesAsync()).ToList();
            // Open proposals first: the dashboard's pending card leads here to review them.
            skills = (await Admin.GetSkillsAsync()).OrderBy(s => s.Status != SkillStatus.Pending).ToList();
        }
        catch (Exception ex)
        {
            skills = new List<SkillInfo>();
            await Toasts.ErrorAsync(L["SkillCatalog_LoadFailed"], UserFacingException.MessageFor(ex));
        }
    }

    /// <summary>Swaps the saved skill into the list; a new list gives the grid a changed DataSource.</summary>
    private void Replace(SkillInfo saved) =>
        skills = skills!.Select(s => s.Id == saved.Id ? saved : s).ToList();

    private async Task SetStatusAsync(SkillInfo skill, SkillStatus status)
    {
        busy = true;
        try
        {
            Replace(await Admin.SetSkillStatusAsync(skill.Id, status));
            // The toast title key is built from the status name, e.g. Approved gives
            // "SkillCatalog_Status_Approved", so each status a button can set needs its own
            // resource entry.
            await Toasts.SuccessAsync(L[$"SkillCatalog_Status_{status}"], skill.Name);
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["SkillCatalog_SaveFailed"], UserFacingException.MessageFor(ex));
        }
        finally { busy = false; }
    }

    private void OpenEdit(SkillInfo skill)
    {
        // A field-by-field copy, so typing in the dialog changes only the copy; the grid row keeps
        // its values until SaveEditAsync swaps in the server's result, and closing without saving
        // needs no undo.
        editing = new SkillInfo
        {
            Id = skill.Id,
            CategoryId = skill.CategoryId,
            Name = skill.Name,
            CategoryName = skill.CategoryName,
            Area = skill.Area,
            Status = skill.Status,
            UsageCount = skill.UsageCount,
            CreatedBy = skill.CreatedBy,
            CreatedAt = skill.CreatedAt,
        };
        editVisible = true;
    }

    private async Task SaveEditAsync()
    {
        busy = true;
        try
        {
            var saved = await Admin.SaveSkillAsync(editing!);
            // The list takes the server's returned skill rather than the edited copy.
            Replace(saved);
            // The dialog closes only on success; after a failure it stays open with the edits
            // intact.
            editVisible = false;
            await Toasts.SuccessAsync(L["SkillCatalog_Saved"], saved.Name);
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["SkillCatalog_SaveFailed"], UserFacingException.MessageFor(ex));
        }
        finally { busy = false; }
    }

    private async Task DeleteAsync()
    {
        busy = true;
        try
        {
            await Admin.DeleteSkillAsync(editing!.Id);
            // Removes the row locally by id instead of reloading. editing stays set, so the toast
            // below can still use its name.
            skills = skills!.Where(s => s.Id != editing.Id).ToList();
            editVisible = false;
            await Toasts.SuccessAsync(L["SkillCatalog_Deleted"], editing.Name);
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["SkillCatalog_DeleteFailed"], UserFacingException.MessageFor(ex));
        }
        finally { busy = false; }
    }

    private void OpenCategory()
    {
        // SkillArea has no member 0, so the picker starts on the first area.
        category = new SkillCategory { Area = Areas[0].Area };
        categoryVisible = true;
    }

    private async Task SaveCategoryAsync()
    {
        busy = true;
        try
        {
            // The server's copy carries the new id, which the category picker needs.
            var saved = await Admin.SaveCategoryAsync(category);
            // Appends by building a new list, which CategoryOptions then picks up on its next
            // read.
            categories = [.. categories, saved];
            // After a failure the dialog stays open, so the entered category is not lost.
            categoryVisible = false;
            await Toasts.SuccessAsync(L["SkillCatalog_CategoryAdded"], saved.Name);
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["SkillCatalog_SaveFailed"], UserFacingException.MessageFor(ex));
        }
        finally { busy = false; }
    }
}
