/*
 * Renders the sign-in page for anonymous visitors at /login under the auth layout, with an email
 * and password form, a line showing the server and version, and a row of UI-language buttons.
 * Typing updates the email and password fields, which feed CanSubmit and so decide whether the
 * submit button is enabled. Submitting runs SignInAsync, which sets busy so the next render
 * disables the inputs and swaps the button label. It then calls the auth client, notifies the
 * authentication state provider and navigates to a return path filtered by SafeReturnUrl. API
 * failures land in error, which the render shows as an alert.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Fenneria.Client;
using Fenneria.Domain.Localization;
using Fenneria.Maui.Services;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;

namespace Fenneria.Maui.Components.Pages;

[AllowAnonymous]
[Layout(typeof(Fenneria.Shared.Layout.AuthLayout))]
[Route("/login")]
public class Login : ComponentBase
{
    /// <summary>
    /// Added as a valueless attribute on each HTML element this page renders, but not passed to the
    /// Syncfusion components.
    /// </summary>
    private const string CssScope = "b-murpsz4lj1";

    private string email = "";
    private string password = "";
    /// <summary>
    /// Null means no alert is rendered; SignInAsync clears it at the start of each attempt and sets
    /// it on an API failure.
    /// </summary>
    private string? error;
    /// <summary>
    /// True while a sign-in call is in flight; it disables both inputs and the button and makes
    /// SignInAsync return at once.
    /// </summary>
    private bool busy;

    /// <summary>
    /// Filled from the ReturnUrl query-string value and only ever used after SafeReturnUrl has
    /// filtered it.
    /// </summary>
    [SupplyParameterFromQuery] public string? ReturnUrl { get; set; }

    /// <summary>
    /// Email needs a non-whitespace character, while any non-empty password counts, so a password
    /// of only spaces still enables submit.
    /// </summary>
    private bool CanSubmit =>
        !string.IsNullOrWhiteSpace(email) && !string.IsNullOrEmpty(password);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, L["Login_Title"]);
            title.AddMarkupContent(3, " – fenneria");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n");

        builder.OpenElement(5, "h1");
        builder.AddAttribute(6, "class", "auth-heading");
        builder.AddAttribute(7, CssScope);
        builder.AddContent(8, L["Login_Title"]);
        builder.CloseElement();
        builder.AddMarkupContent(9, "\r\n");

        builder.OpenElement(10, "p");
        builder.AddAttribute(11, "class", "auth-intro");
        builder.AddAttribute(12, CssScope);
        builder.AddContent(13, L["Login_IntroApp"]);
        builder.CloseElement();
        builder.AddMarkupContent(14, "\r\n\r\n");

        builder.OpenElement(15, "form");
        builder.AddAttribute(16, "class", "auth-form");
        // Submit goes through SignInAsync; the prevent-default flag set next stops the browser
        // from also doing its own form post and page load.
        builder.AddAttribute(17, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, SignInAsync));
        builder.AddEventPreventDefaultAttribute(18, "onsubmit", true);
        builder.AddAttribute(19, CssScope);

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "field");
        builder.AddAttribute(22, CssScope);
        builder.OpenElement(23, "label");
        builder.AddAttribute(24, "for", "login-email");
        builder.AddAttribute(25, CssScope);
        builder.AddContent(26, L["Common_Email"]);
        builder.CloseElement();
        builder.AddMarkupContent(27, "\r\n        ");
        builder.OpenComponent<SfTextBox>(28);
        builder.AddComponentParameter(29, "ID", "login-email");
        builder.AddComponentParameter(30, "Value", email);
        // Input fires on each keystroke, so email is current before the field loses focus; because
        // the callback has this component as receiver, the page re-renders and the button's
        // Disabled state follows the typing. ValueChange writes the same field on commit.
        builder.AddComponentParameter(31, "Input",
            EventCallback.Factory.Create<InputEventArgs>(this, e => email = e.Value));
        builder.AddComponentParameter(32, "ValueChange",
            EventCallback.Factory.Create<ChangedEventArgs>(this, e => email = e.Value));
        builder.AddComponentParameter(33, "Type", InputType.Email);
        builder.AddComponentParameter(34, "Placeholder", (string)L["Login_EmailPlaceholder"]);
        builder.AddComponentParameter(35, "Autocomplete", AutoComplete.On);
        builder.AddComponentParameter(36, "Enabled", !busy);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(37, "\r\n    ");

        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "field");
        builder.AddAttribute(40, CssScope);
        builder.OpenElement(41, "label");
        builder.AddAttribute(42, "for", "login-password");
        builder.AddAttribute(43, CssScope);
        builder.AddContent(44, L["Login_Password"]);
        builder.CloseElement();
        builder.AddMarkupContent(45, "\r\n        ");
        builder.OpenComponent<SfTextBox>(46);
        builder.AddComponentParameter(47, "ID", "login-password");
        builder.AddComponentParameter(48, "Value", password);
        // Same binding as the email box; password is cleared only after a successful login, so a
        // failed attempt keeps it for a retry.
        builder.AddComponentParameter(49, "Input",
            EventCallback.Factory.Create<InputEventArgs>(this, e => password = e.Value));
        builder.AddComponentParameter(50, "ValueChange",
            EventCallback.Factory.Create<ChangedEventArgs>(this, e => password = e.Value));
        builder.AddComponentParameter(51, "Type", InputType.Password);
        builder.AddComponentParameter(52, "Enabled", !busy);
        builder.CloseComponent();
        builder.CloseElement();

        if (error != null)
        {
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "auth-error");
            builder.AddAttribute(55, "role", "alert");
            builder.AddAttribute(56, CssScope);
            builder.AddContent(57, error);
            builder.CloseElement();
        }

        builder.OpenComponent<SfButton>(58);
        builder.AddComponentParameter(59, "CssClass", "e-primary auth-submit");
        builder.AddComponentParameter(60, "IsPrimary", true);
        builder.AddComponentParameter(61, "Type", ButtonType.Submit);
        // Disabled while a call runs or while CanSubmit is false; SignInAsync repeats both checks
        // instead of relying on this state.
        builder.AddComponentParameter(62, "Disabled", busy || !CanSubmit);
        builder.AddAttribute(63, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(64, busy ? L["Login_Submitting"] : L["Login_Submit"]);
        }));
        builder.CloseComponent();
        // Closes the form opened above, so the submit button sits inside it and submits it.
        builder.CloseElement();
        builder.AddMarkupContent(65, "\r\n\r\n");

        builder.OpenElement(66, "p");
        builder.AddAttribute(67, "class", "auth-hint");
        builder.AddAttribute(68, CssScope);
        builder.AddContent(69, L["Login_AskAdmin"]);
        builder.AddContent(70, " ");
        builder.OpenElement(71, "a");
        builder.AddAttribute(72, "href", Environment.ProductPageUrl);
        builder.AddAttribute(73, "target", "_blank");
        builder.AddAttribute(74, CssScope);
        builder.AddContent(75, L["Login_MoreAndDemo"]);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(76, "\r\n");

        builder.OpenElement(77, "p");
        builder.AddAttribute(78, "class", "auth-meta");
        builder.AddAttribute(79, CssScope);
        // Host of the configured API base URL next to the version text, so the user can see which
        // server this build signs in to.
        builder.AddContent(80, AppConfig.ApiBaseUrl.Host);
        builder.AddMarkupContent(81, " · ");
        builder.AddContent(82, Environment.VersionText);
        builder.CloseElement();
        builder.AddMarkupContent(83, "\r\n\r\n");

        builder.OpenElement(84, "nav");
        builder.AddAttribute(85, "class", "auth-languages");
        builder.AddAttribute(86, "aria-label", (string)L["Settings_Language"]);
        builder.AddAttribute(87, CssScope);
        // Every iteration reuses the same sequence numbers with no key, so the diff matches
        // buttons by position in the order of ContentLanguages.Ui.
        foreach (var language in ContentLanguages.Ui)
        {
            builder.OpenElement(88, "button");
            builder.AddAttribute(89, "type", "button");
            // A null value makes Blazor leave the attribute out, so only the button for the
            // current UI language carries aria-current.
            builder.AddAttribute(90, "aria-current", ContentLanguages.CurrentUi == language ? "true" : null);
            builder.AddAttribute(91, "lang", language);
            builder.AddAttribute(92, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => Preferences.SetLanguageAsync(language)));
            builder.AddAttribute(93, CssScope);
            builder.AddContent(94, ContentLanguages.NativeName(language));
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private async Task SignInAsync()
    {
        if (busy || !CanSubmit) return;
        // Setting busy before the await lets the render at the first await show disabled inputs
        // and the submitting label.
        busy = true;
        error = null;
        try
        {
            await Auth.LoginAsync(email, password);
            password = "";
            // The client doesn't see a login as a navigation, so the auth view would keep
            // reporting anonymous over the token the login just stored.
            AuthenticationState.NotifyChanged();
            // replace: true swaps out the login entry in history, so Back does not come back here;
            // an empty path from SafeReturnUrl resolves to the app's base address.
            Navigation.NavigateTo(SafeReturnUrl(ReturnUrl), forceLoad: false, replace: true);
        }
        catch (ApiException ex) when (ex.IsUnauthorized || ex.StatusCode == System.Net.HttpStatusCode.BadRequest)
        {
            // A 401 or 400 with a blank Detail shows the generic invalid-login text; a 400 with a
            // non-blank Detail shows ex.Message, as does any other ApiException below. Exceptions
            // of other types propagate.
            error = string.IsNullOrWhiteSpace(ex.Detail) ? L["Login_Invalid"] : ex.Message;
        }
        catch (ApiException ex)
        {
            error = ex.Message;
        }
        finally
        {
            // Runs on success and failure alike, so the form is re-enabled even when a non-API
            // exception leaves the method.
            busy = false;
        }
    }

    /// <summary>Only same-app, non-login paths are honoured as a return target.</summary>
    private static string SafeReturnUrl(string? returnUrl)
    {
        // Examples: "/orders/5" gives "orders/5"; null, "orders", "//host/x" and "/\host" all give
        // "". The last two start with a slash, but browsers can read them as pointing at another
        // host.
        if (string.IsNullOrWhiteSpace(returnUrl)
            || !returnUrl.StartsWith('/')
            || returnUrl.StartsWith("//")
            || returnUrl.StartsWith("/\\"))
            return "";
        // Dropping the leading slash makes the result relative, so NavigationManager resolves it
        // against the app's base address.
        var path = returnUrl.TrimStart('/');
        // Case-insensitive, so "/Login?ReturnUrl=x" gives "" and a return target never leads back
        // to this page.
        return path.StartsWith("login", StringComparison.OrdinalIgnoreCase) ? "" : path;
    }

    [Inject] private IUiPreferences Preferences { get; set; } = default!;
    [Inject] private IAppEnvironment Environment { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] private TokenAuthenticationStateProvider AuthenticationState { get; set; } = default!;
    [Inject] private HttpAuthClient Auth { get; set; } = default!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = default!;
}
