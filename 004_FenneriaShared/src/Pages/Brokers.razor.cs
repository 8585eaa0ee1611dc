/*
 * Serves a sign-in-only Blazor page that lists brokers, lets the user tick recipients, write a
 * subject and text, and send them one notification, and shows the send history. Where the platform
 * allows, it also creates, edits and deletes brokers in a modal dialog. BuildRenderTree builds the
 * render tree by hand: once data exists it calls BuildRecipients, BuildMessage and BuildHistory,
 * and it always appends the editor dialog. OnInitializedAsync loads the profile, brokers, history
 * and translation overview, then FillTemplate fills in the subject and text. Event handlers change
 * shared fields such as selected, attachment, language, editing and sending, and Blazor re-renders
 * after each callback so the tree shows the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Formatting;
using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;
using Fenneria.Shared.Components;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Popups;

namespace Fenneria.Shared.Pages
{
    /// <summary>
    /// Requires an authenticated user and is routed by attribute, because this component is a plain
    /// class whose markup is written in BuildRenderTree.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Components.Route("/vermittler")]
    public class Brokers : ComponentBase
    {
        /// <summary>
        /// Blazor assigns injected properties before OnInitializedAsync runs; the default!
        /// initializers only silence nullable warnings until then.
        /// </summary>
        [Inject] private ToastService Toasts { get; set; } = default!;
        [Inject] private IAppEnvironment Environment { get; set; } = default!;
        [Inject] private ITranslationClient Translations { get; set; } = default!;
        [Inject] private IProfileClient Profiles { get; set; } = default!;
        [Inject] private IBrokerClient BrokerClient { get; set; } = default!;
        [Inject] private IStringLocalizer<AppStrings> L { get; set; } = default!;

        /// <summary>
        /// Null until the initial load finishes or fails; while this or profile is null,
        /// BuildRenderTree renders the loading component instead of the cards.
        /// </summary>
        private List<Broker>? brokers;
        private UserProfile? profile;
        /// <summary>
        /// One busy flag shared by send, save and delete. While it is true, the send button, the
        /// language chips and the dialog's save and delete buttons render disabled, and each
        /// handler resets it in finally.
        /// </summary>
        private bool sending;
        /// <summary>
        /// Replaced by the server's entries on load; SendAsync later prepends fresh results to it.
        /// </summary>
        private List<BrokerNotification> history = new();
        /// <summary>
        /// Ids of brokers ticked as recipients. Because it is a set, ticking twice or unticking an
        /// id that is absent changes nothing. The send request takes a list snapshot of it.
        /// </summary>
        private readonly HashSet<int> selected = new();
        /// <summary>
        /// Value of the attachment dropdown: -1 is the per-broker entry, and any other value is an
        /// AttachmentKind cast to int. SendAsync turns any value below zero into a null attachment,
        /// so an enum member with a negative number could not be picked as itself.
        /// </summary>
        private int attachment = -1;
        private string subject = "";
        private string message = "";
        /// <summary>
        /// sourceLanguage is the language of the untranslated profile, and language is the chip
        /// currently chosen. Both start equal. SendAsync and SetLanguageAsync treat equality as
        /// needing no translation.
        /// </summary>
        private string sourceLanguage = "de";
        private string language = "de";
        /// <summary>
        /// Empty until the translation overview loads. The chip row renders only when there are two
        /// or more entries, and the source language is always first.
        /// </summary>
        private List<string> languages = new();

        /// <summary>
        /// Caches for the two dropdowns, built on first access and reused for the lifetime of the
        /// component, so the labels are resolved once rather than on every render.
        /// </summary>
        private AttachmentOption[]? attachmentOptions;
        private AttachmentChoice[]? attachmentChoices;
        /// <summary>
        /// Puts the -1 per-broker entry before one entry per AttachmentKind. Example: with kinds
        /// valued 0 and 1 the array is (-1, per broker), (0, label), (1, label), and the dropdown
        /// binds its int Value to the attachment field.
        /// </summary>
        private AttachmentOption[] AttachmentOptions => attachmentOptions ??= new[]
        {
            new AttachmentOption(-1, L["Brokers_AttachmentPerBroker"].Value)
        }.Concat(Enum.GetValues<AttachmentKind>()
            .Select(k => new AttachmentOption((int)k, Labels.ToDisplay(k)))).ToArray();
        /// <summary>
        /// The editor dropdown lists only real kinds with no per-broker entry, because a broker's
        /// preference is stored as an AttachmentKind itself.
        /// </summary>
        private AttachmentChoice[] AttachmentChoices => attachmentChoices ??= Enum.GetValues<AttachmentKind>()
            .Select(k => new AttachmentChoice(k, Labels.ToDisplay(k))).ToArray();

        /// <summary>
        /// Controls the create button, the edit button on each row and which empty-state text
        /// appears; it is evaluated on every render from the injected platform.
        /// </summary>
        private bool CanManage => FeatureAccess.IsAvailable(AppFeature.BrokerManagement, Environment.Platform);

        /// <summary>
        /// Picks one of three localized sentences. Without a start date it shows the
        /// no-availability text whatever the percentage. With a start date and a percentage of,
        /// say, 80, it fills the percent variant with the relative phrase for that date, 80 and the
        /// work mode. With a start date and no percentage it drops the number. The phrase is
        /// measured from DateTime.Today, so it is recomputed on every render.
        /// </summary>
        private string AvailabilityText => profile?.AvailableFrom is { } from
            ? profile.AvailabilityPercent is { } percent
                ? L["Brokers_AvailabilityPercent",
                    BrokerMessages.AvailabilityPhrase(from, DateOnly.FromDateTime(DateTime.Today)), percent,
                    Labels.ToDisplay(profile.WorkMode)]
                : L["Brokers_Availability",
                    BrokerMessages.AvailabilityPhrase(from, DateOnly.FromDateTime(DateTime.Today)),
                    Labels.ToDisplay(profile.WorkMode)]
            : L["Brokers_NoAvailability"];

        /// <summary>
        /// Sequence numbers are literal and fixed per call site so that Blazor's diff can match
        /// frames between renders; inside loops the same number repeats for each item. When
        /// changing the structure, keep each call site's number constant and don't reuse one within
        /// a builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, L["Nav_Brokers"].Value);
                title.AddMarkupContent(3, " – fenneria");
            }));
            builder.CloseComponent();

            builder.OpenComponent<PageHeader>(5);
            builder.AddComponentParameter(6, "Eyebrow", L["Nav_Brokers"].Value);
            builder.AddComponentParameter(7, "Title", L["Brokers_Title"].Value);
            builder.AddComponentParameter(8, "Lead", L["Brokers_Lead"].Value);
            // The create action renders only when management is available. It shows even while the
            // page is still loading, because the header is built before the loading check.
            builder.AddAttribute(9, "Actions", (RenderFragment)(actions =>
            {
                if (CanManage)
                {
                    actions.OpenElement(10, "button");
                    actions.AddAttribute(11, "type", "button");
                    actions.AddAttribute(12, "class", "btn btn-light");
                    // OpenEditor(null) starts a blank broker. The dialog then shows the create
                    // title and no delete button, because that broker's Id is not above zero.
                    actions.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditor(null)));
                    // AddIcon uses three sequence numbers starting at the one passed, 14 to 16
                    // here, which is why the next content starts at 17.
                    AddIcon(actions, 14, "plus");
                    actions.AddContent(17, " ");
                    actions.AddContent(18, L["Brokers_Create"].Value);
                    actions.CloseElement();
                }
            }));
            builder.CloseComponent();

            // OnInitializedAsync sets both fields, either on success or through its catch, so the
            // cards appear once the initial load ends either way.
            if (brokers is null || profile is null)
            {
                builder.OpenComponent<PageLoading>(19);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "content");
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "grid grid-12 card-overlap");

                // The recipients and message cards share the inner grid div; the history card sits
                // below it inside the outer content div.
                BuildRecipients(builder);
                BuildMessage(builder);

                builder.CloseElement();
                BuildHistory(builder);
                builder.CloseElement();
            }

            // The dialog is appended outside the loading check, so it exists in every render and
            // only its Visible parameter decides whether it shows.
            BuildEditor(builder);
        }

        /// <summary>
        /// Emits a small Icon using sequence, sequence + 1 and sequence + 2, so callers must leave
        /// those three numbers free, as at 87 to 89 before 91 and 348 to 350 before 351.
        /// </summary>
        private static void AddIcon(RenderTreeBuilder builder, int sequence, string name)
        {
            builder.OpenComponent<Icon>(sequence);
            builder.AddComponentParameter(sequence + 1, "Name", name);
            builder.AddComponentParameter(sequence + 2, "Class", "sm");
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs only after the loading check, which is why brokers is dereferenced with !. It shows
        /// the all and none buttons only when at least one broker exists, then renders either an
        /// empty state whose text depends on CanManage or one list item per broker.
        /// </summary>
        private void BuildRecipients(RenderTreeBuilder builder)
        {
            builder.OpenElement(24, "section");
            builder.AddAttribute(25, "class", "card elevated span-7");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "card-header");
            builder.OpenElement(28, "h2");
            builder.AddContent(29, L["Brokers_Recipients"].Value);
            builder.CloseElement();
            if (brokers!.Count > 0)
            {
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "row");
                builder.OpenElement(32, "button");
                builder.AddAttribute(33, "type", "button");
                builder.AddAttribute(34, "class", "btn-tertiary");
                builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectAll));
                builder.AddContent(36, L["Common_All"].Value);
                builder.CloseElement();
                builder.AddMarkupContent(37, " ");
                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "type", "button");
                builder.AddAttribute(40, "class", "btn-tertiary");
                builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNone));
                builder.AddContent(42, L["Common_None"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            if (brokers.Count == 0)
            {
                builder.OpenComponent<EmptyState>(43);
                builder.AddComponentParameter(44, "IconName", "send");
                builder.AddComponentParameter(45, "Title", L["Brokers_EmptyTitle"].Value);
                builder.AddComponentParameter(46, "Text",
                    CanManage ? L["Brokers_EmptyTextManage"].Value : L["Brokers_EmptyTextApps"].Value);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(47, "ul");
                builder.AddAttribute(48, "class", "list");
                foreach (var broker in brokers)
                {
                    builder.OpenElement(49, "li");
                    builder.AddAttribute(50, "class", "list-item");
                    builder.OpenComponent<SfCheckBox<bool>>(51);
                    // Each checkbox shows whether its broker is in selected and writes back
                    // through Toggle. The lambda captures this iteration's broker, so each row
                    // toggles its own id.
                    builder.AddComponentParameter(52, "Checked", selected.Contains(broker.Id));
                    builder.AddComponentParameter(53, "CheckedChanged",
                        EventCallback.Factory.Create<bool>(this, on => Toggle(broker.Id, on)));
                    builder.CloseComponent();

                    builder.OpenElement(55, "div");
                    builder.AddAttribute(56, "class", "grow");
                    builder.OpenElement(57, "div");
                    builder.AddAttribute(58, "class", "title");
                    builder.AddContent(59, broker.Company);
                    builder.CloseElement();
                    builder.OpenElement(61, "div");
                    builder.AddAttribute(62, "class", "meta");
                    // The contact name and its separator appear together only when the name is
                    // non-empty, so a missing name leaves no leading separator.
                    builder.AddContent(63, !string.IsNullOrEmpty(broker.ContactName) ? broker.ContactName + " · " : "");
                    builder.AddContent(64, broker.Email);
                    builder.AddMarkupContent(65, " · ");
                    builder.AddContent(66, Labels.ToDisplay(broker.PreferredAttachment));
                    // The anonymized marker and its separator are appended only when the broker
                    // hides customers.
                    builder.AddContent(67, broker.AnonymizeCustomers ? " · " + L["Brokers_Anonymized"].Value : "");
                    builder.CloseElement();
                    // LastNotifiedAt is converted to local time before the date part is taken, so
                    // the date shown follows the user's time zone rather than the stored value's.
                    if (broker.LastNotifiedAt is { } lastNotified)
                    {
                        builder.OpenElement(68, "div");
                        builder.AddAttribute(69, "class", "meta");
                        builder.AddContent(70, L["Brokers_LastNotified",
                            ProfileFormat.Date(DateOnly.FromDateTime(lastNotified.ToLocalTime()))].Value);
                        builder.CloseElement();
                    }
                    builder.CloseElement();

                    if (CanManage)
                    {
                        builder.OpenElement(71, "button");
                        builder.AddAttribute(72, "type", "button");
                        builder.AddAttribute(73, "class", "icon-btn");
                        builder.AddAttribute(74, "title", L["Common_Edit"].Value);
                        // The dialog edits a copy made by OpenEditor, so changes there leave this
                        // row untouched until a save succeeds.
                        builder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEditor(broker)));
                        AddIcon(builder, 76, "edit");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Renders the availability notice, the attachment dropdown, the optional language chips,
        /// the subject and text inputs, and the send button. Subject and text bind both ways to
        /// fields that FillTemplate overwrites on load and on every language change.
        /// </summary>
        private void BuildMessage(RenderTreeBuilder builder)
        {
            builder.OpenElement(80, "section");
            builder.AddAttribute(81, "class", "card elevated span-5");
            builder.OpenElement(82, "h2");
            builder.AddContent(83, L["Brokers_Message"].Value);
            builder.CloseElement();

            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "notice mt-16");
            AddIcon(builder, 87, "calendar");
            builder.OpenElement(91, "div");
            builder.AddContent(92, AvailabilityText);
            builder.AddContent(93, " ");
            builder.OpenElement(94, "a");
            builder.AddAttribute(95, "href", "verfuegbarkeit");
            builder.AddContent(96, L["Brokers_ChangeAvailability"].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(98, "div");
            builder.AddAttribute(99, "class", "form-stack");

            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "field");
            builder.OpenElement(102, "label");
            builder.AddContent(103, L["Brokers_Attachment"].Value);
            builder.CloseElement();
            builder.OpenComponent<SfDropDownList<int, AttachmentOption>>(105);
            // The cast hands the cached array over as the IEnumerable the component expects.
            // ValueExpression goes with Value and ValueChanged, as Blazor's two-way binding
            // pattern requires.
            builder.AddComponentParameter(106, "DataSource", (IEnumerable<AttachmentOption>)AttachmentOptions);
            builder.AddComponentParameter(107, "Value", attachment);
            builder.AddComponentParameter(108, "ValueChanged", EventCallback.Factory.Create<int>(this, value => attachment = value));
            builder.AddComponentParameter(109, "ValueExpression", (System.Linq.Expressions.Expression<Func<int>>)(() => attachment));
            builder.AddAttribute(110, "ChildContent", (RenderFragment)(fields =>
            {
                // Maps the dropdown to AttachmentOption's Value and Text properties by name, so
                // renaming those properties would break the mapping with no compile error.
                fields.OpenComponent<DropDownListFieldSettings>(111);
                fields.AddComponentParameter(112, "Value", "Value");
                fields.AddComponentParameter(113, "Text", "Text");
                fields.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // A single language offers nothing to choose, so the chip row is left out; this also
            // covers the empty list left behind when the translation overview fails.
            if (languages.Count > 1)
            {
                builder.OpenElement(114, "div");
                builder.AddAttribute(115, "class", "field");
                builder.OpenElement(116, "label");
                builder.AddAttribute(117, "id", "broker-language");
                builder.AddContent(118, L["Brokers_Language"].Value);
                builder.CloseElement();
                builder.OpenElement(120, "div");
                builder.AddAttribute(121, "class", "chip-select");
                builder.AddAttribute(122, "role", "radiogroup");
                builder.AddAttribute(123, "aria-labelledby", "broker-language");
                // Each chip acts as a radio button. aria-checked and the active class both mark
                // the chip equal to language. Clicks go through SetLanguageAsync, which ignores a
                // click on the current chip. The lang attribute marks each native name in its own
                // language.
                foreach (var option in languages)
                {
                    builder.OpenElement(124, "button");
                    builder.AddAttribute(125, "type", "button");
                    builder.AddAttribute(126, "role", "radio");
                    builder.AddAttribute(127, "aria-checked", language == option ? "true" : "false");
                    builder.AddAttribute(128, "lang", option);
                    builder.AddAttribute(129, "class", language == option ? "active" : "");
                    builder.AddAttribute(130, "disabled", sending);
                    builder.AddAttribute(131, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetLanguageAsync(option)));
                    builder.AddContent(132, ContentLanguages.NativeName(option));
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.OpenElement(134, "div");
                builder.AddAttribute(135, "class", "help");
                builder.AddContent(136, L["Brokers_LanguageHelp"].Value);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(137, "div");
            builder.AddAttribute(138, "class", "field");
            builder.OpenElement(139, "label");
            builder.AddContent(140, L["Brokers_Subject"].Value);
            builder.CloseElement();
            builder.OpenComponent<SfTextBox>(142);
            builder.AddComponentParameter(143, "Value", subject);
            builder.AddComponentParameter(144, "ValueChanged", EventCallback.Factory.Create<string>(this, value => subject = value));
            builder.AddComponentParameter(145, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => subject));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(147, "div");
            builder.AddAttribute(148, "class", "field");
            builder.OpenElement(149, "label");
            builder.AddContent(150, L["Brokers_Text"].Value);
            builder.CloseElement();
            builder.OpenComponent<SfTextArea>(152);
            builder.AddComponentParameter(153, "RowCount", 9);
            builder.AddComponentParameter(154, "ResizeMode", Resize.Both);
            builder.AddComponentParameter(155, "Value", message);
            builder.AddComponentParameter(156, "ValueChanged", EventCallback.Factory.Create<string>(this, value => message = value));
            builder.AddComponentParameter(157, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => message));
            builder.CloseComponent();
            builder.OpenElement(159, "div");
            builder.AddAttribute(160, "class", "help");
            builder.AddContent(161, L["Brokers_TextHelp"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<SfButton>(163);
            builder.AddComponentParameter(164, "IsPrimary", true);
            // Send stays disabled with no recipients ticked, or while a send, save or delete is
            // running, so this button never starts SendAsync with an empty selection.
            builder.AddComponentParameter(165, "Disabled", selected.Count == 0 || sending);
            builder.AddComponentParameter(166, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendAsync));
            // The label shows the sending text while busy, the singular key for exactly one
            // recipient, and otherwise the plural key formatted with the count; with 3 ticked, 3
            // is passed.
            builder.AddAttribute(167, "ChildContent", (RenderFragment)(label =>
                label.AddContent(168, sending
                    ? L["Brokers_Sending"].Value
                    : selected.Count == 1
                        ? L["Brokers_SendTo_One"].Value
                        : L["Brokers_SendTo_Other", selected.Count].Value)));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Offers three layouts: an empty state, a compact list on mobile platforms capped at the
        /// first 20 entries, or a sortable grid with ten rows per page over the whole history.
        /// </summary>
        private void BuildHistory(RenderTreeBuilder builder)
        {
            builder.OpenElement(170, "section");
            builder.AddAttribute(171, "class", "card mt-24");
            builder.OpenElement(172, "div");
            builder.AddAttribute(173, "class", "card-header");
            builder.OpenElement(174, "h2");
            builder.AddContent(175, L["Brokers_History"].Value);
            builder.CloseElement();
            builder.CloseElement();

            if (history.Count == 0)
            {
                builder.OpenComponent<EmptyState>(176);
                builder.AddComponentParameter(177, "IconName", "clock");
                builder.AddComponentParameter(178, "Title", L["Brokers_HistoryEmpty"].Value);
                builder.CloseComponent();
            }
            else if (FeatureAccess.IsMobile(Environment.Platform))
            {
                builder.OpenElement(179, "ul");
                builder.AddAttribute(180, "class", "list");
                // Take(20) only limits what is rendered; history keeps every entry. After a send
                // the newest results lead, because SendAsync prepends them.
                foreach (var entry in history.Take(20))
                {
                    builder.OpenElement(181, "li");
                    builder.AddAttribute(182, "class", "list-item");
                    builder.OpenElement(183, "span");
                    builder.AddAttribute(184, "class", "tag sm " + (entry.Success ? "success" : "error"));
                    builder.AddContent(185, entry.Success ? L["Brokers_StatusSent"].Value : L["Brokers_StatusFailed"].Value);
                    builder.CloseElement();
                    builder.OpenElement(187, "div");
                    builder.AddAttribute(188, "class", "grow");
                    builder.OpenElement(189, "div");
                    builder.AddAttribute(190, "class", "title");
                    builder.AddContent(191, entry.BrokerCompany);
                    builder.CloseElement();
                    builder.OpenElement(193, "div");
                    builder.AddAttribute(194, "class", "meta");
                    builder.AddContent(195, UiFormat.LocalDateTime(entry.SentAt));
                    builder.AddMarkupContent(196, " · ");
                    builder.AddContent(197, Labels.ToDisplay(entry.Attachment));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<SfGrid<BrokerNotification>>(198);
                builder.AddComponentParameter(199, "DataSource", (IEnumerable<BrokerNotification>)history);
                builder.AddComponentParameter(200, "AllowPaging", true);
                builder.AddComponentParameter(201, "AllowSorting", true);
                builder.AddAttribute(202, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridPageSettings>(203);
                    grid.AddComponentParameter(204, "PageSize", 10);
                    grid.CloseComponent();
                    grid.OpenComponent<GridColumns>(206);
                    grid.AddAttribute(207, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(208);
                        // Field binds this column to SentAt, so sorting uses the raw timestamp
                        // while the template shows the formatted local time.
                        columns.AddComponentParameter(209, "Field", "SentAt");
                        columns.AddComponentParameter(210, "HeaderText", L["Brokers_ColSentAt"].Value);
                        columns.AddComponentParameter(211, "Width", "150");
                        // Grid templates receive the row as object, so it is cast back to
                        // BrokerNotification before use.
                        columns.AddAttribute(212, "Template", (RenderFragment<object>)(context => cell =>
                            cell.AddContent(213, UiFormat.LocalDateTime(((BrokerNotification)context).SentAt))));
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(215);
                        columns.AddComponentParameter(216, "Field", "BrokerCompany");
                        columns.AddComponentParameter(217, "HeaderText", L["Brokers_ColBroker"].Value);
                        columns.AddComponentParameter(218, "Width", "220");
                        columns.AddComponentParameter(219, "ClipMode", ClipMode.EllipsisWithTooltip);
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(221);
                        columns.AddComponentParameter(222, "Field", "BrokerEmail");
                        columns.AddComponentParameter(223, "HeaderText", L["Common_Email"].Value);
                        columns.AddComponentParameter(224, "Width", "200");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(226);
                        columns.AddComponentParameter(227, "Field", "Subject");
                        columns.AddComponentParameter(228, "HeaderText", L["Brokers_Subject"].Value);
                        columns.AddComponentParameter(229, "ClipMode", ClipMode.EllipsisWithTooltip);
                        columns.CloseComponent();

                        // No Field is set, so only the template fills this column, from each row's
                        // Attachment.
                        columns.OpenComponent<GridColumn>(231);
                        columns.AddComponentParameter(232, "HeaderText", L["Brokers_Attachment"].Value);
                        columns.AddComponentParameter(233, "Width", "150");
                        columns.AddAttribute(234, "Template", (RenderFragment<object>)(context => cell =>
                            cell.AddContent(235, Labels.ToDisplay(((BrokerNotification)context).Attachment))));
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(237);
                        columns.AddComponentParameter(238, "Field", "Success");
                        columns.AddComponentParameter(239, "HeaderText", L["Brokers_ColStatus"].Value);
                        columns.AddComponentParameter(240, "Width", "130");
                        columns.AddAttribute(241, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var entry = (BrokerNotification)context;
                            cell.OpenElement(242, "span");
                            cell.AddAttribute(243, "class", "tag sm " + (entry.Success ? "success" : "error"));
                            // The error text is carried in the status tag's tooltip; the mobile
                            // list doesn't show it.
                            cell.AddAttribute(244, "title", entry.Error);
                            cell.AddContent(245, entry.Success ? L["Brokers_StatusSent"].Value : L["Brokers_StatusFailed"].Value);
                            cell.CloseElement();
                        }));
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Modal dialog for the broker being edited. The header uses the edit title only when
        /// editing has an Id above zero; a null editing fails that lifted comparison and gets the
        /// create title. VisibleChanged keeps editorVisible in step when the user closes the dialog
        /// with its icon, and editing is left as it was.
        /// </summary>
        private void BuildEditor(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SfDialog>(246);
            builder.AddComponentParameter(247, "IsModal", true);
            builder.AddComponentParameter(248, "Width", "560px");
            builder.AddComponentParameter(249, "ShowCloseIcon", true);
            builder.AddComponentParameter(250, "Header", editing?.Id > 0 ? L["Brokers_EditTitle"].Value : L["Brokers_Create"].Value);
            builder.AddComponentParameter(251, "Visible", editorVisible);
            builder.AddComponentParameter(252, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => editorVisible = value));
            builder.AddAttribute(253, "ChildContent", (RenderFragment)(dialog =>
            {
                dialog.OpenComponent<DialogTemplates>(254);
                dialog.AddAttribute(255, "Content", (RenderFragment)BuildEditorContent);
                dialog.AddAttribute(342, "FooterTemplate", (RenderFragment)BuildEditorFooter);
                dialog.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders nothing while no broker is being edited, which is the state before the dialog
        /// first opens. Every input writes straight into the editing copy, so closing without
        /// saving leaves the list unchanged, and the next OpenEditor replaces the copy.
        /// </summary>
        private void BuildEditorContent(RenderTreeBuilder content)
        {
            if (editing is null)
            {
                return;
            }
            content.OpenElement(256, "div");
            content.AddAttribute(257, "class", "form-grid");

            content.OpenElement(258, "div");
            content.AddAttribute(259, "class", "field full");
            content.OpenElement(260, "label");
            content.AddContent(261, L["Brokers_Company"].Value);
            content.AddContent(262, " *");
            content.CloseElement();
            content.OpenComponent<SfTextBox>(263);
            content.AddComponentParameter(264, "Value", editing.Company);
            content.AddComponentParameter(265, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editing.Company = value));
            content.AddComponentParameter(266, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => editing.Company));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(268, "div");
            content.AddAttribute(269, "class", "field");
            content.OpenElement(270, "label");
            content.AddContent(271, L["Brokers_ContactName"].Value);
            content.CloseElement();
            content.OpenComponent<SfTextBox>(272);
            content.AddComponentParameter(273, "Placeholder", L["Brokers_ContactNamePlaceholder"].Value);
            content.AddComponentParameter(274, "Value", editing.ContactName);
            content.AddComponentParameter(275, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editing.ContactName = value));
            content.AddComponentParameter(276, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => editing.ContactName));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(278, "div");
            content.AddAttribute(279, "class", "field");
            content.OpenElement(280, "label");
            content.AddContent(281, L["Common_Email"].Value);
            content.AddContent(282, " *");
            content.CloseElement();
            content.OpenComponent<SfTextBox>(283);
            content.AddComponentParameter(284, "Type", InputType.Email);
            content.AddComponentParameter(285, "Value", editing.Email);
            content.AddComponentParameter(286, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editing.Email = value));
            content.AddComponentParameter(287, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => editing.Email));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(289, "div");
            content.AddAttribute(290, "class", "field");
            content.OpenElement(291, "label");
            content.AddContent(292, L["Brokers_Phone"].Value);
            content.CloseElement();
            content.OpenComponent<SfTextBox>(293);
            content.AddComponentParameter(294, "Value", editing.Phone);
            content.AddComponentParameter(295, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editing.Phone = value));
            content.AddComponentParameter(296, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => editing.Phone));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(298, "div");
            content.AddAttribute(299, "class", "field");
            content.OpenElement(300, "label");
            content.AddContent(301, L["Brokers_PreferredAttachment"].Value);
            content.CloseElement();
            // Binds directly to the enum value. The field settings map AttachmentChoice's Kind and
            // Text by name, so those property names must stay as they are.
            content.OpenComponent<SfDropDownList<AttachmentKind, AttachmentChoice>>(303);
            content.AddComponentParameter(304, "DataSource", (IEnumerable<AttachmentChoice>)AttachmentChoices);
            content.AddComponentParameter(305, "Value", editing.PreferredAttachment);
            content.AddComponentParameter(306, "ValueChanged",
                EventCallback.Factory.Create<AttachmentKind>(this, value => editing.PreferredAttachment = value));
            content.AddComponentParameter(307, "ValueExpression",
                (System.Linq.Expressions.Expression<Func<AttachmentKind>>)(() => editing.PreferredAttachment));
            content.AddAttribute(308, "ChildContent", (RenderFragment)(fields =>
            {
                fields.OpenComponent<DropDownListFieldSettings>(309);
                fields.AddComponentParameter(310, "Value", "Kind");
                fields.AddComponentParameter(311, "Text", "Text");
                fields.CloseComponent();
            }));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(313, "div");
            content.AddAttribute(314, "class", "field full");
            content.OpenElement(315, "label");
            content.AddContent(316, L["Brokers_Notes"].Value);
            content.CloseElement();
            content.OpenComponent<SfTextArea>(317);
            content.AddComponentParameter(318, "RowCount", 3);
            content.AddComponentParameter(319, "Value", editing.Notes);
            content.AddComponentParameter(320, "ValueChanged", EventCallback.Factory.Create<string>(this, value => editing.Notes = value));
            content.AddComponentParameter(321, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => editing.Notes));
            content.CloseComponent();
            content.CloseElement();

            content.OpenElement(323, "div");
            content.AddAttribute(324, "class", "field full");
            content.OpenElement(325, "label");
            content.AddAttribute(326, "class", "check");
            // The switch sets IsActive, which drives preselection: OnInitializedAsync ticks active
            // brokers, and SaveBrokerAsync ticks a newly added broker if it is active.
            content.OpenComponent<SfSwitch<bool>>(327);
            content.AddComponentParameter(328, "Checked", editing.IsActive);
            content.AddComponentParameter(329, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => editing.IsActive = value));
            content.AddComponentParameter(330, "CheckedExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => editing.IsActive));
            content.CloseComponent();
            content.AddContent(331, " ");
            content.AddContent(332, L["Brokers_Preselect"].Value);
            content.CloseElement();
            content.OpenElement(334, "label");
            content.AddAttribute(335, "class", "check mt-8");
            content.OpenComponent<SfSwitch<bool>>(336);
            content.AddComponentParameter(337, "Checked", editing.AnonymizeCustomers);
            content.AddComponentParameter(338, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => editing.AnonymizeCustomers = value));
            content.AddComponentParameter(339, "CheckedExpression", (System.Linq.Expressions.Expression<Func<bool>>)(() => editing.AnonymizeCustomers));
            content.CloseComponent();
            content.AddContent(340, " ");
            content.AddContent(341, L["Brokers_HideCustomers"].Value);
            content.CloseElement();
            content.CloseElement();

            content.CloseElement();
        }

        /// <summary>
        /// Delete appears only for a broker with an Id above zero, meaning one that already exists.
        /// Both buttons are disabled while sending, and the spacer markup sits between them.
        /// </summary>
        private void BuildEditorFooter(RenderTreeBuilder footer)
        {
            if (editing?.Id > 0)
            {
                footer.OpenElement(343, "button");
                footer.AddAttribute(344, "type", "button");
                footer.AddAttribute(345, "class", "btn btn-secondary btn-sm");
                footer.AddAttribute(346, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteAsync));
                footer.AddAttribute(347, "disabled", sending);
                AddIcon(footer, 348, "trash");
                footer.AddContent(351, " ");
                footer.AddContent(352, L["Common_Delete"].Value);
                footer.CloseElement();
            }
            footer.AddMarkupContent(353, "<span class=\"spacer\"></span>");
            footer.OpenComponent<SfButton>(354);
            footer.AddComponentParameter(355, "IsPrimary", true);
            footer.AddComponentParameter(356, "Disabled", sending);
            footer.AddComponentParameter(357, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveBrokerAsync));
            footer.AddAttribute(358, "ChildContent", (RenderFragment)(label => label.AddContent(359, L["Common_Save"].Value)));
            footer.CloseComponent();
        }

        /// <summary>
        /// The broker and history requests start before the profile is awaited, so the three calls
        /// overlap and the page waits about as long as the slowest one. Every active broker starts
        /// ticked. A failure in those calls lands in the outer catch, which fills brokers and
        /// profile with empty instances so the loading state ends, and FillTemplate is skipped,
        /// leaving the subject and text empty.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                var brokersTask = BrokerClient.GetBrokersAsync();
                var historyTask = BrokerClient.GetNotificationsAsync(100);
                profile = await Profiles.GetProfileAsync();
                brokers = (await brokersTask).ToList();
                history = (await historyTask).ToList();
                foreach (var broker in brokers.Where(b => b.IsActive))
                {
                    selected.Add(broker.Id);
                }
                // Translated versions are a luxury: a single unavailable language
                // must not keep the whole page from loading.
                try
                {
                    var overview = await Translations.GetOverviewAsync();
                    sourceLanguage = language = overview.SourceLanguage;
                    // Source language first, then each translation marked as existing. Example:
                    // source de, with en existing and fr not, gives [de, en], so two chips render.
                    languages = new List<string> { sourceLanguage }.Concat(overview.Translations
                        .Where(t => t.Exists).Select(t => t.Language)).ToList();
                }
                catch (Exception)
                {
                    // Hides the chip row. language and sourceLanguage keep their earlier, equal
                    // values, so sends go out without a translated copy.
                    languages = new List<string>();
                }
                FillTemplate(profile);
            }
            catch (Exception error)
            {
                brokers ??= new List<Broker>();
                profile ??= new UserProfile();
                await Toasts.ErrorAsync(L["Brokers_LoadFailed"], UserFacingException.MessageFor(error));
            }
        }

        /// <summary>The default subject and body for the profile, in the
        /// display language. Called again when the language changes.</summary>
        private void FillTemplate(UserProfile? source)
        {
            // Builds the defaults inside a culture scope for the chosen language, which is
            // disposed when the method returns. Both fields are replaced, so anything the user
            // typed is discarded.
            using var scope = CultureScope.For(language);
            subject = BrokerMessages.DefaultSubject(source);
            // The body template is always built for Short, whatever attachment is picked in the
            // dropdown.
            message = BrokerMessages.DefaultBody(source, AttachmentKind.Short);
        }

        /// <summary>
        /// Ignores a click on the current chip and any call made before the profile exists.
        /// language is set before the await, so the highlight moves at once and a repeated click on
        /// the same chip is ignored.
        /// </summary>
        private async Task SetLanguageAsync(string code)
        {
            if (code == language || profile is null)
            {
                return;
            }
            language = code;
            try
            {
                // The source language needs no translation service to answer.
                var translated = code == sourceLanguage
                    ? profile
                    : await Translations.GetTranslatedProfileAsync(code);
                // A later chip has been chosen meanwhile; its own call fills the template.
                if (code != language)
                {
                    return;
                }
                // Example: choosing en and then fr quickly. The reply for en arrives after
                // language has become fr, so only fr's call fills the template.
                FillTemplate(translated);
            }
            catch (Exception error)
            {
                await Toasts.ErrorAsync(L["Brokers_LoadFailed"], UserFacingException.MessageFor(error));
            }
        }

        /// <summary>
        /// Called by each recipient checkbox with the new checked state. Adding to or removing from
        /// the set makes repeated calls harmless.
        /// </summary>
        private void Toggle(int id, bool on)
        {
            if (on)
            {
                selected.Add(id);
                return;
            }
            selected.Remove(id);
        }

        /// <summary>
        /// Ticks every listed broker, active or not; ids already ticked stay as they are.
        /// </summary>
        private void SelectAll()
        {
            foreach (var broker in brokers!)
            {
                selected.Add(broker.Id);
            }
        }

        private void SelectNone() => selected.Clear();

        /// <summary>
        /// Sends a single request for all ticked ids. The result carries one notification per
        /// attempt plus counts of sent and failed, which drive the history update, the
        /// last-notified dates and the toast.
        /// </summary>
        private async Task SendAsync()
        {
            sending = true;
            try
            {
                // An attachment of -1 becomes null, which is the per-broker choice, and the source
                // language also becomes null, so no translation is requested.
                var result = await BrokerClient.NotifyAsync(new()
                {
                    BrokerIds = selected.ToList(),
                    Subject = subject,
                    Message = message,
                    Attachment = attachment >= 0 ? (AttachmentKind)attachment : null,
                    // The source language needs no translated copy.
                    Language = language == sourceLanguage ? null : language
                });
                // The results are sorted newest first and inserted at the front, so the fresh
                // entries lead the list whatever order the server returned them in.
                history.InsertRange(0, result.Notifications.OrderByDescending(n => n.SentAt));
                // Only successful notifications update LastNotifiedAt, and a result for a broker
                // no longer in the list is skipped.
                foreach (var notification in result.Notifications.Where(n => n.Success))
                {
                    var broker = brokers!.FirstOrDefault(b => b.Id == notification.BrokerId);
                    if (broker is not null)
                    {
                        broker.LastNotifiedAt = notification.SentAt;
                    }
                }
                // Example: with three recipients of which one fails, Sent is 2 and Failed is 1,
                // and the warning toast shows both counts; if all three succeed, the plural
                // success text is shown with 3.
                if (result.Failed == 0)
                {
                    await Toasts.SuccessAsync(L["Brokers_SentToast"],
                        result.Sent == 1
                            ? L["Brokers_SentToastText_One"].Value
                            : L["Brokers_SentToastText_Other", result.Sent].Value);
                }
                else
                {
                    await Toasts.ShowAsync(L["Brokers_PartialToast"],
                        L["Brokers_PartialToastText", result.Sent, result.Failed].Value,
                        ToastKind.Warning);
                }
            }
            catch (Exception error)
            {
                await Toasts.ErrorAsync(L["Brokers_SendFailed"], UserFacingException.MessageFor(error));
            }
            finally
            {
                sending = false;
            }
        }

        private Broker? editing;
        private bool editorVisible;

        /// <summary>
        /// Always edits a copy. A new broker starts active with the Short attachment; an existing
        /// one is copied field by field, so a cancelled edit leaves the listed row untouched. A
        /// property added to Broker must also be copied here, or a save would send it unset.
        /// </summary>
        private void OpenEditor(Broker? broker)
        {
            editing = broker is null
                ? new Broker { IsActive = true, PreferredAttachment = AttachmentKind.Short }
                : new Broker
                {
                    Id = broker.Id, Company = broker.Company, ContactName = broker.ContactName,
                    Email = broker.Email, Phone = broker.Phone, Notes = broker.Notes,
                    IsActive = broker.IsActive, PreferredAttachment = broker.PreferredAttachment,
                    AnonymizeCustomers = broker.AnonymizeCustomers, CreatedAt = broker.CreatedAt,
                    LastNotifiedAt = broker.LastNotifiedAt
                };
            editorVisible = true;
        }

        /// <summary>
        /// The broker returned by the client replaces the entry with the same Id, or, when none
        /// matches, is appended and ticked if active. Ticks of existing brokers are left alone even
        /// if IsActive changed. The list is then sorted by company and the dialog closes; on
        /// failure the dialog stays open with the edits kept.
        /// </summary>
        private async Task SaveBrokerAsync()
        {
            if (editing is null)
            {
                return;
            }
            sending = true;
            try
            {
                var saved = await BrokerClient.SaveBrokerAsync(editing);
                var index = brokers!.FindIndex(b => b.Id == saved.Id);
                if (index >= 0)
                {
                    brokers[index] = saved;
                }
                else
                {
                    brokers.Add(saved);
                    if (saved.IsActive)
                    {
                        selected.Add(saved.Id);
                    }
                }
                // Builds a new sorted list, so a new or renamed broker moves to its alphabetical
                // place by company.
                brokers = brokers.OrderBy(b => b.Company).ToList();
                editorVisible = false;
                await Toasts.SuccessAsync(L["Brokers_Saved"], saved.Company);
            }
            catch (Exception error)
            {
                await Toasts.ErrorAsync(L["Brokers_SaveFailed"], UserFacingException.MessageFor(error));
            }
            finally
            {
                sending = false;
            }
        }

        /// <summary>
        /// Removes the broker locally only after the client call succeeds, and drops its id from
        /// the selection so later sends skip it. Its history entries remain.
        /// </summary>
        private async Task DeleteAsync()
        {
            if (editing is null)
            {
                return;
            }
            sending = true;
            try
            {
                await BrokerClient.DeleteBrokerAsync(editing.Id);
                // Matches on the copy's Id, which OpenEditor took from the listed broker, so the
                // right row is removed.
                brokers!.RemoveAll(b => b.Id == editing.Id);
                selected.Remove(editing.Id);
                editorVisible = false;
                await Toasts.SuccessAsync(L["Brokers_Deleted"], editing.Company);
            }
            catch (Exception error)
            {
                await Toasts.ErrorAsync(L["Brokers_DeleteFailed"], UserFacingException.MessageFor(error));
            }
            finally
            {
                sending = false;
            }
        }

        /// <summary>
        /// Rows for the two dropdowns. The field settings in BuildMessage and BuildEditorContent
        /// refer to these property names as strings.
        /// </summary>
        private sealed record AttachmentOption(int Value, string Text);

        private sealed record AttachmentChoice(AttachmentKind Kind, string Text);
    }
}
