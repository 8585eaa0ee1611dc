/*
 * Loads the signed-in user's profile through the profile client and lets the user edit it across
 * five tabs built by hand in the render tree. It writes the profile back when the user saves.
 * Edits go straight into the loaded UserProfile object. List groups are also held per section in a
 * dictionary and flattened back into profile.ListGroups before a save. Unsaved changes are found
 * by comparing a JSON snapshot taken after each load or save with a fresh one computed on every
 * render. The render helpers at the bottom wrap each fragment in a region, so the sequence numbers
 * inside them can restart at 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Components;
using Fenneria.Shared.Services;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;

namespace Fenneria.Shared.Pages;

/// <summary>
/// Page 03 – the master record: personal data, photo, summary texts, key facts, core
/// competences, career/education/certifications/languages, list sections, and the PDF layout switches.
/// </summary>
[Authorize]
[Route("/profil")]
public class ProfileEditor : ComponentBase
{
    [Inject] private ToastService Toasts { get; set; } = null!;
    [Inject] private IProfileClient Profiles { get; set; } = null!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;

    /// <summary>
    /// Resource keys for the suggested language levels. LanguageLevels resolves them to display
    /// strings on first use, and the language combo box offers them in this order.
    /// </summary>
    private static readonly string[] LanguageLevelKeys =
    [
        "Profile_LevelNative", "Profile_LevelBusinessFluent", "Profile_LevelFluent",
        "Profile_LevelVeryGood", "Profile_LevelGood", "Profile_LevelBasic",
    ];

    /// <summary>
    /// Format string for full-date pickers: the birth date and certification dates. Career and
    /// education pickers use a fixed month/year format instead.
    /// </summary>
    private static string DateFormat => Texts.Get("Format_Date");

    /// <summary>
    /// These localized labels serve both as dropdown items and as the values compared in FactKind
    /// and SetFactKind. The three must stay distinct, or switching kinds would pick the wrong
    /// branch.
    /// </summary>
    private string KindSince => L["Profile_FactKindSince"];
    private string KindProjects => L["Profile_FactKindProjects"];
    private string KindFixed => L["Profile_FactFixedValue"];

    private string[]? factKinds;

    /// <summary>
    /// Built once per component instance on first access, then reused on every render of the
    /// key-fact dropdowns.
    /// </summary>
    private string[] FactKinds => factKinds ??= [KindSince, KindProjects, KindFixed];

    private string[]? languageLevels;

    /// <summary>
    /// Same lazy caching as FactKinds. Each resource key is resolved to its plain string so the
    /// combo box gets a string array.
    /// </summary>
    private string[] LanguageLevels => languageLevels ??= LanguageLevelKeys.Select(key => L[key].Value).ToArray();

    /// <summary>
    /// Per-section working lists that the list-section editors bind to directly. They are the
    /// source from which profile.ListGroups is rebuilt before snapshotting and saving.
    /// </summary>
    private readonly Dictionary<ListSection, List<ProfileListGroup>> lists = new();

    /// <summary>
    /// Null until the first successful load. While it is null, BuildPage shows only the header and
    /// a loading indicator.
    /// </summary>
    private UserProfile? profile;
    /// <summary>
    /// Index of the selected tab, kept across re-renders through the tab's SelectedItemChanged
    /// callback. The indices follow the AddTab order in BuildPage.
    /// </summary>
    private int tab;
    /// <summary>
    /// True while a save is in flight. It disables both the save and discard buttons and switches
    /// the save label.
    /// </summary>
    private bool saving;

    /// <summary>
    /// Snapshot after the last load or save. The profile carries the photo as raw bytes, which would
    /// bloat every keystroke-time serialisation – so the photo is set aside for the snapshot only and
    /// its presence folded in as a hash.
    /// </summary>
    private string? snapshot;

    /// <summary>
    /// Recomputed on each access by serialising the whole profile again. A null profile never
    /// counts as dirty, so nothing is flagged before loading.
    /// </summary>
    private bool dirty => profile is not null && snapshot != Snapshot(profile);

    /// <summary>First of the current month, the default when a career or education entry is added.</summary>
    private static DateOnly FirstOfMonth
    {
        get
        {
            // Only year and month are kept. Any day of the current month maps to day 1, matching
            // the month-only pickers used for career and education.
            DateTime today = DateTime.Today;
            return new DateOnly(today.Year, today.Month, 1);
        }
    }

    /// <summary>
    /// Builds a data URI from the raw bytes. It assumes Photo is non-null, which the caller
    /// guarantees by checking hasPhoto first. A missing content type falls back to image/jpeg.
    /// </summary>
    private string PhotoUrl =>
        "data:" + (profile!.PhotoContentType ?? "image/jpeg") + ";base64," +
        Convert.ToBase64String(profile.Photo!);

    /// <summary>
    /// Runs once when the component starts. If loading fails, profile stays null and the page keeps
    /// showing the loading state under the error toast.
    /// </summary>
    protected override Task OnInitializedAsync() => ReloadAsync();

    private async Task ReloadAsync()
    {
        // Also wired to the discard button. A failed reload is reported as a toast and leaves the
        // current profile and any edits untouched, because Load is never reached.
        try { Load(await Profiles.GetProfileAsync()); }
        catch (Exception ex) { await Toasts.ErrorAsync(L["Profile_LoadFailed"], UserFacingException.MessageFor(ex)); }
    }

    /// <summary>
    /// Replaces the working profile, regroups its list groups per section, and takes the clean
    /// snapshot. Both the initial load and every successful save go through here.
    /// </summary>
    private void Load(UserProfile loaded)
    {
        profile = loaded;

        lists.Clear();
        // Every enum value gets an entry, even an empty one, so ListFor and the lists tab never
        // hit a missing key.
        foreach (ListSection section in Enum.GetValues<ListSection>())
        {
            // OrderBy is stable, so groups with equal SortOrder keep their server order within a
            // section.
            lists[section] = loaded.ListGroups
                .Where(g => g.Section == section)
                .OrderBy(g => g.SortOrder)
                .ToList();
        }

        // The flat list is rebuilt before the snapshot so that the grouped, sorted order becomes
        // the clean baseline. Later flattenings in SyncList and SaveAsync produce the same order,
        // so reordering alone is not reported as a change.
        profile.ListGroups = lists.Values.SelectMany(l => l).ToList();
        snapshot = Snapshot(loaded);
    }

    /// <summary>
    /// Safe once Load has run, because Load fills every section. The lists tab is only rendered
    /// when profile is non-null.
    /// </summary>
    private List<ProfileListGroup> ListFor(ListSection section) => lists[section];

    /// <summary>
    /// Rebuilds the flat <see cref="ProfileListGroup"/> list from the section dictionary so the
    /// next save sees exactly what is on screen. Called on every edit of a list.
    /// </summary>
    private void SyncList(ListSection section)
    {
        // Flattens all sections, not only the one passed in, in the same dictionary order Load
        // used.
        profile!.ListGroups = lists.Values.SelectMany(l => l).ToList();
        Touch();
    }

    private void Touch()
    {
        // No automatic persistence: the dirty marker in the save bar reacts on its own through
        // the snapshot comparison, without an explicit notification.
    }

    /// <summary>
    /// Produces the comparison string behind dirty. The result is JSON of the profile without photo
    /// bytes, plus a hex SHA-256 of the photo when one is present.
    /// </summary>
    private static string Snapshot(UserProfile p)
    {
        // The passed profile is mutated briefly: Photo is nulled for serialisation. The finally
        // block puts it back even if serialisation throws.
        byte[]? photo = p.Photo;
        p.Photo = null;
        try
        {
            string json = JsonSerializer.Serialize(p, FenneriaJson.Options);
            // Adding, replacing or removing a photo changes the suffix, so it marks the page dirty
            // without the bytes themselves entering the JSON. Example: removing a photo drops the
            // 64-character hash, and the strings differ.
            return photo is null ? json : json + Convert.ToHexString(SHA256.HashData(photo));
        }
        finally { p.Photo = photo; }
    }

    /// <summary>Counts shown next to the summary inputs (character count for the target sizes).</summary>
    private string LengthHint(string? text, string one, string other)
    {
        // A null text counts as 0, which selects the "other" plural form, the same as any count
        // other than 1.
        int count = text?.Length ?? 0;
        // The indexer's extra argument formats the count into the chosen localized string.
        return L[count == 1 ? one : other, count];
    }

    private string VisibleProjectCount()
    {
        // Counts only projects marked visible, so a fact set to count projects shows what would
        // appear, not the total.
        int count = profile!.Projects.Count(p => p.IsVisible);
        return L[count == 1 ? "Profile_ProjectCount_One" : "Profile_ProjectCount_Other", count];
    }

    /// <summary>
    /// The precedence is counting projects, then a set SinceYear, then a fixed value. The item
    /// template branches in the same order.
    /// </summary>
    private string FactKind(KeyFact fact) => fact.CountProjects
        ? KindProjects
        : fact.SinceYear is not null ? KindSince : KindFixed;

    private void SetFactKind(KeyFact fact, string kind)
    {
        // Only choosing the projects label sets CountProjects. Every other choice clears it.
        fact.CountProjects = kind == KindProjects;
        // Choosing "since" keeps an existing year or defaults to the current year minus five. Any
        // other kind nulls the year, so switching away and back restarts at the default. The fixed
        // Value text is left as it was in every case.
        fact.SinceYear = kind == KindSince ? fact.SinceYear ?? DateTime.Today.Year - 5 : null;
        Touch();
    }

    private async Task PhotoSelectedAsync(InputFileChangeEventArgs e)
    {
        try
        {
            IBrowserFile file = e.File;
            // Checks the content type reported for the file and rejects anything but JPEG and PNG.
            // A rejected file leaves the current photo unchanged.
            if (file.ContentType is not ("image/jpeg" or "image/png"))
            {
                await Toasts.ErrorAsync(L["Profile_PhotoFormatTitle"], L["Profile_PhotoFormatText"]);
                return;
            }

            // The limit is 2,097,152 bytes. Reading a larger file throws IOException, which is
            // handled below with the too-large message.
            await using Stream stream = file.OpenReadStream(maxAllowedSize: 2 * 1024 * 1024);
            using MemoryStream memory = new();
            // The whole file is buffered in memory first, so the profile only changes after the
            // read has fully succeeded.
            await stream.CopyToAsync(memory);

            profile!.Photo = memory.ToArray();
            profile.PhotoContentType = file.ContentType;
            Touch();
        }
        catch (IOException)
        {
            // Only IOException is caught here. Other exceptions from the file read propagate to
            // the caller.
            await Toasts.ErrorAsync(L["Profile_PhotoTooLargeTitle"], L["Profile_PhotoTooLargeText"]);
        }
    }

    private void RemovePhoto()
    {
        // Both fields are cleared together, so no content type is left behind without a photo.
        profile!.Photo = null;
        profile.PhotoContentType = null;
        Touch();
    }

    private async Task SaveAsync()
    {
        // The save button exists only once a profile is loaded, but this guard also covers a call
        // made before loading.
        if (profile is null) return;
        saving = true;
        try
        {
            // One last sync in case a field saved independently of the list buttons.
            profile.ListGroups = lists.Values.SelectMany(l => l).ToList();

            // Load swaps in the object returned by the server and resets the snapshot, so the page
            // is clean after success. On failure the local edits and the dirty state remain.
            Load(await Profiles.SaveProfileAsync(profile));
            await Toasts.SuccessAsync(L["Profile_SavedToast"]);
        }
        catch (Exception ex)
        {
            await Toasts.ErrorAsync(L["Profile_SaveFailed"], UserFacingException.MessageFor(ex));
        }
        finally { saving = false; }
    }

    /// <summary>
    /// Sequence numbers are fixed literals, and Blazor's diff relies on them staying stable for
    /// each position in this method.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, L["Nav_Profile"]);
            title.AddMarkupContent(3, " – fenneria");
        }));
        builder.CloseComponent();

        // The whole editor body renders inside the feature gate as its child content. Only the
        // page title is outside it.
        builder.OpenComponent<FeatureGate>(4);
        builder.AddComponentParameter(5, "Feature", AppFeature.ProfileEditor);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)BuildPage);
        builder.CloseComponent();
    }

    private void BuildPage(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Eyebrow", L["Nav_Profile"].Value);
        // While loading, the title falls back to a localized placeholder instead of the user's
        // name.
        builder.AddComponentParameter(2, "Title", profile is null ? L["Profile_TitleFallback"].Value : profile.FullName);
        builder.AddComponentParameter(3, "Lead", L["Profile_Lead"].Value);
        builder.AddAttribute(4, "Actions", (RenderFragment)(actions =>
        {
            AddLinkButton(actions, 5, "btn btn-on-dark", "projekte", "briefcase", L["Nav_Projects"]);
            actions.AddContent(6, " ");
            AddLinkButton(actions, 7, "btn btn-on-dark", "skills", "tags", L["Nav_Skills"]);
            actions.AddContent(8, " ");
            AddLinkButton(actions, 9, "btn btn-light", "export", "download", L["Profile_ExportButton"]);
        }));
        builder.CloseComponent();

        // The header with its navigation buttons is rendered before this check, so it stays
        // visible while loading.
        if (profile is null)
        {
            builder.OpenComponent<PageLoading>(10);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "content");
        builder.OpenElement(13, "section");
        builder.AddAttribute(14, "class", "card elevated card-overlap");

        builder.OpenComponent<SfTab>(15);
        builder.AddComponentParameter(16, "CssClass", "profile-tabs");
        builder.AddComponentParameter(17, "OverflowMode", Syncfusion.Blazor.Navigations.OverflowMode.Scrollable);
        builder.AddComponentParameter(18, "SelectedItem", tab);
        // The selected tab is written back to the tab field so it survives re-renders, including
        // the one after a save.
        builder.AddComponentParameter(19, "SelectedItemChanged", EventCallback.Factory.Create<int>(this, value => tab = value));
        builder.AddAttribute(20, "ChildContent", (RenderFragment)(tabs =>
        {
            tabs.OpenComponent<TabItems>(21);
            tabs.AddAttribute(22, "ChildContent", (RenderFragment)(items =>
            {
                // The call order defines the tab indices: 0 is person, 1 summary, 2 career, 3 list
                // sections and 4 layout.
                AddTab(items, 23, L["Profile_TabPerson"], BuildPersonTab);
                AddTab(items, 24, L["Profile_TabSummary"], BuildSummaryTab);
                AddTab(items, 25, L["Profile_TabCareer"], BuildCareerTab);
                AddTab(items, 26, L["Profile_TabServices"], BuildListsTab);
                AddTab(items, 27, L["Profile_TabLayout"], BuildLayoutTab);
            }));
            tabs.CloseComponent();
        }));
        builder.CloseComponent();

        // Read once per render so the label, its CSS class and the discard button agree, and the
        // profile is serialised only once per render.
        bool isDirty = dirty;
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "save-bar");
        builder.OpenElement(30, "span");
        builder.AddAttribute(31, "class", "state " + (isDirty ? "dirty" : ""));
        // A clean page shows a completeness percentage instead of the unsaved marker.
        builder.AddContent(32, isDirty ? L["Common_Unsaved"] : L["Profile_SavedComplete", ProfileCompleteness.Percent(profile)]);
        builder.CloseElement();
        builder.OpenElement(33, "button");
        builder.AddAttribute(34, "type", "button");
        builder.AddAttribute(35, "class", "btn btn-secondary btn-sm");
        // Discard is only available when there is something to discard and no save is running.
        builder.AddAttribute(36, "disabled", !isDirty || saving);
        // Discarding re-fetches the profile from the server rather than restoring the local
        // snapshot.
        builder.AddAttribute(37, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ReloadAsync));
        builder.AddContent(38, L["Profile_Discard"]);
        builder.CloseElement();
        builder.OpenComponent<SfButton>(39);
        builder.AddComponentParameter(40, "IsPrimary", true);
        // Save is disabled only while a save runs, not when the page is clean.
        builder.AddComponentParameter(41, "Disabled", saving);
        builder.AddComponentParameter(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(content =>
            content.AddContent(44, saving ? L["Common_Saving"] : L["Common_Save"])));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildPersonTab(RenderTreeBuilder builder)
    {
        UserProfile p = profile!;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mt-24");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "row");
        builder.AddAttribute(4, "style", "gap:24px;align-items:center");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "avatar lg");
        // An empty byte array is treated like no photo, so the initials show instead of a broken
        // image.
        bool hasPhoto = p.Photo is { Length: > 0 };
        if (hasPhoto)
        {
            builder.OpenElement(7, "img");
            builder.AddAttribute(8, "src", PhotoUrl);
            builder.AddAttribute(9, "alt", L["Profile_Photo"].Value);
            builder.CloseElement();
        }
        else
        {
            builder.AddContent(10, p.Initials);
        }
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "stack");
        builder.AddAttribute(13, "style", "gap:8px");
        builder.OpenElement(14, "label");
        builder.AddAttribute(15, "class", "btn btn-secondary btn-sm");
        builder.AddAttribute(16, "style", "cursor:pointer");
        AddIcon(builder, 17, "plus");
        builder.AddContent(18, " ");
        builder.AddContent(19, L["Profile_PhotoChoose"]);
        // The file input is hidden inside the label, so clicking the label opens the file dialog.
        // The accept filter only narrows the dialog, and PhotoSelectedAsync checks the type again.
        builder.OpenComponent<InputFile>(20);
        builder.AddComponentParameter(21, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, PhotoSelectedAsync));
        builder.AddComponentParameter(22, "accept", "image/jpeg,image/png");
        builder.AddComponentParameter(23, "style", "display:none");
        builder.CloseComponent();
        builder.CloseElement();
        if (hasPhoto)
        {
            builder.OpenElement(24, "button");
            builder.AddAttribute(25, "type", "button");
            builder.AddAttribute(26, "class", "btn-tertiary");
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemovePhoto));
            AddIcon(builder, 28, "trash");
            builder.AddContent(29, " ");
            builder.AddContent(30, L["Profile_PhotoRemove"]);
            builder.CloseElement();
        }
        AddTextDiv(builder, 31, "help muted small", L["Profile_PhotoHint"], "span");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "form-grid mt-24");
        // Each field binds through a setter lambda that writes straight into the profile object.
        // The edit becomes visible to the dirty check on the next render.
        AddField(builder, 34, "field", L["Profile_FirstName"] + " *",
            TextBox(p.FirstName, v => p.FirstName = v, () => p.FirstName));
        AddField(builder, 35, "field", L["Profile_LastName"] + " *",
            TextBox(p.LastName, v => p.LastName = v, () => p.LastName));
        AddField(builder, 36, "field full", L["Profile_Headline"],
            TextBox(p.Headline, v => p.Headline = v, () => p.Headline, L["Profile_HeadlinePlaceholder"]));
        AddField(builder, 37, "field full", L["Profile_Subtitle"],
            TextBox(p.Subtitle, v => p.Subtitle = v, () => p.Subtitle, L["Profile_SubtitlePlaceholder"]));
        AddField(builder, 38, "field", L["Profile_Street"],
            TextBox(p.Street, v => p.Street = v, () => p.Street));
        // Postal code and city share one labelled cell. A fixed-width box is followed by a
        // flexible one, and wrapping is disabled.
        AddField(builder, 39, "field", L["Profile_PostalCodeCity"], address =>
        {
            address.OpenElement(0, "div");
            address.AddAttribute(1, "class", "row");
            address.AddAttribute(2, "style", "flex-wrap:nowrap");
            address.OpenElement(3, "div");
            address.AddAttribute(4, "style", "width:110px");
            address.AddContent(5, TextBox(p.PostalCode, v => p.PostalCode = v, () => p.PostalCode));
            address.CloseElement();
            address.OpenElement(6, "div");
            address.AddAttribute(7, "style", "flex:1");
            address.AddContent(8, TextBox(p.City, v => p.City = v, () => p.City));
            address.CloseElement();
            address.CloseElement();
        });
        AddField(builder, 40, "field", L["Profile_Country"],
            TextBox(p.Country, v => p.Country = v, () => p.Country));
        AddField(builder, 41, "field", L["Profile_BirthDate"],
            DatePicker<DateOnly?>(p.BirthDate, v => p.BirthDate = v, () => p.BirthDate, DateFormat, showClearButton: true));
        AddField(builder, 42, "field", L["Profile_Phone"],
            TextBox(p.Phone, v => p.Phone = v, () => p.Phone, type: InputType.Tel));
        AddField(builder, 43, "field", L["Common_Email"],
            TextBox(p.Email, v => p.Email = v, () => p.Email, type: InputType.Email));
        AddField(builder, 44, "field", L["Profile_Website"],
            TextBox(p.Website, v => p.Website = v, () => p.Website));
        AddField(builder, 45, "field", "LinkedIn",
            TextBox(p.LinkedInUrl, v => p.LinkedInUrl = v, () => p.LinkedInUrl, "https://www.linkedin.com/in/…"));
        AddField(builder, 46, "field", "XING",
            TextBox(p.XingUrl, v => p.XingUrl = v, () => p.XingUrl, "https://www.xing.com/profile/…"));
        AddField(builder, 47, "field", "GitHub",
            TextBox(p.GitHubUrl, v => p.GitHubUrl = v, () => p.GitHubUrl));

        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "field full");
        // The switches store display preferences on the profile. The address and birth date values
        // themselves are not affected.
        AddCheck<SfSwitch<bool>>(builder, 50, "check", p.ShowAddress, v => p.ShowAddress = v, () => p.ShowAddress, L["Profile_ShowAddress"]);
        AddCheck<SfSwitch<bool>>(builder, 51, "check mt-8", p.ShowBirthDate, v => p.ShowBirthDate = v, () => p.ShowBirthDate, L["Profile_ShowBirthDate"]);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    private void BuildSummaryTab(RenderTreeBuilder builder)
    {
        UserProfile p = profile!;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-stack mt-24");

        AddField(builder, 2, "field", L["Profile_Summary"], summary =>
        {
            summary.AddContent(0, TextArea(p.Summary, v => p.Summary = v, () => p.Summary, 7, resizable: true));
            // The hint is recomputed on each render, so it follows the text as it changes.
            AddTextDiv(summary, 1, "help", LengthHint(p.Summary, "Profile_SummaryLength_One", "Profile_SummaryLength_Other"));
        });
        AddField(builder, 3, "field", L["Profile_ShortSummary"], shortSummary =>
        {
            shortSummary.AddContent(0, TextArea(p.ShortSummary, v => p.ShortSummary = v, () => p.ShortSummary, 3,
                resizable: true, placeholder: L["Profile_ShortSummaryPlaceholder"]));
            AddTextDiv(shortSummary, 1, "help", LengthHint(p.ShortSummary, "Profile_ShortSummaryLength_One", "Profile_ShortSummaryLength_Other"));
        });

        AddTextDiv(builder, 4, "section-label small mt-16", L["Profile_KeyFacts"]);
        builder.OpenComponent<EditableList<KeyFact>>(5);
        builder.AddComponentParameter(6, "Items", p.KeyFacts);
        builder.AddComponentParameter(7, "AddLabel", L["Profile_AddKeyFact"].Value);
        builder.AddComponentParameter(8, "Sortable", true);
        // Touch does nothing itself. Because the callback is created with this component as
        // receiver, invoking it still re-renders the page, which updates the dirty marker.
        builder.AddComponentParameter(9, "OnChanged", EventCallback.Factory.Create(this, Touch));
        // Moving a row writes positions back into SortOrder, so the saved order follows the
        // screen.
        builder.AddComponentParameter(10, "SetSortOrder", (Action<KeyFact, int>)((k, o) => k.SortOrder = o));
        // New key facts start in the "since" kind with the current year minus five, matching the
        // default in SetFactKind.
        builder.AddComponentParameter(11, "NewItem", (Func<KeyFact>)(() => new KeyFact { SinceYear = DateTime.Today.Year - 5 }));
        builder.AddComponentParameter(12, "ItemTemplate", (RenderFragment<KeyFact>)(fact => item =>
        {
            item.OpenElement(0, "div");
            item.AddAttribute(1, "class", "form-grid form-grid-3");
            AddField(item, 2, "field", L["Profile_FactLabel"],
                TextBox(fact.Label, v => fact.Label = v, () => fact.Label, L["Profile_FactLabelPlaceholder"]));
            AddField(item, 3, "field", L["Profile_FactValue"], kind =>
            {
                kind.OpenComponent<SfDropDownList<string, string>>(0);
                // The dropdown's value is the localized kind label. SetFactKind maps it back onto
                // CountProjects and SinceYear.
                kind.AddComponentParameter(1, "DataSource", FactKinds);
                kind.AddComponentParameter(2, "Value", FactKind(fact));
                kind.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, v => SetFactKind(fact, v)));
                kind.CloseComponent();
            });

            item.OpenElement(4, "div");
            item.AddAttribute(5, "class", "field");
            // These branches follow FactKind's precedence, so the third column always matches the
            // kind shown in the dropdown.
            if (fact.CountProjects)
            {
                item.OpenElement(6, "label");
                item.AddContent(7, L["Profile_FactCount"]);
                item.CloseElement();
                // For a counting fact the value is not editable. It shows the live count of
                // visible projects.
                AddTextDiv(item, 8, "muted mt-8", VisibleProjectCount());
            }
            else if (fact.SinceYear is not null)
            {
                item.OpenElement(9, "label");
                item.AddContent(10, L["Profile_FactSinceYear"]);
                item.CloseElement();
                item.OpenComponent<SfNumericTextBox<int?>>(11);
                // Year input is limited to 1950 through 2100 and shown without separators or spin
                // buttons.
                item.AddComponentParameter(12, "Min", (int?)1950);
                item.AddComponentParameter(13, "Max", (int?)2100);
                item.AddComponentParameter(14, "Format", "0");
                item.AddComponentParameter(15, "ShowSpinButton", false);
                item.AddComponentParameter(16, "Value", fact.SinceYear);
                item.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => fact.SinceYear = v));
                item.AddComponentParameter(18, "ValueExpression", (Expression<Func<int?>>)(() => fact.SinceYear));
                item.CloseComponent();
            }
            else
            {
                item.OpenElement(19, "label");
                item.AddContent(20, L["Profile_FactFixedValue"]);
                item.CloseElement();
                // Fallback kind: the fact shows its free-text Value as entered.
                item.AddContent(21, TextBox(fact.Value, v => fact.Value = v, () => fact.Value));
            }
            item.CloseElement();
            item.CloseElement();
        }));
        builder.CloseComponent();

        AddTextDiv(builder, 13, "section-label small mt-16", L["Profile_CoreCompetences"]);
        builder.OpenComponent<EditableList<CoreCompetence>>(14);
        builder.AddComponentParameter(15, "Items", p.CoreCompetences);
        builder.AddComponentParameter(16, "AddLabel", L["Profile_AddCoreCompetence"].Value);
        builder.AddComponentParameter(17, "Sortable", true);
        builder.AddComponentParameter(18, "OnChanged", EventCallback.Factory.Create(this, Touch));
        builder.AddComponentParameter(19, "SetSortOrder", (Action<CoreCompetence, int>)((c, o) => c.SortOrder = o));
        builder.AddComponentParameter(20, "ItemTemplate", (RenderFragment<CoreCompetence>)(competence => item =>
        {
            item.OpenElement(0, "div");
            item.AddAttribute(1, "class", "form-grid");
            AddField(item, 2, "field", L["Profile_FieldTitle"],
                TextBox(competence.Title, v => competence.Title = v, () => competence.Title));
            AddField(item, 3, "field", L["Profile_FieldDescription"],
                TextBox(competence.Description, v => competence.Description = v, () => competence.Description));
            item.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildCareerTab(RenderTreeBuilder builder)
    {
        UserProfile p = profile!;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-stack mt-24");

        AddTextDiv(builder, 2, "section-label small", L["Profile_Career"]);
        builder.OpenComponent<EditableList<CareerEntry>>(3);
        builder.AddComponentParameter(4, "Items", p.CareerEntries);
        builder.AddComponentParameter(5, "AddLabel", L["Profile_AddCareerEntry"].Value);
        builder.AddComponentParameter(6, "OnChanged", EventCallback.Factory.Create(this, Touch));
        // New career entries start this month and are marked ongoing, so their end date picker
        // starts disabled.
        builder.AddComponentParameter(7, "NewItem", (Func<CareerEntry>)(() => new CareerEntry { Start = FirstOfMonth, IsOngoing = true }));
        builder.AddComponentParameter(8, "ItemTemplate", (RenderFragment<CareerEntry>)(entry => item =>
        {
            item.OpenElement(0, "div");
            item.AddAttribute(1, "class", "form-grid");
            AddField(item, 2, "field", L["Profile_Start"],
                DatePicker<DateOnly>(entry.Start, v => entry.Start = v, () => entry.Start, "MM/yyyy", monthOnly: true));
            // The end picker is disabled while the entry is ongoing, but any previously chosen End
            // value is kept, not cleared.
            AddField(item, 3, "field", L["Profile_End"],
                DatePicker<DateOnly?>(entry.End, v => entry.End = v, () => entry.End, "MM/yyyy",
                    monthOnly: true, showClearButton: true, enabled: !entry.IsOngoing));
            AddField(item, 4, "field full", L["Profile_FieldTitle"],
                TextBox(entry.Title, v => entry.Title = v, () => entry.Title));
            AddField(item, 5, "field full", L["Profile_FieldDescription"],
                TextBox(entry.Description, v => entry.Description = v, () => entry.Description));
            item.OpenElement(6, "div");
            item.AddAttribute(7, "class", "field full row");
            AddCheck<SfCheckBox<bool>>(item, 8, "check", entry.IsOngoing, v => entry.IsOngoing = v, () => entry.IsOngoing, L["Profile_Ongoing"]);
            AddCheck<SfCheckBox<bool>>(item, 9, "check", entry.YearOnly, v => entry.YearOnly = v, () => entry.YearOnly, L["Profile_YearOnly"]);
            item.CloseElement();
            item.CloseElement();
        }));
        builder.CloseComponent();

        AddTextDiv(builder, 9, "section-label small mt-16", L["Profile_Education"]);
        builder.OpenComponent<EditableList<EducationEntry>>(10);
        builder.AddComponentParameter(11, "Items", p.Educations);
        builder.AddComponentParameter(12, "AddLabel", L["Profile_AddEducation"].Value);
        builder.AddComponentParameter(13, "OnChanged", EventCallback.Factory.Create(this, Touch));
        // No Sortable or SetSortOrder parameter is passed for education entries, so their order is
        // whatever the list holds. New entries are not marked ongoing.
        builder.AddComponentParameter(14, "NewItem", (Func<EducationEntry>)(() => new EducationEntry { Start = FirstOfMonth }));
        builder.AddComponentParameter(15, "ItemTemplate", (RenderFragment<EducationEntry>)(education => item =>
        {
            item.OpenElement(0, "div");
            item.AddAttribute(1, "class", "form-grid");
            AddField(item, 2, "field", L["Profile_Start"],
                DatePicker<DateOnly>(education.Start, v => education.Start = v, () => education.Start, "MM/yyyy", monthOnly: true));
            AddField(item, 3, "field", L["Profile_End"],
                DatePicker<DateOnly?>(education.End, v => education.End = v, () => education.End, "MM/yyyy",
                    monthOnly: true, showClearButton: true));
            AddField(item, 4, "field full", L["Profile_Degree"],
                TextBox(education.Degree, v => education.Degree = v, () => education.Degree));
            AddField(item, 5, "field full", L["Profile_FieldDescription"],
                TextArea(education.Description, v => education.Description = v, () => education.Description, 2));
            item.CloseElement();
        }));
        builder.CloseComponent();

        AddTextDiv(builder, 16, "section-label small mt-16", L["Profile_Certifications"]);
        builder.OpenComponent<EditableList<Certification>>(17);
        builder.AddComponentParameter(18, "Items", p.Certifications);
        builder.AddComponentParameter(19, "AddLabel", L["Profile_AddCertification"].Value);
        builder.AddComponentParameter(20, "OnChanged", EventCallback.Factory.Create(this, Touch));
        // New certifications default to today's date. The picker uses the full-date format rather
        // than month only.
        builder.AddComponentParameter(21, "NewItem", (Func<Certification>)(() => new Certification { Date = DateOnly.FromDateTime(DateTime.Today) }));
        builder.AddComponentParameter(22, "ItemTemplate", (RenderFragment<Certification>)(certification => item =>
        {
            item.OpenElement(0, "div");
            item.AddAttribute(1, "class", "form-grid form-grid-3");
            AddField(item, 2, "field", L["Profile_Date"],
                DatePicker<DateOnly>(certification.Date, v => certification.Date = v, () => certification.Date, DateFormat));
            AddField(item, 3, "field", L["Profile_CertificationName"],
                TextBox(certification.Name, v => certification.Name = v, () => certification.Name));
            AddField(item, 4, "field", L["Profile_Issuer"],
                TextBox(certification.Issuer, v => certification.Issuer = v, () => certification.Issuer));
            item.CloseElement();
        }));
        builder.CloseComponent();

        AddTextDiv(builder, 23, "section-label small mt-16", L["Profile_Languages"]);
        builder.OpenComponent<EditableList<ProfileLanguage>>(24);
        builder.AddComponentParameter(25, "Items", p.Languages);
        builder.AddComponentParameter(26, "AddLabel", L["Profile_AddLanguage"].Value);
        builder.AddComponentParameter(27, "Sortable", true);
        builder.AddComponentParameter(28, "OnChanged", EventCallback.Factory.Create(this, Touch));
        builder.AddComponentParameter(29, "SetSortOrder", (Action<ProfileLanguage, int>)((l, o) => l.SortOrder = o));
        builder.AddComponentParameter(30, "ItemTemplate", (RenderFragment<ProfileLanguage>)(language => item =>
        {
            item.OpenElement(0, "div");
            item.AddAttribute(1, "class", "form-grid");
            AddField(item, 2, "field", L["Profile_Language"],
                TextBox(language.Name, v => language.Name = v, () => language.Name));
            AddField(item, 3, "field", L["Profile_LanguageLevel"], level =>
            {
                level.OpenComponent<SfComboBox<string, string>>(0);
                level.AddComponentParameter(1, "DataSource", LanguageLevels);
                // Custom values are allowed, so a level can be any free text, not just one of the
                // six suggested ones.
                level.AddComponentParameter(2, "AllowCustom", true);
                level.AddComponentParameter(3, "Value", language.Level);
                level.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, v => language.Level = v));
                level.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => language.Level));
                level.CloseComponent();
            });
            item.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
    }

    private void BuildListsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-stack mt-24");

        builder.OpenElement(2, "p");
        builder.AddAttribute(3, "class", "muted mb-0");
        builder.AddContent(4, L["Profile_ListsIntro"]);
        builder.AddContent(5, " ");
        builder.AddContent(6, L["Profile_ListsTechPrefix"]);
        builder.AddContent(7, " ");
        builder.OpenElement(8, "a");
        builder.AddAttribute(9, "href", "skills");
        builder.AddContent(10, L["Nav_Skills"]);
        builder.CloseElement();
        builder.AddContent(11, L["Profile_ListsTechSuffix"]);
        builder.CloseElement();

        // One editor per section in enum order, the same order Load used to build the dictionary.
        foreach (ListSection listSection in Enum.GetValues<ListSection>())
        {
            AddTextDiv(builder, 12, "section-label small mt-16", Labels.ToDisplay(listSection));
            builder.OpenComponent<EditableList<ProfileListGroup>>(13);
            builder.AddComponentParameter(14, "Items", ListFor(listSection));
            builder.AddComponentParameter(15, "AddLabel", L["Profile_AddRow"].Value);
            builder.AddComponentParameter(16, "Sortable", true);
            // The foreach variable is fresh on each iteration, so every callback and template
            // closes over its own section.
            builder.AddComponentParameter(17, "OnChanged", EventCallback.Factory.Create(this, () => SyncList(listSection)));
            builder.AddComponentParameter(18, "SetSortOrder", (Action<ProfileListGroup, int>)((g, o) => g.SortOrder = o));
            // New rows are tagged with their section so that after saving, Load files them back
            // under the same section. They default to bullet display.
            builder.AddComponentParameter(19, "NewItem", (Func<ProfileListGroup>)(() => new ProfileListGroup { Section = listSection, AsBullets = true }));
            builder.AddComponentParameter(20, "ItemTemplate", (RenderFragment<ProfileListGroup>)(group => item =>
            {
                item.OpenElement(0, "div");
                item.AddAttribute(1, "class", "form-grid");
                AddField(item, 2, "field", L["Profile_FieldTitle"],
                    TextBox(group.Title, v => group.Title = v, () => group.Title,
                        listSection == ListSection.FurtherKnowledge ? L["Profile_RowNoTitlePlaceholder"] : L["Profile_RowTitlePlaceholder"]));
                AddField(item, 3, "field", L["Profile_RowDisplay"], display =>
                    AddCheck<SfSwitch<bool>>(display, 0, "check mt-8", group.AsBullets, v => group.AsBullets = v, () => group.AsBullets, L["Profile_RowAsBullets"]));
                AddField(item, 4, "field full", L["Profile_RowItems"],
                    TextArea(group.Items, v => group.Items = v, () => group.Items, 4, resizable: true));
                // Only these two sections expose SortOrder as a number. Elsewhere, the move buttons
                // set it through SetSortOrder in steps of 10, leaving gaps for this field's step of 5.
                if (listSection is ListSection.Industries or ListSection.Services)
                {
                    AddField(item, 5, "field", L["Profile_RowPosition"], position =>
                    {
                        position.OpenComponent<SfNumericTextBox<int>>(0);
                        position.AddComponentParameter(1, "Format", "0");
                        position.AddComponentParameter(2, "Step", 5);
                        position.AddComponentParameter(3, "Value", group.SortOrder);
                        position.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<int>(this, v => group.SortOrder = v));
                        position.AddComponentParameter(5, "ValueExpression", (Expression<Func<int>>)(() => group.SortOrder));
                        position.CloseComponent();
                        AddTextDiv(position, 6, "help", L["Profile_RowPositionHint"]);
                    });
                }
                item.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    private void BuildLayoutTab(RenderTreeBuilder builder)
    {
        UserProfile p = profile!;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-grid mt-24");
        // The placeholder is only an example shown in an empty field. It is never stored.
        AddField(builder, 2, "field", L["Profile_CompanyName"],
            TextBox(p.CompanyName, v => p.CompanyName = v, () => p.CompanyName, "valsarex GmbH"));
        AddField(builder, 3, "field", L["Profile_CompactBefore"], compact =>
        {
            compact.OpenComponent<SfNumericTextBox<int?>>(0);
            compact.AddComponentParameter(1, "Format", "0");
            // The year is limited to 1980 through 2100 and is nullable. An empty box stores null.
            compact.AddComponentParameter(2, "Min", (int?)1980);
            compact.AddComponentParameter(3, "Max", (int?)2100);
            compact.AddComponentParameter(4, "Placeholder", L["Profile_CompactBeforePlaceholder"].Value);
            compact.AddComponentParameter(5, "ShowSpinButton", false);
            compact.AddComponentParameter(6, "Value", p.CompactProjectsBeforeYear);
            compact.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => p.CompactProjectsBeforeYear = v));
            compact.AddComponentParameter(8, "ValueExpression", (Expression<Func<int?>>)(() => p.CompactProjectsBeforeYear));
            compact.CloseComponent();
            AddTextDiv(compact, 9, "help", L["Profile_CompactBeforeHint"]);
        });
        AddField(builder, 4, "field full", L["Profile_ProjectsFootnote"],
            TextBox(p.ProjectsFootnote, v => p.ProjectsFootnote = v, () => p.ProjectsFootnote, L["Profile_ProjectsFootnotePlaceholder"]));
        builder.CloseElement();
    }

    /// <summary>
    /// The region lets the inner sequence numbers start at 0 on every call. Each tab then only
    /// needs its own outer sequence number.
    /// </summary>
    private static void AddTab(RenderTreeBuilder builder, int sequence, string header, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<TabItem>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.OpenComponent<TabHeader>(2);
            title.AddComponentParameter(3, "Text", header);
            title.CloseComponent();
        }));
        // The body is passed as a fragment, so the tab control decides when to render it.
        builder.AddAttribute(4, "ContentTemplate", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Every icon built here gets the small size class.
    /// </summary>
    private static void AddIcon(RenderTreeBuilder builder, int sequence, string name)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Components.Icon>(0);
        builder.AddComponentParameter(1, "Name", name);
        builder.AddComponentParameter(2, "Class", "sm");
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The href is passed as given. The callers use relative paths such as "skills".
    /// </summary>
    private static void AddLinkButton(RenderTreeBuilder builder, int sequence, string cssClass, string href, string icon, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", cssClass);
        builder.AddAttribute(2, "href", href);
        AddIcon(builder, 3, icon);
        builder.AddContent(4, " ");
        builder.AddContent(5, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// The element name defaults to div. The photo hint passes span instead.
    /// </summary>
    private static void AddTextDiv(RenderTreeBuilder builder, int sequence, string cssClass, string text, string element = "div")
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, element);
        builder.AddAttribute(1, "class", cssClass);
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders a label followed by the supplied input fragment inside one div with the given class.
    /// The label text is plain content, not bound to the input by id.
    /// </summary>
    private static void AddField(RenderTreeBuilder builder, int sequence, string cssClass, string label, RenderFragment input)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", cssClass);
        builder.OpenElement(2, "label");
        builder.AddContent(3, label);
        builder.CloseElement();
        builder.AddContent(4, input);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Shared by SfSwitch and SfCheckBox. Whatever component is passed must accept Checked,
    /// CheckedChanged and CheckedExpression parameters, because those names are set here.
    /// </summary>
    private void AddCheck<TComponent>(RenderTreeBuilder builder, int sequence, string cssClass, bool value,
        Action<bool> set, Expression<Func<bool>> expression, string text)
        where TComponent : IComponent
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", cssClass);
        builder.OpenComponent<TComponent>(2);
        builder.AddComponentParameter(3, "Checked", value);
        builder.AddComponentParameter(4, "CheckedChanged", EventCallback.Factory.Create<bool>(this, set));
        builder.AddComponentParameter(5, "CheckedExpression", expression);
        builder.CloseComponent();
        builder.AddContent(6, " ");
        builder.AddContent(7, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Returns a fragment that captures the current value. Fragments are rebuilt on every render,
    /// so the value stays current.
    /// </summary>
    private RenderFragment TextBox(string? value, Action<string> set, Expression<Func<string>> expression,
        string? placeholder = null, InputType? type = null) => builder =>
    {
        builder.OpenComponent<SfTextBox>(0);
        // Optional parameters keep fixed sequence numbers, so omitting one leaves the numbering of
        // the rest unchanged for the diff.
        if (type is not null) builder.AddComponentParameter(1, "Type", type.Value);
        if (placeholder is not null) builder.AddComponentParameter(2, "Placeholder", placeholder);
        builder.AddComponentParameter(3, "Value", value);
        builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, set));
        builder.AddComponentParameter(5, "ValueExpression", expression);
        builder.CloseComponent();
    };

    private RenderFragment TextArea(string? value, Action<string> set, Expression<Func<string>> expression,
        int rows, bool resizable = false, string? placeholder = null) => builder =>
    {
        builder.OpenComponent<SfTextArea>(0);
        builder.AddComponentParameter(1, "RowCount", rows);
        // Only vertical resizing is enabled, and only when requested. Otherwise the component
        // default applies.
        if (resizable) builder.AddComponentParameter(2, "ResizeMode", Resize.Vertical);
        if (placeholder is not null) builder.AddComponentParameter(3, "Placeholder", placeholder);
        builder.AddComponentParameter(4, "Value", value);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, set));
        builder.AddComponentParameter(6, "ValueExpression", expression);
        builder.CloseComponent();
    };

    /// <summary>
    /// Generic so one helper serves both required DateOnly and clearable DateOnly? fields.
    /// </summary>
    private RenderFragment DatePicker<TValue>(TValue value, Action<TValue> set, Expression<Func<TValue>> expression,
        string format, bool monthOnly = false, bool showClearButton = false, bool? enabled = null) => builder =>
    {
        builder.OpenComponent<SfDatePicker<TValue>>(0);
        if (monthOnly)
        {
            // Starting and stopping at the year view makes the calendar pick a month rather than a
            // day.
            builder.AddComponentParameter(1, "Start", CalendarView.Year);
            builder.AddComponentParameter(2, "Depth", CalendarView.Year);
        }
        builder.AddComponentParameter(3, "Format", format);
        // Enabled is sent only when given, leaving the component default in all other cases.
        // Career end dates use it to lock the field while ongoing.
        if (enabled is not null) builder.AddComponentParameter(4, "Enabled", enabled.Value);
        if (showClearButton) builder.AddComponentParameter(5, "ShowClearButton", true);
        builder.AddComponentParameter(6, "Value", value);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<TValue>(this, set));
        builder.AddComponentParameter(8, "ValueExpression", expression);
        builder.CloseComponent();
    };
}
