/*
 * Renders a modal about panel from the shared update monitor: the running version, the state of
 * the latest update check, download links for other builds and fixed legal links. The parent owns
 * visibility through IsOpen and OnClose, and this component only asks to be closed. Opening is
 * detected by comparing IsOpen with its previous value. On opening, the update prompt is
 * suppressed, an immediate check starts and focus on the close button is queued for after the next
 * render. Monitor changes re-render the dialog through the Changed event, which is subscribed on
 * initialization and removed on disposal.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Fenneria.Domain.Versioning;
using Fenneria.Shared.Components;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Versioning;

/// <summary>The &quot;About fenneria&quot; dialog: version, update status, downloads.</summary>
public class AboutDialog : ComponentBase, IDisposable
{
    /// <summary>
    /// Captured during rendering so focus can move to the close button; it only refers to a live
    /// element after a render in which the dialog was open.
    /// </summary>
    private ElementReference closeButton;
    /// <summary>
    /// Set on each closed-to-open transition and cleared when focus is moved, so focus is taken
    /// once per opening rather than after every re-render.
    /// </summary>
    private bool focusPending;
    /// <summary>
    /// True while an install is awaited. It disables the install button and swaps its label, so
    /// repeated clicks cannot start a second install.
    /// </summary>
    private bool installing;
    /// <summary>
    /// IsOpen as of the previous parameter set, used to act only on the edges of opening and
    /// closing.
    /// </summary>
    private bool wasOpen;

    [Inject] private IAppEnvironment Environment { get; set; } = default!;
    [Inject] private UpdateMonitor Updates { get; set; } = default!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = default!;

    [Parameter] public bool IsOpen { get; set; }
    [Parameter] public EventCallback OnClose { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While closed, nothing is rendered, so the close button reference and the keyboard
        // handler exist only while the dialog is shown.
        if (!IsOpen)
        {
            return;
        }

        // Sequence numbers are fixed literals that the renderer uses to match elements between
        // renders, so each must stay constant for its position and unique within this method.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "about-backdrop");
        // A click on the backdrop outside the panel closes the dialog.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "about");
        builder.AddAttribute(5, "role", "dialog");
        builder.AddAttribute(6, "aria-modal", "true");
        builder.AddAttribute(7, "aria-labelledby", "about-title");
        builder.AddAttribute(8, "data-app-info-dialog");
        // Stops clicks inside the panel from bubbling to the backdrop handler, which would
        // otherwise close the dialog on any click within it.
        builder.AddEventStopPropagationAttribute(9, "onclick", true);
        // Escape pressed anywhere inside the panel closes it, and other keys are ignored.
        builder.AddAttribute(10, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));

        builder.OpenElement(11, "button");
        builder.AddAttribute(12, "type", "button");
        builder.AddAttribute(13, "class", "about__close");
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.AddAttribute(15, "aria-label", ReleaseTexts.Close);
        builder.AddAttribute(16, "title", ReleaseTexts.Close);
        builder.AddElementReferenceCapture(17, value => closeButton = value);
        builder.OpenComponent<AppInfoIcon>(18);
        builder.AddComponentParameter(19, "Name", "x");
        builder.AddComponentParameter(20, "Size", 20);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(21, "\n");

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "about__head");
        builder.OpenElement(24, "span");
        builder.AddAttribute(25, "class", "about__logo");
        builder.AddAttribute(26, "aria-hidden", "true");
        builder.OpenComponent<BrandMark>(27);
        builder.AddComponentParameter(28, "Size", 48);
        builder.CloseComponent();
        builder.CloseElement();
        builder.AddMarkupContent(29, "\n");
        builder.OpenElement(30, "div");
        builder.OpenElement(31, "h2");
        builder.AddAttribute(32, "id", "about-title");
        builder.AddAttribute(33, "class", "about__title");
        builder.AddContent(34, "fenneria");
        builder.CloseElement();
        builder.AddMarkupContent(35, "\n");
        builder.OpenElement(36, "p");
        builder.AddAttribute(37, "class", "about__version");
        // Exposes the raw running version as an attribute next to its localized text.
        builder.AddAttribute(38, "data-app-version", UpdateMonitor.Current);
        builder.AddContent(39, ReleaseTexts.Version(UpdateMonitor.Current));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Exactly one status branch is shown, in priority order, and an available release wins
        // even during a re-check. The checking text appears only before any successful check, so
        // later re-checks keep showing the previous failure or up-to-date message. With no
        // versions, no check running and no failure, no status is shown.
        if (Updates.Available is { } release)
        {
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "about__notice");
            builder.AddAttribute(42, "data-update-available", AppVersion.Of(release));
            builder.OpenElement(43, "p");
            builder.OpenComponent<AppInfoIcon>(44);
            builder.AddComponentParameter(45, "Name", "sparkles");
            builder.AddComponentParameter(46, "Size", 18);
            builder.CloseComponent();
            builder.AddContent(47, ReleaseTexts.UpdateText(release, UpdateMonitor.Current));
            builder.CloseElement();
            builder.AddMarkupContent(48, "\n");
            builder.OpenElement(49, "button");
            builder.AddAttribute(50, "type", "button");
            builder.AddAttribute(51, "class", "about__btn about__btn--primary");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InstallAsync));
            builder.AddAttribute(53, "disabled", installing);
            builder.AddContent(54, installing ? ReleaseTexts.Installing : ReleaseTexts.Install);
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (Updates.IsChecking && Updates.Versions is null)
        {
            builder.OpenElement(55, "p");
            builder.AddAttribute(56, "class", "about__status about__status--muted");
            builder.AddAttribute(57, "role", "status");
            builder.AddContent(58, ReleaseTexts.Checking);
            builder.CloseElement();
        }
        else if (Updates.LastCheckFailed)
        {
            builder.OpenElement(59, "p");
            builder.AddAttribute(60, "class", "about__status about__status--muted");
            builder.AddAttribute(61, "role", "status");
            builder.OpenComponent<AppInfoIcon>(62);
            builder.AddComponentParameter(63, "Name", "alert");
            builder.AddComponentParameter(64, "Size", 18);
            builder.CloseComponent();
            builder.AddContent(65, ReleaseTexts.CheckFailed);
            builder.CloseElement();
        }
        else if (Updates.Versions is not null)
        {
            builder.OpenElement(66, "p");
            builder.AddAttribute(67, "class", "about__status");
            builder.AddAttribute(68, "role", "status");
            builder.OpenComponent<AppInfoIcon>(69);
            builder.AddComponentParameter(70, "Name", "check");
            builder.AddComponentParameter(71, "Size", 18);
            builder.CloseComponent();
            builder.AddContent(72, ReleaseTexts.UpToDate);
            builder.CloseElement();
        }

        // The downloads section needs a host that offers downloads and a last successful check
        // listing at least one Android or Windows build, so an empty section is never rendered.
        if (Updates.OffersDownloads &&
            Updates.Versions is { } versions &&
            (versions.Android is not null || versions.Windows is not null))
        {
            builder.OpenElement(73, "section");
            builder.AddAttribute(74, "class", "about__downloads");
            builder.AddAttribute(75, "aria-labelledby", "about-downloads-title");
            builder.OpenElement(76, "h3");
            builder.AddAttribute(77, "id", "about-downloads-title");
            builder.AddAttribute(78, "class", "about__subtitle");
            builder.AddContent(79, ReleaseTexts.DownloadsTitle);
            builder.CloseElement();
            builder.AddMarkupContent(80, "\n");
            builder.OpenElement(81, "p");
            builder.AddAttribute(82, "class", "about__muted");
            builder.AddContent(83, ReleaseTexts.DownloadsText);
            builder.CloseElement();

            if (versions.Android is { } android)
            {
                // Download builds its own fragment, which is inserted here as a single content
                // frame.
                builder.AddContent(84, Download(android, ReleaseTexts.AndroidApp, ReleaseTexts.AndroidHint));
            }

            if (versions.Windows is { } windows)
            {
                builder.AddContent(85, Download(windows, ReleaseTexts.WindowsApp, ReleaseTexts.WindowsHint));
            }

            builder.CloseElement();
        }

        builder.OpenElement(86, "nav");
        builder.AddAttribute(87, "class", "about__links");
        builder.AddAttribute(88, "aria-label", "fenneria");
        builder.OpenElement(89, "a");
        builder.AddAttribute(90, "href", Environment.ProductPageUrl);
        builder.AddAttribute(91, "data-enhance-nav", "false");
        // A null target omits the attribute, so outside a hybrid host the product page opens in
        // the same window. The data-enhance-nav value turns off enhanced navigation for this link.
        builder.AddAttribute(92, "target", Environment.IsHybrid ? "_blank" : null);
        builder.AddContent(93, ReleaseTexts.MoreAbout);
        builder.CloseElement();
        builder.AddMarkupContent(94, "\n");
        builder.OpenElement(95, "a");
        builder.AddAttribute(96, "href", "https://www.vendor.example/impressum");
        builder.AddAttribute(97, "target", "_blank");
        builder.AddAttribute(98, "rel", "noopener");
        builder.AddContent(99, ReleaseTexts.Imprint);
        builder.CloseElement();
        builder.AddMarkupContent(100, "\n");
        builder.OpenElement(101, "a");
        builder.AddAttribute(102, "href", "https://www.vendor.example/datenschutz");
        builder.AddAttribute(103, "target", "_blank");
        builder.AddAttribute(104, "rel", "noopener");
        builder.AddContent(105, ReleaseTexts.Privacy);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(106, "\n");

        builder.OpenElement(107, "p");
        builder.AddAttribute(108, "class", "about__legal");
        builder.OpenElement(109, "a");
        builder.AddAttribute(110, "href", "https://www.vendor.example/");
        builder.AddAttribute(111, "target", "_blank");
        builder.AddAttribute(112, "rel", "noopener");
        builder.AddContent(113, ReleaseTexts.ProductOf);
        builder.CloseElement();
        builder.AddMarkupContent(114, " · ");
        builder.AddContent(115, ReleaseTexts.Copyright);
        builder.CloseElement();

        // Closes the panel and then the backdrop opened at the top.
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Subscribed once per component instance and removed in Dispose, so a disposed dialog is not
    /// re-rendered by later monitor events.
    /// </summary>
    protected override void OnInitialized() => Updates.Changed += OnChanged;

    protected override void OnParametersSet()
    {
        // On opening, focus is queued and the update prompt is hidden so it does not appear over
        // this dialog. A check starts without being awaited so rendering is not held up, and its
        // progress arrives through Changed.
        if (IsOpen && !wasOpen)
        {
            // Opening the dialog to update would otherwise stack the update prompt on top.
            focusPending = true;
            Updates.SuppressPrompt(true);
            _ = Updates.CheckAsync();
        }
        else if (!IsOpen && wasOpen)
        {
            // On closing, lifting suppression also dismisses the release that was shown, so the
            // prompt stays hidden until a newer release appears.
            Updates.SuppressPrompt(false);
        }

        // Recorded after both checks so the next parameter set sees this one as the previous
        // state.
        wasOpen = IsOpen;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Focus waits until after render because the close button only exists once the open dialog
        // has been drawn. Clearing the flag before awaiting keeps focus to once per opening.
        if (focusPending && IsOpen)
        {
            focusPending = false;
            await closeButton.FocusAsync();
        }
    }

    /// <summary>
    /// Static and parameterized by release, label and hint so the same markup serves both
    /// platforms. Its sequence numbers restart at zero because each fragment is diffed as its own
    /// region.
    /// </summary>
    private static RenderFragment Download(AppRelease release, string label, string hint) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "about__download");
        builder.OpenElement(2, "a");
        builder.AddAttribute(3, "class", "about__btn about__btn--secondary");
        builder.AddAttribute(4, "href", release.DownloadUrl);
        // A valueless download attribute asks the browser to save the linked file rather than
        // navigate to it.
        builder.AddAttribute(5, "download");
        builder.OpenComponent<AppInfoIcon>(6);
        builder.AddComponentParameter(7, "Name", "download");
        builder.AddComponentParameter(8, "Size", 18);
        builder.CloseComponent();
        builder.AddContent(9, label);
        builder.CloseElement();
        builder.AddMarkupContent(10, "\n");
        builder.OpenElement(11, "span");
        builder.AddAttribute(12, "class", "about__muted");
        builder.AddContent(13, ReleaseTexts.DownloadMeta(release));
        builder.CloseElement();
        builder.AddMarkupContent(14, "\n");
        builder.OpenElement(15, "span");
        builder.AddAttribute(16, "class", "about__muted");
        builder.AddContent(17, hint);
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// InvokeAsync moves the re-render onto the component's dispatcher, since Changed can be raised
    /// from the monitor's background check loop.
    /// </summary>
    private void OnChanged() => InvokeAsync(StateHasChanged);

    /// <summary>
    /// Only asks the parent to close; IsOpen changes when the parent passes a new value.
    /// </summary>
    private Task Close() => OnClose.InvokeAsync();

    private Task OnKeyDown(KeyboardEventArgs e) => e.Key == "Escape" ? Close() : Task.CompletedTask;

    private async Task InstallAsync()
    {
        // Set before awaiting so the render after the handler yields shows the button disabled.
        // The finally block clears it even when the updater throws.
        installing = true;
        try
        {
            await Updates.InstallAsync();
        }
        finally
        {
            installing = false;
        }
    }

    /// <summary>
    /// Unsubscribes so the scoped monitor stops holding and re-rendering this component.
    /// </summary>
    public void Dispose() => Updates.Changed -= OnChanged;
}
