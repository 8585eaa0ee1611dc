/*
 * The signed-in user's home page, built in code from one UserHome snapshot fetched from
 * IProfileClient. Until that snapshot arrives, only the title, the page header and a loading
 * placeholder render. After it arrives, the page shows profile completeness, availability, four
 * action tiles, key figures and a list of recent activities. The two export tiles call
 * ExportAsync, which sets the shared busy flag so those buttons stay disabled until the export,
 * the file save and the toast have finished.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Shared.Localization;
using Fenneria.Domain.Api;
using Fenneria.Domain.Formatting;
using Fenneria.Shared.Components;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Pages;

/// <summary>
/// Marks the page as needing an authorized user; the route attribute below serves it at the site
/// root.
/// </summary>
[Authorize]
[Route("/")]
public class Home : ComponentBase {
    /// <summary>
    /// Injected services are assigned by the framework before OnInitializedAsync runs, so the null!
    /// initializers only silence nullability warnings and are never read.
    /// </summary>
    [Inject] private NavigationManager Navigation { get; set; } = null!;
    [Inject] private ToastService Toasts { get; set; } = null!;
    [Inject] private IFileService Files { get; set; } = null!;
    [Inject] private IAppEnvironment Environment { get; set; } = null!;
    [Inject] private IProfileClient Profiles { get; set; } = null!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = null!;

    /// <summary>
    /// Null until OnInitializedAsync finishes. BuildRenderTree uses a null value to show the
    /// loading state, and every section after the header reads it without further null checks.
    /// </summary>
    private UserHome? home;
    /// <summary>
    /// True while an export is running; it feeds the disabled attribute of both export buttons but
    /// not the link tiles.
    /// </summary>
    private bool busy;
    /// <summary>
    /// The edit-profile link is rendered only when FeatureAccess.IsMobile reports the current
    /// platform as not mobile.
    /// </summary>
    private bool FullFeatured => !FeatureAccess.IsMobile(Environment.Platform);
    /// <summary>
    /// Reads the format pattern from the localized resources and applies it to local time in the
    /// current culture, so each language can choose its own date layout.
    /// </summary>
    private string DateText => DateTime.Now.ToString(L["Home_DateFormat"].Value, System.Globalization.CultureInfo.CurrentCulture);

    /// <summary>
    /// Builds the hint for the skills stat card. The singular or plural key is chosen by
    /// TopSkillCount, and a pending count is appended only when it is positive. For example, 3 top
    /// skills and 2 pending give the "Other" text, a comma, then the pending text; 1 top skill and
    /// 0 pending give only the "One" text.
    /// </summary>
    private string SkillsHint {
        get {
            // Returns an empty hint before the data is loaded, although the stat cards are only
            // rendered after that point.
            if (home is null) return "";
            var top = home.TopSkillCount == 1 ? L["Home_TopSkills_One", home.TopSkillCount] : L["Home_TopSkills_Other", home.TopSkillCount];
            return home.PendingSkillCount > 0 ? $"{top}, {L["Home_SkillsPending", home.PendingSkillCount]}" : top;
        }
    }

    /// <summary>
    /// Renders the whole page by hand. Sequence numbers must stay constant and increase in source
    /// order, because the diff matches frames by these numbers between renders. A frame added
    /// inside a loop or branch must get a new number rather than reuse one from elsewhere.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => {
            title.AddContent(2, L["Home_PageTitle"].Value);
            // A fixed suffix is appended after the localized page title, so only the first part
            // changes with the language.
            title.AddMarkupContent(3, " – fenneria");
        }));
        builder.CloseComponent();
        // Whitespace markup frames like this one only mirror template formatting and do not affect
        // layout logic.
        builder.AddMarkupContent(4, "\r\n\r\n");

        // The header is rendered before the null check, so it already shows during loading. The
        // greeting then uses an empty display name, and the actions fragment leaves out the badge.
        builder.OpenComponent<PageHeader>(5);
        builder.AddComponentParameter(6, "Eyebrow", DateText);
        builder.AddComponentParameter(7, "Title", L["Home_Greeting", home?.DisplayName ?? string.Empty].Value);
        builder.AddComponentParameter(8, "Lead", L["Home_Lead"].Value);
        builder.AddAttribute(9, "Actions", (RenderFragment)(actions => {
            // Inside the fragment the badge is guarded separately, because the fragment runs even
            // while home is still null.
            if (home is not null) {
                actions.OpenComponent<AvailabilityBadge>(10);
                actions.AddComponentParameter(11, "AvailableFrom", home.Availability.AvailableFrom);
                actions.CloseComponent();
            }
        }));
        builder.CloseComponent();

        // The first render happens before GetHomeAsync completes, so the page stops here with a
        // loading placeholder. When loading ends, whether it succeeded or failed, home is set and
        // the component renders again.
        if (home is null) {
            builder.OpenComponent<PageLoading>(12);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "content");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "grid grid-12 card-overlap");

        builder.OpenElement(17, "section");
        builder.AddAttribute(18, "class", "card elevated span-4");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "section-label small");
        builder.AddContent(21, L["Home_SectionProfile"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(22, "\r\n                ");
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "row mt-16");
        builder.AddAttribute(25, "style", "gap:24px;align-items:center");
        builder.OpenComponent<CompletenessRing>(26);
        // Completeness is cast to double, so the boxed value passed as the Percent parameter has
        // that type.
        builder.AddComponentParameter(27, "Percent", (double)home.Completeness);
        builder.AddComponentParameter(28, "Size", 140);
        builder.CloseComponent();
        builder.AddMarkupContent(29, "\r\n                    ");
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "stack");
        builder.AddAttribute(32, "style", "gap:8px;flex:1;min-width:160px");
        builder.OpenElement(33, "div");
        builder.OpenElement(34, "b");
        builder.AddAttribute(35, "class", "stat-value");
        builder.AddAttribute(36, "style", "font-size:26px");
        builder.AddContent(37, home.SkillCount);
        builder.CloseElement();
        builder.AddContent(38, " ");
        builder.OpenElement(39, "span");
        builder.AddAttribute(40, "class", "muted");
        builder.AddContent(41, L["Home_Skills"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(42, "\r\n                        ");
        builder.OpenElement(43, "div");
        builder.OpenElement(44, "b");
        builder.AddAttribute(45, "class", "stat-value");
        builder.AddAttribute(46, "style", "font-size:26px");
        builder.AddContent(47, home.ProjectCount);
        builder.CloseElement();
        builder.AddContent(48, " ");
        builder.OpenElement(49, "span");
        builder.AddAttribute(50, "class", "muted");
        builder.AddContent(51, L["Home_Projects"].Value);
        builder.CloseElement();
        builder.CloseElement();
        // The "last edited" line appears only when the profile has an update time.
        if (home.ProfileUpdatedAt is { } profileUpdated) {
            builder.OpenElement(52, "div");
            builder.AddAttribute(53, "class", "small muted");
            builder.AddContent(54, L["Home_LastEdited", UiFormat.Relative(profileUpdated)].Value);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        // When items are missing, at most the first four are listed; for example, six missing
        // items show only four. An empty list shows the success notice instead.
        if (home.MissingItems.Count > 0) {
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "mt-16 small");
            builder.OpenElement(57, "b");
            builder.AddContent(58, L["Home_StillMissing"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(59, "\r\n                    ");
            builder.OpenElement(60, "ul");
            builder.AddAttribute(61, "class", "missing-list small");
            foreach (var item in home.MissingItems.Take(4)) {
                builder.OpenElement(62, "li");
                builder.AddContent(63, item);
                builder.CloseElement();
            }
            builder.CloseElement();
        } else {
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "notice notice-success mt-16");
            builder.AddContent(66, L["Home_ProfileComplete"].Value);
            builder.CloseElement();
        }

        // Relative href, resolved against the app's base address.
        if (FullFeatured) {
            builder.OpenElement(67, "a");
            builder.AddAttribute(68, "class", "btn-tertiary mt-8");
            builder.AddAttribute(69, "href", "profil");
            builder.AddContent(70, L["Home_EditProfile"].Value);
            builder.AddContent(71, " ");
            builder.OpenComponent<Icon>(72);
            builder.AddComponentParameter(73, "Name", "arrow-right");
            builder.AddComponentParameter(74, "Class", "sm");
            builder.CloseComponent();
            builder.CloseElement();
        }
        // Closes the profile section; the sections that follow sit in the same twelve-column grid.
        builder.CloseElement();
        builder.AddMarkupContent(75, "\r\n\r\n            ");

        builder.OpenElement(76, "section");
        builder.AddAttribute(77, "class", "card elevated span-8");
        builder.OpenElement(78, "div");
        builder.AddAttribute(79, "class", "card-header");
        builder.OpenElement(80, "div");
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "section-label small");
        builder.AddContent(83, L["Home_SectionAvailability"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(84, "\r\n                        ");
        builder.OpenElement(85, "h2");
        builder.AddAttribute(86, "class", "mt-8");
        // AvailabilityHeadline and AvailabilityDetails are computed properties that are evaluated
        // on each render.
        builder.AddContent(87, AvailabilityHeadline);
        builder.CloseElement();
        builder.AddMarkupContent(88, "\r\n                        ");
        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "muted small");
        builder.AddContent(91, AvailabilityDetails);
        // The "updated" note is appended inside the same details line only when an update time
        // exists, separated by a middle dot.
        if (home.Availability.UpdatedAt is { } availabilityUpdated) {
            builder.OpenElement(92, "span");
            builder.AddMarkupContent(93, " · ");
            builder.AddContent(94, L["Home_AvailabilityUpdated", UiFormat.Relative(availabilityUpdated)].Value);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(95, "\r\n                    ");
        builder.OpenElement(96, "a");
        builder.AddAttribute(97, "class", "btn btn-secondary");
        builder.AddAttribute(98, "href", "verfuegbarkeit");
        builder.OpenComponent<Icon>(99);
        builder.AddComponentParameter(100, "Name", "calendar");
        builder.AddComponentParameter(101, "Class", "sm");
        builder.CloseComponent();
        builder.AddContent(102, " ");
        builder.AddContent(103, L["Home_UpdateAvailability"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(104, "\r\n                ");

        // Holds the four action tiles: two export buttons and two navigation links.
        builder.OpenElement(105, "div");
        builder.AddAttribute(106, "class", "grid grid-2");
        builder.AddAttribute(107, "style", "gap:16px");

        builder.OpenElement(108, "button");
        builder.AddAttribute(109, "type", "button");
        builder.AddAttribute(110, "class", "action-tile");
        // The click lambda ignores the mouse arguments. Because this component is the receiver,
        // the framework re-renders after the synchronous part of the handler and again when it
        // completes, so busy becomes visible as disabled buttons.
        builder.AddAttribute(111, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportAsync(ProfileExportKind.Long)));
        // Both export buttons share one busy flag, so starting either export disables both.
        builder.AddAttribute(112, "disabled", busy);
        builder.OpenElement(113, "span");
        builder.AddAttribute(114, "class", "tile-icon");
        builder.OpenComponent<Icon>(115);
        builder.AddComponentParameter(116, "Name", "file");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(117, "\r\n                        ");
        builder.OpenElement(118, "span");
        builder.OpenElement(119, "span");
        builder.AddAttribute(120, "class", "tile-title");
        builder.AddContent(121, L["Home_LongProfileTitle"].Value);
        builder.CloseElement();
        builder.OpenElement(122, "span");
        builder.AddAttribute(123, "class", "tile-text");
        builder.AddContent(124, L["Home_LongProfileText"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(125, "\r\n                    ");

        builder.OpenElement(126, "button");
        builder.AddAttribute(127, "type", "button");
        builder.AddAttribute(128, "class", "action-tile navy");
        builder.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ExportAsync(ProfileExportKind.Short)));
        builder.AddAttribute(130, "disabled", busy);
        builder.OpenElement(131, "span");
        builder.AddAttribute(132, "class", "tile-icon");
        builder.OpenComponent<Icon>(133);
        builder.AddComponentParameter(134, "Name", "file");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(135, "\r\n                        ");
        builder.OpenElement(136, "span");
        builder.OpenElement(137, "span");
        builder.AddAttribute(138, "class", "tile-title");
        builder.AddContent(139, L["Home_ShortProfileTitle"].Value);
        builder.CloseElement();
        builder.OpenElement(140, "span");
        builder.AddAttribute(141, "class", "tile-text");
        builder.AddContent(142, L["Home_ShortProfileText"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(143, "\r\n                    ");

        // Link tiles are plain anchors, and the busy flag does not affect them.
        builder.OpenElement(144, "a");
        builder.AddAttribute(145, "class", "action-tile");
        builder.AddAttribute(146, "href", "vermittler");
        builder.OpenElement(147, "span");
        builder.AddAttribute(148, "class", "tile-icon");
        builder.OpenComponent<Icon>(149);
        builder.AddComponentParameter(150, "Name", "send");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(151, "\r\n                        ");
        builder.OpenElement(152, "span");
        builder.OpenElement(153, "span");
        builder.AddAttribute(154, "class", "tile-title");
        builder.AddContent(155, L["Home_NotifyBrokersTitle"].Value);
        builder.CloseElement();
        builder.OpenElement(156, "span");
        builder.AddAttribute(157, "class", "tile-text");
        // The plural form is chosen by BrokerCount alone, while the text receives both the active
        // count and the total. For example, 2 of 5 brokers uses the "Other" key with 2 and 5, and
        // a total of 1 uses the "One" key.
        var brokers = home.BrokerCount == 1
            ? L["Home_BrokersPreselected_One", home.ActiveBrokerCount, home.BrokerCount]
            : L["Home_BrokersPreselected_Other", home.ActiveBrokerCount, home.BrokerCount];
        builder.AddContent(158, brokers.Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(159, "\r\n                    ");

        builder.OpenElement(160, "a");
        builder.AddAttribute(161, "class", "action-tile navy");
        builder.AddAttribute(162, "href", "skills");
        builder.OpenElement(163, "span");
        builder.AddAttribute(164, "class", "tile-icon");
        builder.OpenComponent<Icon>(165);
        builder.AddComponentParameter(166, "Name", "tags");
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(167, "\r\n                        ");
        builder.OpenElement(168, "span");
        builder.OpenElement(169, "span");
        builder.AddAttribute(170, "class", "tile-title");
        builder.AddContent(171, L["Home_AddSkillTitle"].Value);
        builder.CloseElement();
        builder.OpenElement(172, "span");
        builder.AddAttribute(173, "class", "tile-text");
        builder.AddContent(174, L["Home_AddSkillText"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(175, "\r\n\r\n        ");

        // The key-figure cards pass every value as a string; hints fall back to "not yet" texts
        // when no timestamp exists.
        builder.OpenElement(176, "div");
        builder.AddAttribute(177, "class", "kpi-grid mt-24");
        builder.OpenComponent<StatCard>(178);
        builder.AddComponentParameter(179, "Label", L["Home_Skills"].Value);
        builder.AddComponentParameter(180, "IconName", "tags");
        builder.AddComponentParameter(181, "Value", home.SkillCount.ToString());
        // SkillsHint combines the top and pending skill counts; see the property above.
        builder.AddComponentParameter(182, "Hint", SkillsHint);
        builder.CloseComponent();
        builder.AddMarkupContent(183, "\r\n            ");
        builder.OpenComponent<StatCard>(184);
        builder.AddComponentParameter(185, "Label", L["Home_StatProjects"].Value);
        builder.AddComponentParameter(186, "IconName", "briefcase");
        builder.AddComponentParameter(187, "Value", home.ProjectCount.ToString());
        builder.AddComponentParameter(188, "Variant", "navy");
        builder.CloseComponent();
        builder.AddMarkupContent(189, "\r\n            ");
        builder.OpenComponent<StatCard>(190);
        builder.AddComponentParameter(191, "Label", L["Home_StatExports"].Value);
        builder.AddComponentParameter(192, "IconName", "download");
        builder.AddComponentParameter(193, "Value", home.ExportCount.ToString());
        // With a last export time, the shared "Home_LastAt" key receives a relative time; without
        // one, the no-export text is used. The notifications card follows the same rule.
        var exportHint = home.LastExportAt is { } lastExport
            ? L["Home_LastAt", UiFormat.Relative(lastExport)]
            : L["Home_NoExportYet"];
        builder.AddComponentParameter(194, "Hint", exportHint.Value);
        builder.CloseComponent();
        builder.AddMarkupContent(195, "\r\n            ");
        builder.OpenComponent<StatCard>(196);
        builder.AddComponentParameter(197, "Label", L["Home_StatNotifications"].Value);
        builder.AddComponentParameter(198, "IconName", "send");
        builder.AddComponentParameter(199, "Value", home.NotificationCount.ToString());
        builder.AddComponentParameter(200, "Variant", "orange");
        var notificationHint = home.LastNotificationAt is { } lastNotification
            ? L["Home_LastAt", UiFormat.Relative(lastNotification)]
            : L["Home_NoNotificationYet"];
        builder.AddComponentParameter(201, "Hint", notificationHint.Value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(202, "\r\n\r\n        ");

        builder.OpenElement(203, "section");
        builder.AddAttribute(204, "class", "card mt-24");
        builder.OpenElement(205, "div");
        builder.AddAttribute(206, "class", "card-header");
        builder.OpenElement(207, "h2");
        builder.AddContent(208, L["Home_RecentActivities"].Value);
        builder.CloseElement();
        builder.CloseElement();
        // An empty activity list shows the empty state rather than an empty list element.
        if (home.RecentActivities.Count == 0) {
            builder.OpenComponent<EmptyState>(209);
            builder.AddComponentParameter(210, "IconName", "activity");
            builder.AddComponentParameter(211, "Title", L["Home_EmptyTitle"].Value);
            builder.AddComponentParameter(212, "Text", L["Home_EmptyText"].Value);
            builder.CloseComponent();
        } else {
            builder.OpenElement(213, "ul");
            builder.AddAttribute(214, "class", "list");
            // Each list item reuses the same sequence numbers, which is expected inside a loop.
            // Items have no key, so the diff matches them by position.
            foreach (var activity in home.RecentActivities) {
                builder.OpenElement(215, "li");
                builder.AddAttribute(216, "class", "list-item");
                builder.OpenElement(217, "span");
                builder.AddAttribute(218, "class", "platform-icon");
                builder.OpenComponent<Icon>(219);
                builder.AddComponentParameter(220, "Name", UiFormat.ActivityIcon(activity.Type));
                builder.AddComponentParameter(221, "Class", "sm");
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(222, "\r\n                            ");
                builder.OpenElement(223, "div");
                builder.AddAttribute(224, "class", "grow");
                builder.OpenElement(225, "div");
                builder.AddAttribute(226, "class", "title");
                builder.AddContent(227, Labels.ToDisplay(activity.Type));
                builder.CloseElement();
                builder.AddMarkupContent(228, "\r\n                                ");
                builder.OpenElement(229, "div");
                builder.AddAttribute(230, "class", "meta");
                builder.AddContent(231, activity.Details);
                // The separator is added only when there are details, so an activity without
                // details shows just the platform label.
                builder.AddContent(232, string.IsNullOrEmpty(activity.Details) ? "" : " · ");
                builder.AddContent(233, Labels.ToDisplay(activity.Platform));
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(234, "\r\n                            ");
                builder.OpenElement(235, "span");
                builder.AddAttribute(236, "class", "feed-time");
                builder.AddContent(237, UiFormat.Relative(activity.Timestamp));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        // Closes the outer content container opened after the loading check.
        builder.CloseElement();
    }

    /// <summary>
    /// Loads the snapshot once per component instance.
    /// </summary>
    protected override async Task OnInitializedAsync() {
        try {
            // On success the component re-renders and leaves the loading state.
            home = await Profiles.GetHomeAsync();
        } catch (Exception ex) {
            // On any failure an empty UserHome replaces null, so the page leaves the loading
            // placeholder instead of waiting forever. An error toast then reports the failure
            // using the message chosen by UserFacingException.MessageFor.
            home = new UserHome();
            await Toasts.ErrorAsync(L["Home_LoadFailed"], UserFacingException.MessageFor(ex));
        }
    }

    /// <summary>
    /// Chooses the headline from the optional availability date.
    /// </summary>
    private string AvailabilityHeadline {
        get {
            // A missing snapshot and a missing date both give the "no date yet" text.
            if (home?.Availability.AvailableFrom is not { } from) return L["Home_NoDateYet"];
            // A date on or before today counts as available now, so a past date never shows as
            // "from". A later date is formatted through ProfileFormat.Date.
            return from <= DateOnly.FromDateTime(DateTime.Today) ? L["Home_AvailableNow"] : L["Home_AvailableFrom", ProfileFormat.Date(from)];
        }
    }

    /// <summary>
    /// Joins the optional workload percentage and the availability mode with middle dots. For
    /// example, a percent of 80 gives the workload text, a dot, then the mode label; without a
    /// percent only the mode label remains.
    /// </summary>
    private string AvailabilityDetails {
        get {
            if (home is null) return "";
            var parts = new List<string>();
            // The percentage is added only when it has a value, so a null percent leaves no
            // leading separator.
            if (home.Availability.Percent is { } percent) parts.Add(L["Home_WorkloadPercent", percent]);
            // The mode is always present in the result.
            parts.Add(Labels.ToDisplay(home.Availability.Mode));
            return string.Join(" · ", parts);
        }
    }

    /// <summary>
    /// Runs one export of the given kind, from start to finish. It sets busy first so the buttons
    /// are disabled while it works.
    /// </summary>
    private async Task ExportAsync(ProfileExportKind kind) {
        busy = true;
        try {
            // Creates the export on the profile client; the options carry only the requested kind.
            var file = await Profiles.ExportAsync(new ExportOptions { Kind = kind });
            // The returned file is handed to the file service to save and open. This happens
            // before the success toast, so the toast appears only after that step succeeds.
            await Files.SaveAndOpenAsync(file);
            // The success toast names the export kind through Labels.ToDisplay and uses the file
            // name as its message.
            await Toasts.SuccessAsync(L["Home_ExportCreated", Labels.ToDisplay(kind)], file.FileName);
        } catch (Exception ex) {
            // A failure in either the export or the save step ends up here and shows one error
            // toast.
            await Toasts.ErrorAsync(L["Home_ExportFailed"], UserFacingException.MessageFor(ex));
        } finally {
            // Cleared in finally, so the buttons are enabled again after success or failure. The
            // framework's re-render after the handler completes shows the change.
            busy = false;
        }
    }
}
