/*
 * Admin page for listing, editing and creating user accounts through IAdminClient, with every
 * outcome shown as a toast. OnInitializedAsync loads the list once. OpenEdit and OpenCreate fill
 * the dialog state that SaveEditAsync and CreateAsync then send. Both send methods set the shared
 * busy flag while the call runs, and on success they swap users for a new list. Errors are caught
 * and shown rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Formatting;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Pages.Admin;

[Authorize(Roles = "Admin")]
[Route("/admin/benutzer")]
public partial class Users : ComponentBase
{
    [Inject] private ToastService Toasts { get; set; } = null!;
    [Inject] private IAdminClient Admin { get; set; } = null!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;

    private List<AdminUser>? users;

    // Edit dialog state.
    private AdminUserUpdate? editing;
    private string? editingEmail;
    private bool editVisible;

    // Create dialog state.
    private CreateUserRequest create = new();
    private bool createVisible;
    private string? generatedPassword;

    private bool busy;

    private string AdminCount
    {
        get
        {
            var administrators = users?.Count(u => u.IsAdmin) ?? 0;
            // Exactly one admin selects the singular key; 0 or 3 select the other. The count is
            // passed as the format argument, and a list that has not loaded yet counts as 0.
            return L[administrators == 1 ? "Users_Admins_One" : "Users_Admins_Other", administrators];
        }
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var list = await Admin.GetUsersAsync();
            users = list.ToList();
        }
        catch (Exception ex)
        {
            // A failed load still leaves a non-null list, so the users! dereferences in the save
            // methods do not meet null.
            users = new List<AdminUser>();
            await Toasts.ErrorAsync(L["Users_LoadFailed"], UserFacingException.MessageFor(ex));
        }
    }

    private void OpenEdit(AdminUser user)
    {
        // Copies the fields into a separate object, so dialog edits leave the listed user
        // untouched until a save succeeds.
        editing = new AdminUserUpdate
        {
            Id = user.Id,
            DisplayName = user.DisplayName,
            IsAdmin = user.IsAdmin,
            IsActive = user.IsActive,
        };
        editingEmail = user.Email;
        editVisible = true;
    }

    private async Task SaveEditAsync()
    {
        busy = true;
        try
        {
            try
            {
                var saved = await Admin.UpdateUserAsync(editing!);
                // If the saved id is not in the list (index -1), no entry is replaced.
                var index = users!.FindIndex(u => u.Id == saved.Id);
                if (index >= 0) users[index] = saved;
                // users now points to a new list instance, as it does after CreateAsync's
                // collection expression.
                users = users.ToList();
                // The dialog closes only on success; after an error it stays open with the edits
                // kept.
                editVisible = false;
                await Toasts.SuccessAsync(L["Users_Saved"], saved.DisplayName);
            }
            catch (Exception ex)
            {
                await Toasts.ErrorAsync(L["Users_SaveFailed"], UserFacingException.MessageFor(ex));
            }
        }
        finally
        {
            // Clears busy even if a toast call throws.
            busy = false;
        }
    }

    private void OpenCreate()
    {
        create = new CreateUserRequest();
        generatedPassword = null;
        createVisible = true;
    }

    private async Task CreateAsync()
    {
        busy = true;
        try
        {
            try
            {
                var result = await Admin.CreateUserAsync(create);
                // Builds a new list with the created user appended; users! assumes the load has
                // already run.
                users = [.. users!, result.User];
                await Toasts.SuccessAsync(L["Users_Created"], result.User.Email);
                if (result.GeneratedPassword is not null)
                {
                    // Show the password exactly once so the caller can hand it over.
                    generatedPassword = result.GeneratedPassword;
                }
                else
                {
                    // Without a generated password there is nothing to show, so the dialog closes;
                    // otherwise it stays open to display it.
                    createVisible = false;
                }
            }
            catch (Exception ex)
            {
                await Toasts.ErrorAsync(L["Users_CreateFailed"], UserFacingException.MessageFor(ex));
            }
        }
        finally
        {
            busy = false;
        }
    }
}
