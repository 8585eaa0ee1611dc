/*
 * Drives whole user jobs through the app's own composition, held by the shared AppHost fixture. A
 * test signs in through the host and builds a bUnit context with host.CreateContext. It then
 * renders Routes at a path, or a single page, and compares the result with what the API clients
 * resolved from host.App report. Rendering and server calls complete asynchronously, so checks
 * wait with WaitForElement or WaitForAssertion, bounded by Wait. Tests that change the theme, the
 * stored language or the release configuration restore them in finally blocks. Files the app opens
 * are read back from the Opened folder.
 */
using Bunit;
using Fenneria.Client;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Formatting;
using Fenneria.Domain.Versioning;
using Fenneria.Maui.Components;
using Fenneria.Maui.Services;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Pages;
using Fenneria.Shared.Pages.Admin;
using Fenneria.Shared.Services;
using Fenneria.Shared.Versioning;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Maui.Storage;
using Xunit;
using IElement = AngleSharp.Dom.IElement;

namespace Fenneria.Tests;

/// <summary>
/// The shell jobs (sign-out, navigation, home, quick export, settings, updates) and the admin dashboard and
/// user pages, done through the app's composition against the server stand-in.
/// </summary>
[Collection(nameof(AppHost))]
public class ShellAndAdminJobTests(AppHost host)
{
    /// <summary>
    /// The upper bound for every wait on rendering or on a server round trip.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Resolves services from the app host's provider rather than from a bUnit context, so checks
    /// go through the app's own registrations.
    /// </summary>
    private T App<T>() where T : notnull => host.App.Services.GetRequiredService<T>();

    /// <summary>
    /// Looks up a localized string by key, with format arguments, in the current UI culture.
    /// Expectations therefore follow whichever language is active.
    /// </summary>
    private string L(string key, params object[] args) => App<IStringLocalizer<AppStrings>>()[key, args].Value;

    /// <summary>The platform's viewer and browser stand-in writes what the app opens here.</summary>
    private static string Opened => Path.Combine(Path.GetDirectoryName(FileSystem.Current.CacheDirectory)!, "opened");

    /// <summary>
    /// Navigates first so that Routes sees the target path on its first render.
    /// </summary>
    private static IRenderedComponent<Routes> RenderAt(BunitContext ctx, string path)
    {
        ctx.Services.GetRequiredService<NavigationManager>().NavigateTo(path);
        return ctx.Render<Routes>();
    }

    /// <summary>A new consultant with an untouched profile, signed in; returns the last name.</summary>
    private async Task<string> FreshConsultantAsync()
    {
        // An eight-hex-digit random suffix gives each run a distinct consultant.
        var name = "Neu" + Guid.NewGuid().ToString("N")[..8];
        await host.SignInFreshConsultantAsync("Test", name);
        return name;
    }

    [Fact]
    public async Task Sign_out_clears_the_session_and_shows_sign_in()
    {
        await host.SignInAsync("berater@fenneria.test", "berater123!");
        using var ctx = host.CreateContext();
        var app = RenderAt(ctx, "/");
        app.WaitForElement(".app-shell", Wait);

        // Finds the sign-out button by its localized aria-label and clicks the first match.
        await app.FindAll($"button[aria-label='{L("Layout_SignOut")}']")[0].ClickAsync(new MouseEventArgs());

        app.WaitForElement("#login-email", Wait);
        Assert.EndsWith("/login", ctx.Services.GetRequiredService<NavigationManager>().Uri);
        // Signing out must also clear the stored token, not only redirect.
        Assert.Null(await App<ITokenStore>().GetAsync());
    }

    [Fact]
    public async Task A_refused_or_expired_token_sends_the_user_back_to_sign_in()
    {
        await host.SignInAsync("berater@fenneria.test", "berater123!");
        var store = App<ITokenStore>();
        var session = (await store.GetAsync())!;

        // Refused: the app still believes in the session until the page's call comes back 401.
        await store.SaveAsync(session with { AccessToken = "abgelaufen" });
        // The altered access token makes the page's API call come back 401. The app must then
        // clear the store and redirect, carrying the route as an encoded returnUrl.
        using (var ctx = host.CreateContext())
        {
            var app = RenderAt(ctx, "verfuegbarkeit");
            var navigation = ctx.Services.GetRequiredService<NavigationManager>();
            // The expected URL is the base URI plus login?returnUrl=%2Fverfuegbarkeit, the route
            // with a leading slash, URL-encoded.
            app.WaitForAssertion(() => Assert.Equal(navigation.BaseUri + "login?returnUrl=%2Fverfuegbarkeit", navigation.Uri), Wait);
            Assert.Null(await store.GetAsync());
        }

        // Expired: anonymous at once, without asking the server.
        await store.SaveAsync(session with { ExpiresAt = DateTime.UtcNow.AddMinutes(-5) });
        // ExpiresAt lies five minutes in the past, so the redirect is expected without any server
        // call.
        using (var ctx = host.CreateContext())
        {
            var app = RenderAt(ctx, "skills");
            var navigation = ctx.Services.GetRequiredService<NavigationManager>();
            app.WaitForAssertion(() => Assert.Equal(navigation.BaseUri + "login?returnUrl=%2Fskills", navigation.Uri), Wait);
        }
        // Signs out so that the altered session does not carry over into later tests.
        await host.SignOutAsync();
    }

    [Fact]
    public async Task Desktop_sidebar_shows_the_admin_group_only_to_admins_and_refuses_consultants_on_admin_pages()
    {
        // A link without an href maps to an empty string. The home link's href is "", matching the
        // first expected entry.
        string[] Links(IRenderedComponent<Routes> app, string selector) =>
            app.FindAll(selector).Select(a => a.GetAttribute("href") ?? "").ToArray();

        await host.SignInAsync("berater@fenneria.test", "berater123!");
        using (var ctx = host.CreateContext())
        {
            var app = RenderAt(ctx, "admin/benutzer");
            app.WaitForElement(".app-shell", Wait);
            // A consultant's sidebar lists exactly these nine links, in this order, and has no
            // admin group.
            Assert.Equal(["", "profil", "projekte", "skills", "verfuegbarkeit", "vermittler", "uebersetzungen", "export", "einstellungen"],
                Links(app, ".sidebar nav.nav > a.nav-link"));
            Assert.Empty(app.FindAll(".nav-group"));
            // On desktop the bottom navigation is present but lacks the show class.
            Assert.DoesNotContain("show", app.Find(".bottom-nav").ClassList);
            // The admin page itself refuses the consultant: the access-denied text appears and no
            // grid renders.
            app.WaitForAssertion(() => Assert.Contains(L("AccessDenied_App"), app.Find(".main-content").TextContent), Wait);
            Assert.Empty(app.FindAll(".sf-grid"));
        }

        await host.SignInAsync("admin@fenneria.test", "admin123!");
        using (var ctx = host.CreateContext())
        {
            var app = RenderAt(ctx, "admin/benutzer");
            // For an admin, the admin group lists these four links in order, and the users grid
            // loads.
            app.WaitForAssertion(() => Assert.Equal(["admin", "admin/benutzer", "admin/skills", "admin/aktivitaeten"],
                Links(app, ".nav-group a.nav-link")), Wait);
            app.WaitForElement(".sf-grid", Wait);
        }
    }

    /// <summary>The app's environment on a phone: only the platform differs.</summary>
    private sealed class PhoneEnvironment(IAppEnvironment app) : IAppEnvironment
    {
        /// <summary>
        /// Only Platform is overridden; every other member delegates to the app's environment.
        /// </summary>
        public AppPlatform Platform => AppPlatform.Android;
        public string VersionText => app.VersionText;
        public string LoginPath => app.LoginPath;
        public bool IsHybrid => app.IsHybrid;
        public string ProductPageUrl => app.ProductPageUrl;
    }

    [Fact]
    public async Task Mobile_shows_the_bottom_bar_and_a_notice_for_features_the_phone_lacks()
    {
        await host.SignInAsync("berater@fenneria.test", "berater123!");
        // Builds the context with the phone environment, so the shell renders its mobile layout.
        using var ctx = host.CreateContext(new PhoneEnvironment(App<IAppEnvironment>()));
        var app = RenderAt(ctx, "projekte");
        app.WaitForElement(".app-shell.mobile", Wait);

        // The shown bottom bar holds exactly these five links, in this order.
        Assert.Equal(["", "verfuegbarkeit", "skills", "vermittler", "export"],
            app.FindAll("nav.bottom-nav.show a").Select(a => a.GetAttribute("href")));
        // Profile, projects and translations are absent from the sidebar on the phone.
        Assert.DoesNotContain(app.FindAll(".sidebar a.nav-link"), a => a.GetAttribute("href") is "profil" or "projekte" or "uebersetzungen");
        // The projects page is gated on the phone: the feature-gate notice renders and no edit
        // list does.
        app.WaitForAssertion(() => Assert.Contains(L("FeatureGate_Title"), app.Find(".main-content").TextContent), Wait);
        Assert.Empty(app.FindAll(".edit-list"));
    }

    [Fact]
    public async Task Home_shows_the_figures_the_server_holds_for_a_fresh_consultant()
    {
        // A new account starts without exports or other history, so the figures asserted below are
        // predictable.
        var name = await FreshConsultantAsync();
        var from = DateOnly.FromDateTime(DateTime.Today).AddDays(20);
        var profiles = App<IProfileClient>();
        // Sets availability 20 days ahead and runs one short export. After the sign-in, this
        // yields the three activities checked below.
        await profiles.UpdateAvailabilityAsync(new AvailabilityInfo { AvailableFrom = from, Percent = 80, Mode = WorkMode.Remote });
        await profiles.ExportAsync(new ExportOptions { Kind = ProfileExportKind.Short });

        using var ctx = host.CreateContext();
        var page = ctx.Render<Home>();
        page.WaitForElement(".ring-label", Wait);
        // Reads the server's home data after the page has loaded, so the page is compared with the
        // figures it was built from.
        var home = await profiles.GetHomeAsync();

        Assert.Contains(name, page.Find("h1").TextContent);
        // The completeness figure is followed by a no-break space and a percent sign.
        Assert.Contains($"{home.Completeness}\u00a0%", page.Find(".ring-label").TextContent);
        Assert.Contains(ProfileFormat.Date(from), page.Find(".card-header h2").TextContent);
        // Of the four KPI values, only the third is 1, matching the single export; the others stay
        // 0 for a new consultant.
        Assert.Equal(["0", "0", "1", "0"], page.FindAll(".kpi-grid .stat-value").Select(v => v.TextContent.Trim()));
        Assert.NotEmpty(home.MissingItems);
        // The page lists at most the first four missing items, in server order.
        Assert.Equal(home.MissingItems.Take(4), page.FindAll(".missing-list li").Select(li => li.TextContent));
        // Activities are listed newest first: short export, availability update, login.
        Assert.Equal(new[] { ActivityType.ExportShort, ActivityType.AvailabilityUpdated, ActivityType.Login }.Select(t => t.ToDisplay()),
            page.FindAll(".list-item .title").Select(t => t.TextContent));
    }

    [Fact]
    public async Task Quick_export_from_Home_opens_the_PDF_and_the_server_counts_it()
    {
        await FreshConsultantAsync();
        using var ctx = host.CreateContext();
        var page = ctx.Render<Home>();
        page.WaitForElement(".action-tile", Wait);

        // The tile without the navy class produces a long export; the navy tile produces a short
        // one.
        foreach (var (tile, type) in new[] { ("button.action-tile:not(.navy)", ActivityType.ExportLong), ("button.action-tile.navy", ActivityType.ExportShort) })
        {
            await page.Find(tile).ClickAsync(new MouseEventArgs());
            // The newest activity's Details holds the file name the app wrote into the Opened
            // folder.
            var last = (await App<IProfileClient>().GetHomeAsync()).RecentActivities[0];
            Assert.Equal(type, last.Type);
            var file = Path.Combine(Opened, last.Details!);
            // The file must have been written within the last 30 seconds and start with the PDF
            // signature bytes.
            Assert.True(File.GetLastWriteTimeUtc(file) > DateTime.UtcNow.AddSeconds(-30));
            Assert.Equal("%PDF"u8.ToArray(), File.ReadAllBytes(file)[..4]);
        }
        // Both exports from the loop are counted.
        Assert.Equal(2, (await App<IProfileClient>().GetHomeAsync()).ExportCount);
    }

    [Fact]
    public async Task Settings_apply_and_keep_the_theme_and_switch_the_UI_language()
    {
        await host.SignInAsync("berater@fenneria.test", "berater123!");
        string themeBefore;
        // Captures the theme and stored language first, so the finally block can put them back for
        // other tests.
        using (var ctx = host.CreateContext()) themeBefore = await ctx.Services.GetRequiredService<ThemeService>().GetAsync();
        var languageBefore = MauiUiPreferences.Stored;
        try
        {
            using (var ctx = host.CreateContext())
            {
                var page = ctx.Render<Settings>();
                await page.Find("[data-theme-option=dark]").ClickAsync(new MouseEventArgs());
                // Choosing dark invokes fenneria.setTheme with "dark" and persists the theme in
                // the UI preferences.
                Assert.Equal("dark", ctx.JSInterop.Invocations["fenneria.setTheme"][^1].Arguments[0]);
                Assert.Equal("dark", await ctx.Services.GetRequiredService<IUiPreferences>().GetThemeAsync());
            }
            using (var ctx = host.CreateContext())
            {
                var page = ctx.Render<Settings>();
                // A fresh context reads the saved theme back: the dark option is checked, and
                // setTheme is called with dark again.
                page.WaitForAssertion(() => Assert.Equal("true", page.Find("[data-theme-option=dark]").GetAttribute("aria-checked")), Wait);
                Assert.True(await ctx.Services.GetRequiredService<ThemeService>().IsDarkAsync());
                Assert.Equal("dark", ctx.JSInterop.Invocations["fenneria.setTheme"][^1].Arguments[0]);

                // Choosing English stores "en" at once, and the German option is disabled
                // afterwards.
                page.Find("[data-language-option=en]").Click();
                Assert.Equal("en", MauiUiPreferences.Stored);
                Assert.True(page.Find("[data-language-option=de]").HasAttribute("disabled"));
            }
            using (var ctx = host.CreateContext())
            {
                var page = ctx.Render<Settings>();
                // A new context renders in English: the title reads Settings and the English
                // option is checked.
                Assert.Equal("Settings", page.Find("h1").TextContent.Trim());
                page.WaitForAssertion(() => Assert.Equal("true", page.Find("[data-language-option=en]").GetAttribute("aria-checked")), Wait);
            }
        }
        finally
        {
            using var ctx = host.CreateContext();
            await ctx.Services.GetRequiredService<ThemeService>().SetAsync(themeBefore);
            await ctx.Services.GetRequiredService<IUiPreferences>().SetLanguageAsync(languageBefore);
        }
        // Once the stored language is restored, the localizer returns the German title again.
        Assert.Equal("Einstellungen", L("Settings_Title"));
    }

    [Fact]
    public async Task About_shows_the_version_and_a_newer_release_prompts_and_opens_its_download()
    {
        await host.SignInAsync("berater@fenneria.test", "berater123!");
        using (var ctx = host.CreateContext())
        {
            var app = RenderAt(ctx, "einstellungen");
            // Opens the About dialog, then waits until the status element appears without its
            // muted modifier.
            app.WaitForElement("[data-app-info-button]", Wait).Click();
            app.WaitForElement("[data-app-info-dialog] .about__status:not(.about__status--muted)", Wait);
            // data-app-version holds the string form of the running version, and the visible text
            // contains its number. With no newer release published, no update marker renders.
            Assert.Equal(UpdateMonitor.Current.ToString(), app.Find(".about__version").GetAttribute("data-app-version"));
            Assert.Contains(UpdateMonitor.Current.Number, app.Find(".about__version").TextContent);
            Assert.Empty(app.FindAll("[data-update-available], [data-update-prompt]"));
        }

        // Changes the API's configuration in place. The app's next check then sees 99.0.0 as the
        // published Windows release.
        var config = host.Api.Configuration;
        var published = config["Releases:Windows:Version"];
        config["Releases:Windows:Version"] = "99.0.0";
        try
        {
            using var ctx = host.CreateContext();
            var app = RenderAt(ctx, "/");
            var prompt = app.WaitForElement("[data-update-prompt]", Wait);
            // The offered version is expected to carry build 0.
            Assert.Equal(new AppVersion("99.0.0", 0).ToString(), prompt.GetAttribute("data-update-prompt"));

            await app.Find("[data-update-prompt] .about__btn--primary").ClickAsync(new MouseEventArgs());
            // The primary button opens the download. The last line of opened.txt is the opened
            // URL, which must end with the Windows MSIX path under ApiRoutes.Downloads.
            Assert.EndsWith($"/{ApiRoutes.Downloads}/fenneria-windows.msix", File.ReadLines(Path.Combine(Opened, "opened.txt")).Last());
        }
        finally
        {
            // Restores the published version so that later tests see no pending update.
            config["Releases:Windows:Version"] = published;
        }
    }

    [Fact]
    public async Task Dashboard_period_change_loads_the_figures_for_that_period()
    {
        await host.SignInAsync("admin@fenneria.test", "admin123!");
        using var ctx = host.CreateContext();
        var page = ctx.Render<Dashboard>();
        // Counts the body rows of the chart's series table; each period is expected to yield that
        // many rows per day.
        int Days() => page.Find("table.sf-chart-series").QuerySelectorAll("tbody tr").Length;
        // The default period yields 30 rows.
        page.WaitForAssertion(() => Assert.Equal(30, Days()), Wait);

        // The first segmented button is the seven-day choice, labeled through Common_Days with 7.
        var seven = page.FindAll(".segmented button")[0];
        Assert.Equal(L("Common_Days", 7), seven.TextContent);
        seven.Click();

        page.WaitForAssertion(() => Assert.Equal(7, Days()), Wait);
        Assert.Contains("active", page.FindAll(".segmented button")[0].ClassList);
        var server = await App<IAdminClient>().GetDashboardAsync(7);
        var values = page.FindAll(".kpi-grid.card-overlap .stat-value").Select(v => v.TextContent).ToArray();
        // The second and fourth KPI values must match the server's export and login counts for
        // seven days, formatted with N0 in the current culture.
        Assert.Equal(server.Exports.ToString("N0"), values[1]);
        Assert.Equal(server.Logins.ToString("N0"), values[3]);
    }

    [Fact]
    public async Task Users_are_searched_created_with_a_password_shown_once_and_edited()
    {
        await host.SignInAsync("admin@fenneria.test", "admin123!");
        using var ctx = host.CreateContext();
        var page = ctx.Render<Users>();
        page.WaitForElement("tr.sf-grid-row", Wait);

        var all = await App<IAdminClient>().GetUsersAsync();
        // Without a search, the grid shows every user the server returns.
        Assert.Equal(all.Count, page.FindAll("tr.sf-grid-row").Count);
        // Searching by one user's display name narrows the grid to exactly one row.
        page.Find(".sf-grid-search").Input(all.Single(u => u.Email == "berater@fenneria.test").DisplayName);
        Assert.Contains("berater@fenneria.test", Assert.Single(page.FindAll("tr.sf-grid-row")).TextContent);

        // Create without a password: an empty form is refused, then the server's password shows once.
        page.Find(".page-hero .btn-light").Click();
        // Saving the empty create form is refused, and the dialog stays open with its four text
        // boxes.
        await page.Find(".sf-dialog-footer button").ClickAsync(new MouseEventArgs());
        Assert.Equal(4, page.FindAll(".sf-dialog input.sf-textbox").Count);
        var name = "Neu" + Guid.NewGuid().ToString("N")[..8];
        var email = $"{name.ToLowerInvariant()}@fenneria.test";
        IElement Box(int i) => page.FindAll(".sf-dialog input.sf-textbox")[i];
        // Fills the first three boxes and leaves the fourth empty, so the account is created
        // without a password from the form.
        Box(0).Input("Test");
        Box(1).Input(name);
        Box(2).Input(email);
        page.Find(".sf-dialog-footer button").Click();
        // The password the server generated is shown in a code element.
        var password = page.WaitForElement(".sf-dialog code", Wait).TextContent;
        Assert.Contains(L("Users_CreatedPassword").TrimEnd(':'), page.Find(".sf-dialog").TextContent);
        page.Find(".sf-dialog-footer button").Click();
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".sf-dialog")), Wait);
        page.Find(".page-hero .btn-light").Click();
        // Reopening the create dialog shows no password, so it appears only once.
        Assert.Empty(page.FindAll(".sf-dialog code"));
        page.Find(".sf-dialog-close").Click();
        // The password shown is the account's.
        Assert.Equal(email, (await App<HttpAuthClient>().LoginAsync(email, password)).User.Email);
        // Signs in as admin again before editing, since the check above logged in with the new
        // account's credentials.
        await host.SignInAsync("admin@fenneria.test", "admin123!");

        // Edit: make the new account an admin and deactivate it.
        page.Find(".sf-grid-search").Input(name);
        // Clicking the one matching row opens the edit dialog.
        page.Find("tr.sf-grid-row").Click();
        // The first switch sets the admin flag and the second the active flag, as the saved record
        // checked below shows.
        page.FindAll(".sf-dialog input.sf-switch")[0].Change(true);
        page.FindAll(".sf-dialog input.sf-switch")[1].Change(false);
        await page.Find(".sf-dialog-footer button").ClickAsync(new MouseEventArgs());
        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".sf-dialog")), Wait);
        // Once the dialog closes, the row shows the deactivated status.
        Assert.Contains(L("Users_StatusDeactivated"), page.Find("tr.sf-grid-row").TextContent);

        // The server must hold both changes to the new account.
        var saved = (await App<IAdminClient>().GetUsersAsync()).Single(u => u.Email == email);
        Assert.True(saved.IsAdmin);
        Assert.False(saved.IsActive);
    }
}
