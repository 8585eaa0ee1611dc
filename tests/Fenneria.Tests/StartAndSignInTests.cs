/*
 * Checks that the app's startup wiring builds every service the pages need and puts the Routes
 * component into the main window, then drives the Login page with bUnit. All tests share one
 * AppHost through the xUnit collection, so authentication state and stored preferences carry over
 * between tests; tests that need a signed-out start call SignOutAsync first. Each sign-in test
 * renders Login in a new context, fills the email and password inputs, submits the form, and then
 * reads the resulting URI and the app's authentication state.
 */
using Bunit;
using Fenneria.Client;
using Fenneria.Domain.Api;
using Fenneria.Maui;
using Fenneria.Maui.Components;
using Fenneria.Maui.Components.Pages;
using Fenneria.Maui.Services;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
using Fenneria.Shared.Versioning;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Xunit;

namespace Fenneria.Tests;

/// <summary>
/// The start job through the app's own composition, and the sign-in job on the Login page against
/// the server stand-in.
/// </summary>
[Collection(nameof(AppHost))]
public class StartAndSignInTests(AppHost host)
{
    [Fact]
    public void Start_composes_every_service_the_pages_inject_and_mounts_Routes_in_the_window()
    {
        // A scope is needed so scoped registrations can be resolved as well as singletons.
        using var scope = host.App.Services.CreateScope();
        Type[] injected =
        [
            typeof(IAppEnvironment), typeof(IFileService), typeof(ISessionService), typeof(IUiPreferences),
            typeof(ThemeService), typeof(ToastService), typeof(UpdateMonitor),
            typeof(IProfileClient), typeof(ISkillCatalogClient), typeof(IBrokerClient), typeof(IAdminClient),
            typeof(ITranslationClient), typeof(HttpAuthClient), typeof(TokenAuthenticationStateProvider),
            typeof(AuthenticationStateProvider), typeof(IStringLocalizer<AppStrings>),
        ];
        // No assertion follows because GetRequiredService throws on any missing registration, and
        // that fails the test.
        foreach (var type in injected)
            scope.ServiceProvider.GetRequiredService(type);
        // The session must outlive the app, so the secure store has to win over the clients' default.
        Assert.IsType<SecureStorageTokenStore>(scope.ServiceProvider.GetRequiredService<ITokenStore>());

        // The cast is needed because Window, not the IWindow interface, exposes Page.
        var window = (Window)host.App.Services.GetRequiredService<IApplication>().CreateWindow(null);
        var page = Assert.IsType<MainPage>(window.Page);
        // Exactly one BlazorWebView must sit anywhere under the main page; zero or two fails.
        var webView = Assert.Single(((IVisualTreeElement)page).GetVisualTreeDescendants().OfType<BlazorWebView>());
        Assert.Equal("wwwroot/index.html", webView.HostPage);
        var root = Assert.Single(webView.RootComponents);
        Assert.Equal("#app", root.Selector);
        Assert.Equal(typeof(Routes), root.ComponentType);
    }

    [Fact]
    public async Task Good_sign_in_reaches_the_page_asked_for()
    {
        await host.SignOutAsync();
        using var ctx = host.CreateContext();
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        // The return address is URL-encoded, so "%2Fverfuegbarkeit" decodes to "/verfuegbarkeit",
        // which is where a good sign-in should land.
        navigation.NavigateTo("login?returnUrl=%2Fverfuegbarkeit");
        var login = ctx.Render<Login>();

        login.Find("#login-email").Input("berater@fenneria.test");
        login.Find("#login-password").Input("berater123!");
        await login.Find("form").SubmitAsync();

        Assert.Equal(navigation.BaseUri + "verfuegbarkeit", navigation.Uri);
        // State is read from the app's own provider, so the sign-in must reach the shared app
        // state and not just the rendered page.
        var state = await host.App.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        Assert.Equal("berater@fenneria.test", state.User.FindFirst(System.Security.Claims.ClaimTypes.Email)?.Value);
    }

    [Fact]
    public async Task Wrong_password_shows_the_error_and_stays()
    {
        await host.SignOutAsync();
        using var ctx = host.CreateContext();
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("login");
        var login = ctx.Render<Login>();

        login.Find("#login-email").Input("berater@fenneria.test");
        login.Find("#login-password").Input("falsch");
        await login.Find("form").SubmitAsync();

        // Only non-blank alert text is required, so a change of wording or language does not break
        // the test.
        Assert.False(string.IsNullOrWhiteSpace(login.Find("[role=alert]").TextContent));
        // Staying on "login" means a failed attempt must not navigate anywhere.
        Assert.Equal(navigation.BaseUri + "login", navigation.Uri);
        var state = await host.App.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        // Assert.False on a nullable bool also fails on null, so an identity must exist and be
        // unauthenticated.
        Assert.False(state.User.Identity?.IsAuthenticated);
    }

    [Fact]
    public void An_empty_field_keeps_the_button_off()
    {
        using var ctx = host.CreateContext();
        var login = ctx.Render<Login>();
        // The button is queried again on every call because a re-render can replace the earlier
        // element.
        bool Off() => login.Find("button[type=submit]").HasAttribute("disabled");

        Assert.True(Off());
        login.Find("#login-email").Input("berater@fenneria.test");
        Assert.True(Off());
        login.Find("#login-password").Input("berater123!");
        Assert.False(Off());
        // A single space must count as empty, so the check has to trim or test for whitespace.
        login.Find("#login-email").Input(" ");
        Assert.True(Off());
    }

    [Fact]
    public async Task The_language_buttons_on_the_sign_in_page_switch_the_UI_language()
    {
        await host.SignOutAsync();
        // The stored value is kept so that the finally block can put it back for later tests.
        var before = MauiUiPreferences.Stored;
        using var ctx = host.CreateContext();
        try
        {
            var login = ctx.Render<Login>();
            await login.Find("button[lang=en]").ClickAsync(new MouseEventArgs());
            Assert.Equal("en", MauiUiPreferences.Stored);
            // A second render shows that a new page picks up the stored language.
            Assert.Equal("true", ctx.Render<Login>().Find("button[lang=en]").GetAttribute("aria-current"));
        }
        finally
        {
            // The language is reset through the service rather than by writing Stored directly.
            await ctx.Services.GetRequiredService<IUiPreferences>().SetLanguageAsync(before);
        }
    }
}
