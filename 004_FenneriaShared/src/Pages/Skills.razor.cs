/*
 * Blazor page, behind authorization, where the signed-in user manages the skills on their profile.
 * On start it loads the profile, the category list and the skill catalog concurrently. The user
 * can add a catalog skill, or propose a name that is not in the catalog under a chosen category,
 * and then change or remove entries through a modal dialog. Every change goes to the server first;
 * the local `skills` list is then patched with the returned entry, and `RefreshOptions` rebuilds
 * the picker sources. The render tree is built by hand, and `skills` being null is what keeps the
 * page in its loading state.
 */
namespace Fenneria.Shared.Pages;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Models;
using Fenneria.Shared.Components;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;

/// <summary>Skills — profile skills grouped by area and category, with catalog search and proposals.</summary>
[Authorize]
[Route("/skills")]
public partial class Skills : ComponentBase
{
    /// <summary>
    /// Services come from dependency injection; the `null!` initializers only satisfy nullability
    /// until the framework sets them.
    /// </summary>
    [Inject] ToastService Toasts { get; set; } = null!;
    [Inject] ISkillCatalogClient Catalog { get; set; } = null!;
    [Inject] IProfileClient Profiles { get; set; } = null!;
    [Inject] IStringLocalizer<AppStrings> L { get; set; } = null!;

    /// <summary>
    /// The full catalog as loaded. It grows on the client when a proposed skill comes back from the
    /// server, so `Match` finds that name on the next add.
    /// </summary>
    List<Skill> catalog = [];
    List<SkillCategory> categories = [];
    /// <summary>
    /// Stays null until `OnInitializedAsync` finishes, and the render shows `PageLoading` while it
    /// is null. After a failed load it becomes an empty list, never null.
    /// </summary>
    List<ProfileSkill>? skills;
    /// <summary>
    /// State of the top-skill switch in the add form; it is reset to false after a successful add.
    /// </summary>
    bool isTop;
    /// <summary>
    /// While the catalog is empty, such as during loading or after a failed load, the lead text is
    /// formatted with the fixed 400 instead of the catalog count.
    /// </summary>
    private string LeadText => L["Skills_Lead", catalog.Count > 0 ? catalog.Count : 400];
    string? note;
    // set by the category dropdown, used when proposing a skill that is not in the catalog yet
    int? newCategoryId;

    // the picker query and the 1–5 level rating (label/mapping helpers live in Fenneria.Domain.Labels)
    string query = "";
    /// <summary>
    /// Held as a double because `SfRating` binds doubles. It goes back to 3 after every successful
    /// add.
    /// </summary>
    double levelValue = 3;
    /// <summary>
    /// Reads 0 while `skills` is still null.
    /// </summary>
    int TopSkillCount => skills?.Count(s => s.IsTopSkill) ?? 0;
    /// <summary>
    /// The clamp runs before the cast, so the value is truncated inside the range. For example, 0
    /// becomes 1, 7 becomes 5 and 4.6 becomes 4.
    /// </summary>
    int level => (int)Math.Clamp(levelValue, 1, 5);

    /// <summary>
    /// A new dictionary is built on every read. `ToDictionary` throws if two categories share an
    /// Id.
    /// </summary>
    Dictionary<int, SkillCategory> CategoryById => categories.ToDictionary(c => c.Id);

    // autocomplete source: catalog skills not yet on the profile, grouped by their category label
    List<CatalogItem> AvailableItems = [];
    /// <summary>
    /// Source for the category dropdown that is shown only when a new skill is proposed; `Area` is
    /// the display label it groups by.
    /// </summary>
    List<CategoryOption> CategoryOptions = [];

    // exact match against the catalog (case-insensitive); null when the typed name is new
    Skill? Match => catalog.FirstOrDefault(s => string.Equals(s.Name, query?.Trim(), StringComparison.OrdinalIgnoreCase));
    /// <summary>
    /// A query that is empty or only whitespace is neither a match nor new, so `CanAdd` is false
    /// for it.
    /// </summary>
    bool IsNewSkill => !string.IsNullOrWhiteSpace(query) && Match is null;
    /// <summary>
    /// A catalog skill can be added as it is; a new name needs a category to be proposed under.
    /// </summary>
    bool CanAdd => Match is not null || IsNewSkill && newCategoryId is not null;

    /// <summary>
    /// Set for the duration of each server call; the add, save and remove buttons are disabled
    /// while it is true.
    /// </summary>
    bool busy;

    /// <summary>
    /// A shallow copy of the clicked entry. Level, note and top flag live on the copy, so dialog
    /// edits leave the list entry unchanged until a save replaces it. The `Skill` object is shared
    /// with the list entry, not copied.
    /// </summary>
    ProfileSkill? editing;
    /// <summary>
    /// Rating value for the dialog, kept apart from `editing.Level` until `SaveEditAsync` clamps
    /// and writes it.
    /// </summary>
    double editLevel;
    bool editVisible;

    /// <summary>
    /// Entries without a resolved category are left out. Areas are ordered by their enum key and
    /// categories by `SortOrder`. Within a category, top skills come first, then higher level, then
    /// name; for example, a top skill at level 2 comes before a normal one at level 5. Only the
    /// render branch where `skills` is non-null reads this.
    /// </summary>
    IEnumerable<AreaGroup> Groups =>
        skills!
            .Where(s => s.Skill?.Category is not null)
            .GroupBy(s => s.Skill!.Category!.Area)
            .OrderBy(a => a.Key)
            .Select(a => new AreaGroup(a.Key,
                a.GroupBy(s => s.Skill!.CategoryId)
                    .OrderBy(c => c.First().Skill!.Category!.SortOrder)
                    .Select(c => new CategoryGroup(c.First().Skill!.Category!.Name,
                        c.OrderByDescending(s => s.IsTopSkill).ThenByDescending(s => s.Level).ThenBy(s => s.Skill!.Name).ToList()))
                    .ToList()));

    /// <summary>
    /// All three requests start before the first await, so they run concurrently. The awaits then
    /// assign categories, catalog and profile in that order. If a later await throws, the earlier
    /// lists keep what they already received.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            var profileTask = Profiles.GetProfileAsync();
            var categoriesTask = Catalog.GetCategoriesAsync();
            var skillsTask = Catalog.GetSkillsAsync();
            categories = [.. await categoriesTask];
            catalog = [.. await skillsTask];
            skills = (await profileTask).Skills;
            // `AttachCategories` needs `categories` loaded, and `RefreshOptions` needs both
            // `skills` and `catalog`, so both run only after every await has finished.
            AttachCategories();
            RefreshOptions();
        }
        catch (Exception e)
        {
            // An empty list moves the page out of the loading state into the empty-state view.
            skills = [];
            await Toasts.ErrorAsync(L["Skills_LoadFailed"], UserFacingException.MessageFor(e));
        }
    }

    // old profile responses may omit the nested category; derive it from the cached catalog
    void AttachCategories()
    {
        // Only entries whose `Skill` is present but whose `Category` is missing are touched. An
        // unknown `CategoryId` leaves the category null, and `Groups` then skips that entry.
        foreach (var s in skills!.Where(s => s.Skill is not null && s.Skill.Category is null))
            s.Skill!.Category = CategoryById.GetValueOrDefault(s.Skill.CategoryId);
    }

    /// <summary>
    /// Must run after any change to `skills` or `catalog`, because neither picker source updates by
    /// itself.
    /// </summary>
    void RefreshOptions()
    {
        // Ownership is judged by catalog skill id, so a skill already on the profile never appears
        // in the picker.
        var owned = skills!.Select(s => s.SkillId).ToHashSet();
        // The group label is "Area · Category", or empty when the category is unknown. Sorting by
        // group and then by name keeps the autocomplete groups together and in order.
        AvailableItems = catalog.Where(s => !owned.Contains(s.Id))
            .Select(s => new CatalogItem(s.Id, s.Name, CategoryById.TryGetValue(s.CategoryId, out var c) ? c.Area.ToDisplay() + " · " + c.Name : "", s.CategoryId))
            .OrderBy(i => i.Group).ThenBy(i => i.Name)
            .ToList();
        CategoryOptions = categories.Select(c => new CategoryOption(c.Id, c.Name, c.Area.ToDisplay())).ToList();
    }

    /// <summary>
    /// A null value from the autocomplete is stored as an empty string, so `query.Trim()` elsewhere
    /// never sees null.
    /// </summary>
    void OnQueryChanged(ChangeEventArgs<string, CatalogItem> args)
        => query = args.Value ?? "";

    /// <summary>
    /// `Match` is read once into a local, so the request and the success message both use the state
    /// as it was at the click.
    /// </summary>
    async Task AddAsync()
    {
        busy = true;
        try
        {
            var match = Match;
            var isNew = match is null;
            // Exactly one path is sent: `SkillId` for a catalog match, or `NewSkillName` with
            // `CategoryId` for a proposal. The level goes through the clamped `level`.
            var added = await Profiles.AddSkillAsync(new AddSkillRequest
            {
                SkillId = match?.Id,
                NewSkillName = isNew ? query.Trim() : null,
                CategoryId = isNew ? newCategoryId : null,
                Level = level,
                IsTopSkill = isTop,
                Note = note
            });
            // A returned skill without a category gets one from the cached categories. It is added
            // to the catalog only if its id is not already there, which avoids duplicates when the
            // skill was already in the catalog.
            if (added.Skill is not null)
            {
                added.Skill.Category ??= CategoryById.GetValueOrDefault(added.Skill.CategoryId);
                if (catalog.All(s => s.Id != added.SkillId)) catalog.Add(added.Skill);
            }
            // replace an entry with the same id and show the returned one
            skills!.RemoveAll(s => s.Id == added.Id);
            skills!.Add(added);
            // Rebuilding after the list change drops the added skill from the picker. A newly
            // proposed catalog entry is also never offered, because it is now owned.
            RefreshOptions();
            await Toasts.SuccessAsync(isNew ? L["Skills_ProposedAndAdded"] : L["Skills_Added"], added.Skill?.Name);
            // The form is reset only on success; after a failure the typed values stay in place
            // for a retry.
            query = "";
            note = null;
            isTop = false;
            levelValue = 3;
            newCategoryId = null;
        }
        catch (Exception e)
        {
            await Toasts.ErrorAsync(L["Skills_AddFailed"], UserFacingException.MessageFor(e));
        }
        finally
        {
            busy = false;
        }
    }

    /// <summary>
    /// Opening the dialog copies the entry and seeds `editLevel`; nothing is sent until Save or
    /// Remove.
    /// </summary>
    void Edit(ProfileSkill s)
    {
        editing = new ProfileSkill
        {
            Id = s.Id, SkillId = s.SkillId, Skill = s.Skill, Level = s.Level, IsTopSkill = s.IsTopSkill,
            Note = s.Note, SortOrder = s.SortOrder, ProfileId = s.ProfileId
        };
        editLevel = s.Level;
        editVisible = true;
    }

    /// <summary>
    /// Does nothing without an entry being edited. On success it replaces the matching list entry
    /// in place, which keeps its position.
    /// </summary>
    async Task SaveEditAsync()
    {
        if (editing is null) return;
        busy = true;
        try
        {
            // Same clamping as `level`; for example, an `editLevel` of 5.9 is sent as 5.
            editing.Level = (int)Math.Clamp(editLevel, 1, 5);
            var category = editing.Skill?.Category;              // fallback when the response omits the category
            // A fresh object is sent with only the editable and identifying fields; `Skill` and
            // `ProfileId` are left out of the request.
            var saved = await Profiles.UpdateSkillAsync(new ProfileSkill
            {
                Id = editing.Id, SkillId = editing.SkillId, Level = editing.Level,
                IsTopSkill = editing.IsTopSkill, Note = editing.Note, SortOrder = editing.SortOrder
            });
            // The fallback order is: the category returned by the server, then the one the edited
            // entry already had, then a lookup by `CategoryId`.
            if (saved.Skill is not null) saved.Skill.Category ??= category ?? CategoryById.GetValueOrDefault(saved.Skill.CategoryId);
            // If no entry with that id is in the list, nothing is replaced, and the dialog still
            // closes.
            var i = skills!.FindIndex(s => s.Id == saved.Id);
            if (i >= 0) skills![i] = saved;
            editVisible = false;
            await Toasts.SuccessAsync(L["Common_Saved"], saved.Skill?.Name);
        }
        catch (Exception e)
        {
            await Toasts.ErrorAsync(L["Skills_SaveFailed"], UserFacingException.MessageFor(e));
        }
        finally
        {
            busy = false;
        }
    }

    /// <summary>
    /// Removes the edited entry on the server, then locally. `RefreshOptions` then puts that skill
    /// back into the picker.
    /// </summary>
    async Task RemoveAsync()
    {
        if (editing is null) return;
        busy = true;
        try
        {
            await Profiles.RemoveSkillAsync(editing.Id);
            skills!.RemoveAll(s => s.Id == editing.Id);
            RefreshOptions();
            editVisible = false;
            // `editing` is not cleared here, so its name is still available for the message.
            await Toasts.SuccessAsync(L["Skills_Removed"], editing.Skill?.Name);
        }
        catch (Exception e)
        {
            await Toasts.ErrorAsync(L["Skills_RemoveFailed"], UserFacingException.MessageFor(e));
        }
        finally
        {
            busy = false;
        }
    }

    /// <summary>
    /// Each sequence number is tied to a fixed place in this method; numbers inside loops repeat on
    /// every pass, which is what lets the diff match elements between renders. The dialog is
    /// emitted on every render, including while loading.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, L["Skills_PageTitle"].Value);
            title.AddMarkupContent(3, " – fenneria");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n");
        builder.OpenComponent<PageHeader>(5);
        builder.AddComponentParameter(6, "Eyebrow", L["Skills_PageTitle"].Value);
        builder.AddComponentParameter(7, "Title", L["Skills_Title"].Value);
        builder.AddComponentParameter(8, "Lead", LeadText);
        builder.CloseComponent();

        // Null means the initial load has not finished.
        if (skills is null)
        {
            builder.OpenComponent<PageLoading>(9);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "content");

            // add form
            builder.OpenElement(12, "section");
            builder.AddAttribute(13, "class", "card elevated card-overlap");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "card-header");
            builder.OpenElement(16, "h2");
            builder.AddContent(17, L["Skills_AddTitle"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n                ");
            builder.OpenElement(19, "span");
            builder.AddAttribute(20, "class", "muted small");
            // The count selects between the one and other resource keys; for example, 1 uses
            // `Skills_InProfile_One` and 0 or 2 use `Skills_InProfile_Other`.
            builder.AddContent(21, (skills.Count == 1 ? L["Skills_InProfile_One", skills.Count] : L["Skills_InProfile_Other", skills.Count]).Value);
            builder.AddMarkupContent(22, " · ");
            builder.AddContent(23, (TopSkillCount == 1 ? L["Skills_TopCount_One", TopSkillCount] : L["Skills_TopCount_Other", TopSkillCount]).Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n            ");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "form-grid");
            builder.AddAttribute(27, "style", "grid-template-columns:minmax(0,2fr) minmax(0,1fr)");

            // skill picker
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "field");
            builder.OpenElement(30, "label");
            builder.AddContent(31, L["Skills_SkillLabel"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(32, "\r\n                    ");
            // `AllowCustom` lets the user keep a typed name that is not in `AvailableItems`, and
            // that is how a new skill gets proposed. Items bind by `Name` and are grouped by the
            // "Area · Category" label.
            builder.OpenComponent<SfAutoComplete<string, CatalogItem>>(33);
            builder.AddComponentParameter(34, "DataSource", (IEnumerable<CatalogItem>)AvailableItems);
            builder.AddComponentParameter(35, "Placeholder", L["Skills_SkillPlaceholder"].Value);
            builder.AddComponentParameter(36, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.Contains);
            builder.AddComponentParameter(37, "MinLength", 1);
            builder.AddComponentParameter(38, "ShowPopupButton", true);
            builder.AddComponentParameter(39, "Highlight", true);
            builder.AddComponentParameter(40, "PopupHeight", "320px");
            builder.AddComponentParameter(41, "AllowCustom", true);
            builder.AddComponentParameter(42, "Value", query);
            // `query` is updated both through `ValueChanged` and through the `ValueChange` event
            // below, and both write the same field.
            builder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, v => query = v));
            builder.AddComponentParameter(44, "ValueExpression", (Expression<Func<string>>)(() => query));
            builder.AddAttribute(45, "ChildContent", (RenderFragment)(settings =>
            {
                settings.OpenComponent<AutoCompleteFieldSettings>(46);
                settings.AddComponentParameter(47, "Value", "Name");
                settings.AddComponentParameter(48, "GroupBy", "Group");
                settings.CloseComponent();
                settings.AddMarkupContent(49, "\r\n                        ");
                settings.OpenComponent<AutoCompleteEvents<string, CatalogItem>>(50);
                settings.AddComponentParameter(51, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, CatalogItem>>(this, OnQueryChanged));
                settings.CloseComponent();
            }));
            builder.CloseComponent();
            // Shown as soon as the trimmed query matches no catalog name, including a name that is
            // already on the profile.
            if (IsNewSkill)
            {
                builder.OpenElement(52, "div");
                builder.AddAttribute(53, "class", "help");
                builder.AddContent(54, L["Skills_NotInCatalog", query.Trim()].Value);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(55, "\r\n                ");

            // level
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "field");
            builder.OpenElement(58, "label");
            builder.AddContent(59, L["Skills_Level"].Value);
            builder.AddContent(60, ": ");
            builder.OpenElement(61, "span");
            builder.AddAttribute(62, "class", "muted");
            builder.AddContent(63, Labels.SkillLevel(level));
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(64, "\r\n                    ");
            builder.OpenComponent<SfRating>(65);
            builder.AddComponentParameter(66, "ItemsCount", 5);
            builder.AddComponentParameter(67, "ShowTooltip", false);
            builder.AddComponentParameter(68, "AllowReset", false);
            // `SfRating` takes a nullable double, so the value is cast.
            builder.AddComponentParameter(69, "Value", (double?)levelValue);
            builder.AddComponentParameter(70, "ValueChanged", EventCallback.Factory.Create<double>(this, v => levelValue = v));
            builder.CloseComponent();
            builder.CloseElement();

            // category for a proposed skill
            if (IsNewSkill)
            {
                builder.OpenElement(71, "div");
                builder.AddAttribute(72, "class", "field");
                builder.OpenElement(73, "label");
                builder.AddContent(74, L["Skills_ProposalCategory"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(75, "\r\n                        ");
                builder.OpenComponent<SfDropDownList<int?, CategoryOption>>(76);
                builder.AddComponentParameter(77, "DataSource", (IEnumerable<CategoryOption>)CategoryOptions);
                builder.AddComponentParameter(78, "Placeholder", L["Skills_CategoryPlaceholder"].Value);
                builder.AddComponentParameter(79, "AllowFiltering", true);
                builder.AddComponentParameter(80, "PopupHeight", "320px");
                builder.AddComponentParameter(81, "Value", newCategoryId);
                builder.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => newCategoryId = v));
                builder.AddComponentParameter(83, "ValueExpression", (Expression<Func<int?>>)(() => newCategoryId));
                builder.AddAttribute(84, "ChildContent", (RenderFragment)(settings =>
                {
                    settings.OpenComponent<DropDownListFieldSettings>(85);
                    settings.AddComponentParameter(86, "Value", "Id");
                    settings.AddComponentParameter(87, "Text", "Name");
                    settings.AddComponentParameter(88, "GroupBy", "Area");
                    settings.CloseComponent();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // note
            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "field");
            builder.OpenElement(91, "label");
            builder.AddContent(92, L["Skills_NoteOptional"].Value);
            builder.CloseElement();
            builder.AddMarkupContent(93, "\r\n                    ");
            builder.OpenComponent<SfTextBox>(94);
            builder.AddComponentParameter(95, "Placeholder", L["Skills_NotePlaceholder"].Value);
            builder.AddComponentParameter(96, "Value", note);
            builder.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<string>(this, v => note = v));
            // The null-forgiving operator only gives the binding expression the `string` type;
            // `note` itself can still be null.
            builder.AddComponentParameter(98, "ValueExpression", (Expression<Func<string>>)(() => note!));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(99, "\r\n                ");

            // top skill switch
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "field full");
            builder.OpenElement(102, "label");
            builder.AddAttribute(103, "class", "check");
            builder.OpenComponent<SfSwitch<bool>>(104);
            builder.AddComponentParameter(105, "Checked", isTop);
            builder.AddComponentParameter(106, "CheckedChanged", EventCallback.Factory.Create<bool>(this, v => isTop = v));
            builder.AddComponentParameter(107, "CheckedExpression", (Expression<Func<bool>>)(() => isTop));
            builder.CloseComponent();
            builder.AddContent(108, " ");
            builder.AddContent(109, L["Skills_TopSkillHighlight"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(110, "\r\n            ");

            builder.OpenElement(111, "div");
            builder.AddAttribute(112, "class", "row mt-16");
            builder.OpenComponent<SfButton>(113);
            builder.AddComponentParameter(114, "IsPrimary", true);
            // Disabled until `CanAdd` holds, and while any request is running.
            builder.AddComponentParameter(115, "Disabled", !CanAdd || busy);
            builder.AddComponentParameter(116, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddAsync));
            builder.AddAttribute(117, "ChildContent", (RenderFragment)(content =>
            {
                // The button label follows the same new-or-match test that `AddAsync` uses.
                content.AddContent(118, (IsNewSkill ? L["Skills_ProposeAndAdd"] : L["Common_Add"]).Value);
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // profile skills
            if (skills.Count == 0)
            {
                builder.OpenElement(119, "div");
                builder.AddAttribute(120, "class", "card mt-24");
                builder.OpenComponent<EmptyState>(121);
                builder.AddComponentParameter(122, "IconName", "tags");
                builder.AddComponentParameter(123, "Title", L["Skills_EmptyTitle"].Value);
                builder.AddComponentParameter(124, "Text", L["Skills_EmptyText"].Value);
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // `Groups` is a computed property, so the grouping is rebuilt on each render that
                // reaches this loop.
                foreach (var area in Groups)
                {
                    builder.OpenElement(125, "section");
                    builder.AddAttribute(126, "class", "card mt-24");
                    builder.OpenElement(127, "div");
                    builder.AddAttribute(128, "class", "card-header");
                    builder.OpenElement(129, "div");
                    builder.AddAttribute(130, "class", "section-label");
                    builder.AddContent(131, area.Area.ToDisplay());
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(132, "\r\n                    ");
                    builder.OpenElement(133, "div");
                    builder.AddAttribute(134, "class", "skill-groups");
                    foreach (var category in area.Categories)
                    {
                        builder.OpenElement(135, "div");
                        builder.AddAttribute(136, "class", "skill-group");
                        builder.OpenElement(137, "h3");
                        builder.OpenElement(138, "span");
                        builder.AddContent(139, category.Name);
                        builder.CloseElement();
                        builder.OpenElement(140, "span");
                        builder.AddAttribute(141, "class", "muted small");
                        builder.AddContent(142, category.Skills.Count);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(143, "\r\n                                ");
                        builder.OpenElement(144, "div");
                        builder.AddAttribute(145, "class", "skill-chips");
                        foreach (var skill in category.Skills)
                        {
                            // Entries whose catalog skill has status `Pending` get a "pending"
                            // class and a different tooltip.
                            var pending = skill.Skill?.Status == SkillStatus.Pending;
                            builder.OpenElement(146, "button");
                            builder.AddAttribute(147, "type", "button");
                            // Empty class parts leave extra spaces in the string, which does not
                            // affect how HTML reads the class list.
                            builder.AddAttribute(148, "class", "skill-chip " + (skill.IsTopSkill ? "top" : "") + " " + (pending ? "pending" : ""));
                            builder.AddAttribute(149, "title", pending ? L["Skills_LevelInReview", Labels.SkillLevel(skill.Level)].Value : Labels.SkillLevel(skill.Level));
                            // `skill` is a new variable on each pass of `foreach`, so each chip's
                            // handler opens its own entry.
                            builder.AddAttribute(150, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Edit(skill)));
                            builder.AddContent(151, skill.Skill?.Name);
                            builder.AddMarkupContent(152, "\r\n                                            ");
                            builder.OpenElement(153, "span");
                            builder.AddAttribute(154, "class", "level-dots");
                            // Five dots are drawn, and those up to the level are "on"; for
                            // example, level 3 gives on, on, on, off, off.
                            for (var i = 1; i <= 5; i++)
                            {
                                builder.OpenElement(155, "i");
                                builder.AddAttribute(156, "class", i <= skill.Level ? "on" : "");
                                builder.CloseElement();
                            }
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        // edit dialog
        builder.OpenComponent<SfDialog>(157);
        builder.AddComponentParameter(158, "IsModal", true);
        builder.AddComponentParameter(159, "Width", "440px");
        builder.AddComponentParameter(160, "ShowCloseIcon", true);
        builder.AddComponentParameter(161, "Header", editing?.Skill?.Name);
        builder.AddComponentParameter(162, "Visible", editVisible);
        builder.AddComponentParameter(163, "VisibleChanged", EventCallback.Factory.Create<bool>(this, v => editVisible = v));
        builder.AddAttribute(164, "ChildContent", (RenderFragment)(templates =>
        {
            templates.OpenComponent<DialogTemplates>(165);
            // `EditDialogContent` uses the sequence numbers 167–205, so the footer continues at
            // 206 to keep the numbers unique within this method.
            templates.AddAttribute(166, "Content", (RenderFragment)EditDialogContent);
            templates.AddAttribute(206, "FooterTemplate", (RenderFragment)(footer =>
            {
                footer.OpenElement(207, "button");
                footer.AddAttribute(208, "type", "button");
                footer.AddAttribute(209, "class", "btn btn-secondary btn-sm");
                footer.AddAttribute(210, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveAsync));
                // With a bool value, Blazor adds the `disabled` attribute when it is true and
                // omits it when false.
                footer.AddAttribute(211, "disabled", busy);
                footer.OpenComponent<Icon>(212);
                footer.AddComponentParameter(213, "Name", "trash");
                footer.AddComponentParameter(214, "Class", "sm");
                footer.CloseComponent();
                footer.AddContent(215, " ");
                footer.AddContent(216, L["Common_Remove"].Value);
                footer.CloseElement();
                footer.AddMarkupContent(217, "\r\n            <span class=\"spacer\"></span>\r\n            ");
                footer.OpenComponent<SfButton>(218);
                footer.AddComponentParameter(219, "IsPrimary", true);
                footer.AddComponentParameter(220, "Disabled", busy);
                footer.AddComponentParameter(221, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveEditAsync));
                footer.AddAttribute(222, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddContent(223, L["Common_Save"].Value);
                }));
                footer.CloseComponent();
            }));
            templates.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders nothing until an entry is being edited; every input here writes into the `editing`
    /// copy, not into the list.
    /// </summary>
    void EditDialogContent(RenderTreeBuilder builder)
    {
        if (editing is null) return;
        builder.OpenElement(167, "div");
        builder.AddAttribute(168, "class", "form-stack");
        if (editing.Skill?.Status == SkillStatus.Pending)
        {
            builder.OpenElement(169, "div");
            builder.AddAttribute(170, "class", "notice notice-warning");
            builder.AddContent(171, L["Skills_PendingNotice"].Value);
            builder.CloseElement();
        }
        builder.OpenElement(172, "div");
        builder.AddAttribute(173, "class", "field");
        builder.OpenElement(174, "label");
        builder.AddContent(175, L["Skills_Level"].Value);
        builder.AddContent(176, ": ");
        builder.OpenElement(177, "span");
        builder.AddAttribute(178, "class", "muted");
        // The label uses `editLevel` truncated but not clamped; clamping happens only in
        // `SaveEditAsync`.
        builder.AddContent(179, Labels.SkillLevel((int)editLevel));
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(180, "\r\n                        ");
        builder.OpenComponent<SfRating>(181);
        builder.AddComponentParameter(182, "ItemsCount", 5);
        builder.AddComponentParameter(183, "ShowTooltip", false);
        builder.AddComponentParameter(184, "AllowReset", false);
        builder.AddComponentParameter(185, "Value", (double?)editLevel);
        builder.AddComponentParameter(186, "ValueChanged", EventCallback.Factory.Create<double>(this, v => editLevel = v));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(187, "\r\n                    ");
        builder.OpenElement(188, "div");
        builder.AddAttribute(189, "class", "field");
        builder.OpenElement(190, "label");
        builder.AddContent(191, L["Skills_Note"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(192, "\r\n                        ");
        builder.OpenComponent<SfTextBox>(193);
        builder.AddComponentParameter(194, "Value", editing.Note);
        // Note and top-flag changes go straight into `editing` and reach the server only through
        // Save.
        builder.AddComponentParameter(195, "ValueChanged", EventCallback.Factory.Create<string>(this, v => editing!.Note = v));
        builder.AddComponentParameter(196, "ValueExpression", (Expression<Func<string>>)(() => editing!.Note!));
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(197, "\r\n                    ");
        builder.OpenElement(198, "label");
        builder.AddAttribute(199, "class", "check");
        builder.OpenComponent<SfSwitch<bool>>(200);
        builder.AddComponentParameter(201, "Checked", editing.IsTopSkill);
        builder.AddComponentParameter(202, "CheckedChanged", EventCallback.Factory.Create<bool>(this, v => editing!.IsTopSkill = v));
        builder.AddComponentParameter(203, "CheckedExpression", (Expression<Func<bool>>)(() => editing!.IsTopSkill));
        builder.CloseComponent();
        builder.AddContent(204, " ");
        builder.AddContent(205, L["Skills_TopSkill"].Value);
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// View-model records: picker items, dropdown options, and the area and category grouping built
    /// by `Groups`.
    /// </summary>
    sealed record CatalogItem(int Id, string Name, string Group, int CategoryId);
    sealed record CategoryOption(int Id, string Name, string Area);
    sealed record CategoryGroup(string Name, List<ProfileSkill> Skills);
    sealed record AreaGroup(SkillArea Area, List<CategoryGroup> Categories);
}
