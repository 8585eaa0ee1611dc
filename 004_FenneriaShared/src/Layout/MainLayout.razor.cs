/*
 * Renders the signed-in application shell by hand with a RenderTreeBuilder: a top bar, a sidebar
 * holding feature-filtered user links and an admin group, the routed page inside an error
 * boundary, a mobile bottom bar, dialogs and a toast host. The admin flag, display name and
 * initials come from the cascading authentication state on each parameter set. ThemeService drives
 * the dark flag that is cascaded to pages. The nav drawer flag is toggled by the menu button and
 * cleared on every navigation. Service events are attached in OnInitialized and detached in
 * Dispose, and their handlers re-enter the component through InvokeAsync. Toasts raised through
 * ToastService appear on the captured SfToast once the first render has produced it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Fenneria.Domain;
using Fenneria.Domain.Localization;
using Fenneria.Shared.Components;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
using Fenneria.Shared.Versioning;
using Syncfusion.Blazor.Notifications;
using System.Security.Claims;

namespace Fenneria.Shared.Layout;

/// <summary>
/// Authenticated application shell: responsive navigation and user menu.
/// </summary>
public class MainLayout : LayoutComponentBase, IDisposable
{
    /// <summary>
    /// Resolved in OnParametersSetAsync; when no provider cascades it, the user fields keep their
    /// empty defaults.
    /// </summary>
    [CascadingParameter] private Task<AuthenticationState>? AuthState { get; set; }

    [Inject] private ThemeService Theme { get; set; } = default!;
    [Inject] private IJSRuntime JS { get; set; } = default!;
    [Inject] private ToastService Toasts { get; set; } = default!;
    [Inject] private ISessionService Session { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private IAppEnvironment Environment { get; set; } = default!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = default!;

    /// <summary>
    /// Filled by the reference capture on the SfToast during rendering, so it is null until the
    /// first render completes.
    /// </summary>
    private SfToast? toast;
    /// <summary>
    /// Captured from the ErrorBoundary around Body so that Retry and navigation can reset it.
    /// </summary>
    private ErrorBoundary? errorBoundary;
    /// <summary>
    /// Drives the "nav-open" class on the shell; only the desktop menu button sets it true, while
    /// the backdrop and any navigation clear it.
    /// </summary>
    private bool navOpen;
    private bool isAdmin;
    /// <summary>
    /// Last value read from ThemeService; it is cascaded to pages under the name "DarkMode".
    /// </summary>
    private bool dark;
    private string displayName = "";
    private string initials = "";

    private bool IsMobile => FeatureAccess.IsMobile(Environment.Platform);
    /// <summary>
    /// Both checks go through FeatureAccess with the current platform, so the sidebar's admin group
    /// depends on platform as well as on the user's admin claim.
    /// </summary>
    private bool ShowAdmin => FeatureAccess.IsAvailable(AppFeature.Admin, Environment.Platform, isAdmin);

    /// <summary>
    /// Href is relative to the app base, so the empty string means the home page; TextKey is looked
    /// up in the localizer at render time.
    /// </summary>
    private sealed record NavItem(string Href, string TextKey, string Icon, AppFeature Feature);

    private static readonly NavItem[] AllUserItems =
    {
        new("", "Nav_Home", "home", AppFeature.Home),
        new("profil", "Nav_Profile", "user", AppFeature.ProfileEditor),
        new("projekte", "Nav_Projects", "briefcase", AppFeature.Projects),
        new("skills", "Nav_Skills", "tags", AppFeature.Skills),
        new("verfuegbarkeit", "Nav_Availability", "calendar", AppFeature.Availability),
        new("vermittler", "Nav_Brokers", "send", AppFeature.NotifyBrokers),
        new("uebersetzungen", "Nav_Translations", "translate", AppFeature.Translation),
        new("export", "Nav_Export", "download", AppFeature.Export),
        new("einstellungen", "Nav_Settings", "settings", AppFeature.Settings),
    };

    /// <summary>
    /// All entries share AppFeature.Admin; they are not filtered one by one but shown or hidden
    /// together by ShowAdmin.
    /// </summary>
    private static readonly NavItem[] AdminItems =
    {
        new("admin", "Nav_Dashboard", "chart", AppFeature.Admin),
        new("admin/benutzer", "Nav_Users", "users", AppFeature.Admin),
        new("admin/skills", "Nav_SkillCatalog", "layers", AppFeature.Admin),
        new("admin/aktivitaeten", "Nav_Activities", "activity", AppFeature.Admin),
    };

    // The bottom bar shown on mobile platforms offers five tabs.
    private static readonly NavItem[] MobileItems =
    {
        new("", "Nav_Start", "home", AppFeature.Home),
        new("verfuegbarkeit", "Nav_AvailableShort", "calendar", AppFeature.Availability),
        new("skills", "Nav_Skills", "tags", AppFeature.Skills),
        new("vermittler", "Nav_Brokers", "send", AppFeature.NotifyBrokers),
        new("export", "Nav_ExportShort", "download", AppFeature.Export),
    };

    /// <summary>
    /// Evaluated afresh on every render, so a change to isAdmin after authentication shows or hides
    /// items on the next render.
    /// </summary>
    private IEnumerable<NavItem> UserItems => AllUserItems.Where(i =>
        FeatureAccess.IsAvailable(i.Feature, Environment.Platform, isAdmin));

    /// <summary>
    /// Sequence numbers are fixed per source position, which lets the Blazor diff match elements
    /// across renders; items in a loop reuse one number for each repeated position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // With neither flag set the result is "app-shell  " with trailing spaces; CSS ignores the
        // extra whitespace.
        builder.AddAttribute(1, "class", "app-shell " + (IsMobile ? "mobile" : "") + " " + (navOpen ? "nav-open" : ""));

        // Top bar
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "topbar");
        if (!IsMobile)
        {
            builder.OpenElement(4, "button");
            builder.AddAttribute(5, "type", "button");
            builder.AddAttribute(6, "class", "icon-btn on-dark");
            builder.AddAttribute(7, "title", L["Layout_Menu"]);
            builder.AddAttribute(8, "aria-label", L["Layout_Menu"]);
            // Creating the callback with this as receiver makes the component re-render after the
            // toggle, so the drawer class updates without an explicit StateHasChanged.
            builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => navOpen = !navOpen));
            builder.OpenComponent<Icon>(10);
            builder.AddComponentParameter(11, "Name", "menu");
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            // On mobile the menu button gives way to the brand mark, because navigation there goes
            // through the bottom bar instead of the drawer.
            builder.OpenComponent<BrandMark>(12);
            builder.AddComponentParameter(13, "Size", 28);
            builder.AddComponentParameter(14, "White", true);
            builder.CloseComponent();
        }
        builder.AddMarkupContent(15, "<div class=\"title\">fenneria</div>");
        builder.OpenComponent<AppInfoButton>(16);
        builder.CloseComponent();
        // Mobile has no sidebar tools, so settings gets its own link in the top bar.
        if (IsMobile)
        {
            builder.OpenElement(17, "a");
            builder.AddAttribute(18, "class", "icon-btn on-dark");
            builder.AddAttribute(19, "href", "einstellungen");
            builder.AddAttribute(20, "title", L["Nav_Settings"]);
            builder.AddAttribute(21, "aria-label", L["Nav_Settings"]);
            builder.OpenComponent<Icon>(22);
            builder.AddComponentParameter(23, "Name", "settings");
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.OpenElement(24, "button");
        builder.AddAttribute(25, "type", "button");
        builder.AddAttribute(26, "class", "icon-btn on-dark");
        builder.AddAttribute(27, "title", L["Layout_SignOut"]);
        builder.AddAttribute(28, "aria-label", L["Layout_SignOut"]);
        // The top-bar and sidebar sign-out buttons both call SignOutAsync, and either one ends the
        // session.
        builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignOutAsync));
        builder.OpenComponent<Icon>(30);
        builder.AddComponentParameter(31, "Name", "logout");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Sidebar
        builder.OpenElement(32, "aside");
        builder.AddAttribute(33, "class", "sidebar");
        builder.AddAttribute(34, "aria-label", L["Layout_Navigation"]);

        builder.OpenElement(35, "a");
        builder.AddAttribute(36, "class", "sidebar-brand");
        // An attribute added with no value renders as a bare href, which browsers resolve to the
        // current document.
        builder.AddAttribute(37, "href");
        builder.OpenComponent<BrandMark>(38);
        builder.AddComponentParameter(39, "Size", 40);
        builder.CloseComponent();
        builder.AddMarkupContent(40, "<div><div class=\"brand-name\">fenneria</div><div class=\"brand-tag\">by valsarex</div></div>");
        builder.CloseElement();

        builder.OpenElement(41, "nav");
        builder.AddAttribute(42, "class", "nav");
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "nav-group-label");
        builder.AddContent(45, L["Nav_MyArea"]);
        builder.CloseElement();
        foreach (var item in UserItems)
        {
            builder.OpenComponent<NavLink>(46);
            builder.AddComponentParameter(47, "class", "nav-link");
            builder.AddComponentParameter(48, "href", item.Href);
            // The empty home href needs exact matching: under Prefix it would match every path and
            // highlight Home on all pages.
            builder.AddComponentParameter(49, "Match", item.Href == "" ? NavLinkMatch.All : NavLinkMatch.Prefix);
            builder.AddAttribute(50, "ChildContent", NavLinkContent(item));
            builder.CloseComponent();
        }
        if (ShowAdmin)
        {
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "nav-group");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "nav-group-label");
            builder.AddContent(55, L["Nav_Admin"]);
            builder.CloseElement();
            foreach (var item in AdminItems)
            {
                builder.OpenComponent<NavLink>(56);
                builder.AddComponentParameter(57, "class", "nav-link");
                builder.AddComponentParameter(58, "href", item.Href);
                // "admin" is a prefix of "admin/benutzer" and the other admin paths, so the
                // dashboard link matches exactly to keep it from staying active on its sub-pages.
                builder.AddComponentParameter(59, "Match", item.Href == "admin" ? NavLinkMatch.All : NavLinkMatch.Prefix);
                builder.AddAttribute(60, "ChildContent", NavLinkContent(item));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "sidebar-footer");
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "user-chip");
        builder.OpenElement(65, "div");
        builder.AddAttribute(66, "class", "avatar");
        // Stays empty until OnParametersSetAsync has read the user, so the avatar and name can
        // render blank on the first pass.
        builder.AddContent(67, initials);
        builder.CloseElement();
        builder.OpenElement(68, "div");
        builder.AddAttribute(69, "class", "who");
        builder.OpenElement(70, "div");
        builder.OpenElement(71, "b");
        builder.AddContent(72, displayName);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "role");
        builder.AddContent(75, isAdmin ? L["Layout_RoleAdmin"] : L["Layout_RoleUser"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(76, "button");
        builder.AddAttribute(77, "type", "button");
        builder.AddAttribute(78, "class", "icon-btn");
        builder.AddAttribute(79, "title", L["Layout_SignOut"]);
        builder.AddAttribute(80, "aria-label", L["Layout_SignOut"]);
        builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SignOutAsync));
        builder.OpenComponent<Icon>(82);
        builder.AddComponentParameter(83, "Name", "logout");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "sidebar-tools");
        builder.OpenComponent<NavLink>(86);
        builder.AddComponentParameter(87, "class", "icon-btn");
        builder.AddComponentParameter(88, "href", "einstellungen");
        builder.AddComponentParameter(89, "title", L["Nav_Settings"]);
        builder.AddComponentParameter(90, "aria-label", L["Nav_Settings"]);
        builder.AddAttribute(91, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<Icon>(0);
            content.AddComponentParameter(1, "Name", "settings");
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "version");
        builder.AddContent(94, "fenneria ");
        // The footer reads as "fenneria", the version text, a dot separator and the platform's
        // display label.
        builder.AddContent(95, Environment.VersionText);
        builder.AddMarkupContent(96, " · ");
        builder.AddContent(97, Labels.ToDisplay(Environment.Platform));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "nav-backdrop");
        // The backdrop only closes the drawer; the receiver-bound callback triggers the re-render.
        builder.AddAttribute(100, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => navOpen = false));
        builder.CloseElement();

        // Page content
        builder.OpenElement(101, "div");
        builder.AddAttribute(102, "class", "main");
        builder.OpenElement(103, "main");
        builder.AddAttribute(104, "class", "main-content");
        // Exceptions thrown while rendering the page are caught here, so the shell stays usable
        // and only the content area shows the error panel.
        builder.OpenComponent<ErrorBoundary>(105);
        builder.AddAttribute(106, "ChildContent", (RenderFragment)(content =>
        {
            // Pages read this through a cascading parameter named "DarkMode"; when UpdateDarkAsync
            // changes the flag, those consumers re-render.
            content.OpenComponent<CascadingValue<bool>>(0);
            content.AddComponentParameter(1, "Value", dark);
            content.AddComponentParameter(2, "Name", "DarkMode");
            content.AddAttribute(3, "ChildContent", Body);
            content.CloseComponent();
        }));
        // The fragment receives the caught exception and shows the text
        // UserFacingException.MessageFor derives from it beneath a localized title.
        builder.AddAttribute(107, "ErrorContent", (RenderFragment<Exception>)(error => content =>
        {
            content.OpenElement(0, "div");
            content.AddAttribute(1, "class", "content-narrow");
            content.AddAttribute(2, "style", "padding-top:32px");
            content.OpenElement(3, "div");
            content.AddAttribute(4, "class", "notice notice-error");
            content.OpenElement(5, "div");
            content.OpenElement(6, "b");
            content.AddContent(7, L["Layout_ErrorTitle"]);
            content.CloseElement();
            content.AddMarkupContent(8, "<br>");
            content.AddContent(9, UserFacingException.MessageFor(error));
            content.CloseElement();
            content.CloseElement();
            content.OpenElement(10, "button");
            content.AddAttribute(11, "type", "button");
            content.AddAttribute(12, "class", "btn");
            // Retry resets the boundary through Recover, so Body is rendered again in place of the
            // error panel.
            content.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Recover));
            content.AddContent(14, L["Common_Retry"]);
            content.CloseElement();
            content.CloseElement();
        }));
        builder.AddComponentReferenceCapture(108, value => errorBoundary = (ErrorBoundary)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Bottom bar
        builder.OpenElement(109, "nav");
        // The bar is always in the markup; only the "show" class, set on mobile, makes it visible
        // through CSS.
        builder.AddAttribute(110, "class", "bottom-nav " + (IsMobile ? "show" : ""));
        builder.AddAttribute(111, "aria-label", L["Layout_MainNavigation"]);
        foreach (var item in MobileItems)
        {
            builder.OpenComponent<NavLink>(112);
            builder.AddComponentParameter(113, "href", item.Href);
            builder.AddComponentParameter(114, "Match", item.Href == "" ? NavLinkMatch.All : NavLinkMatch.Prefix);
            builder.AddAttribute(115, "ChildContent", NavLinkContent(item));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<AppDialogs>(116);
        builder.CloseComponent();

        // One toast host for the whole shell, anchored bottom-right; each message closes after
        // 4500 ms or through its close button.
        builder.OpenComponent<SfToast>(117);
        builder.AddComponentParameter(118, "Timeout", 4500);
        builder.AddComponentParameter(119, "ShowCloseButton", true);
        builder.AddComponentParameter(120, "Width", "340px");
        builder.AddAttribute(121, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<ToastPosition>(0);
            content.AddComponentParameter(1, "X", "Right");
            content.AddComponentParameter(2, "Y", "Bottom");
            content.CloseComponent();
        }));
        // ShowToastAsync depends on this capture and drops messages raised before it exists.
        builder.AddComponentReferenceCapture(122, value => toast = (SfToast)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// The fragment closes over item, and its sequence numbers are local to the fragment, so it can
    /// be reused for sidebar, admin and bottom-bar links.
    /// </summary>
    private RenderFragment NavLinkContent(NavItem item) => content =>
    {
        content.OpenComponent<Icon>(0);
        content.AddComponentParameter(1, "Name", item.Icon);
        content.CloseComponent();
        content.AddContent(2, " ");
        content.AddContent(3, L[item.TextKey]);
    };

    /// <summary>
    /// Runs on every parameter set, not just once, so the identity fields follow a new
    /// authentication state when the cascade supplies one.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // The shell chrome follows the session identity; without an authentication
        // state the defaults stay.
        if (AuthState is null) return;
        var user = (await AuthState).User;
        isAdmin = UserClaims.IsAdmin(user);
        displayName = UserClaims.DisplayNameOf(user);
        initials = UserClaims.InitialsOf(user);
    }

    /// <summary>
    /// Each subscription here has a matching removal in Dispose; without that, the services would
    /// keep calling handlers of a component that is gone.
    /// </summary>
    protected override void OnInitialized()
    {
        Navigation.LocationChanged += OnLocationChanged;
        Toasts.Shown += ShowToastAsync;
        Theme.Changed += OnThemeChanged;
    }

    /// <summary>
    /// JS interop and the theme query run once, after the first render, and later theme changes
    /// arrive through OnThemeChanged.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (!firstRender) return;
        // Tell the document which UI language is active.
        await JS.InvokeVoidAsync("fenneria.setDocumentLanguage", ContentLanguages.CurrentUi);
        await UpdateDarkAsync();
    }

    /// <summary>
    /// The event can be raised outside the component's dispatcher, so the update is marshalled with
    /// InvokeAsync and the returned task is discarded.
    /// </summary>
    private void OnThemeChanged() => _ = InvokeAsync(UpdateDarkAsync);

    /// <summary>
    /// Re-renders only when the value actually changes; an unchanged theme costs no render.
    /// </summary>
    private async Task UpdateDarkAsync()
    {
        var isDark = await Theme.IsDarkAsync();
        if (isDark == dark) return;
        dark = isDark;
        StateHasChanged();
    }

    /// <summary>
    /// Navigation closes the drawer and clears any error shown by the boundary, so moving to
    /// another page does not keep the previous page's error panel.
    /// </summary>
    private void OnLocationChanged(object? sender, LocationChangedEventArgs e)
    {
        navOpen = false;
        errorBoundary?.Recover();
        // The event does not come through a receiver-bound callback, so the re-render is requested
        // explicitly and on the dispatcher.
        _ = InvokeAsync(StateHasChanged);
    }

    private async Task ShowToastAsync(ToastMessage message)
    {
        if (toast is null) return;
        // Success and any kind not listed here both fall through to the success style.
        var css = message.Kind switch
        {
            ToastKind.Error => "e-toast-danger",
            ToastKind.Warning => "e-toast-warning",
            ToastKind.Info => "e-toast-info",
            _ => "e-toast-success",
        };
        // ShowAsync runs through InvokeAsync because ToastService can raise Shown from outside the
        // component's dispatcher.
        await InvokeAsync(() => toast.ShowAsync(new ToastModel
        {
            Title = message.Title,
            Content = message.Text,
            CssClass = css,
        }));
    }

    /// <summary>
    /// Null-conditional because Retry or navigation can happen before the boundary reference has
    /// been captured.
    /// </summary>
    private void Recover() => errorBoundary?.Recover();

    /// <summary>
    /// Sign-out is handed entirely to ISessionService; the layout keeps no state of its own about
    /// it.
    /// </summary>
    private Task SignOutAsync() => Session.SignOutAsync();

    /// <summary>
    /// Detaches exactly the three handlers attached in OnInitialized, using the same method groups
    /// so the removal matches.
    /// </summary>
    public void Dispose()
    {
        Navigation.LocationChanged -= OnLocationChanged;
        Toasts.Shown -= ShowToastAsync;
        Theme.Changed -= OnThemeChanged;
    }
}
