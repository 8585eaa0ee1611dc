/*
 * Renders the update prompt as a modal dialog from UpdateMonitor's state. When the monitor says
 * not to prompt, or no release is available, it renders nothing. It subscribes to the monitor's
 * Changed event in OnInitialized, re-renders on each change and unsubscribes in Dispose. Install
 * hands the work to the monitor and shows the installing label on a disabled button meanwhile.
 * Later calls the monitor's Dismiss.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Fenneria.Shared.Components;

namespace Fenneria.Shared.Versioning;

/// <summary>
/// The prompt that offers a newer release, shown while <see cref="UpdateMonitor.ShouldPrompt"/>
/// holds. "Later" dismisses that release, so only a still newer one prompts again.
/// </summary>
public class UpdateDialog : ComponentBase, IDisposable
{
    /// <summary>
    /// True only while InstallAsync awaits the monitor; it disables the install button and swaps
    /// its label.
    /// </summary>
    private bool installing;

    [Inject] private UpdateMonitor Updates { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Updates.ShouldPrompt || Updates.Available is not { } release)
        {
            // Returning before any element leaves no markup at all, rather than a hidden dialog.
            return;
        }

        // The sequence numbers are fixed literals per source position, as the renderer's diffing
        // expects. They must stay unique and constant, which is why the optional hint paragraph
        // keeps 26 to 28 whether or not it renders.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "about-backdrop");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "about");
        builder.AddAttribute(4, "role", "dialog");
        builder.AddAttribute(5, "aria-modal", "true");
        // Must match the h2's id set below, which names the dialog for assistive technology.
        builder.AddAttribute(6, "aria-labelledby", "update-title");
        // AppVersion's ToString fills the attribute, e.g. Number "1.4.0" and Build 12 give "1.4.0
        // (12)".
        builder.AddAttribute(7, "data-update-prompt", AppVersion.Of(release));

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "about__head");
        builder.OpenElement(10, "span");
        builder.AddAttribute(11, "class", "about__logo");
        // The logo is hidden from assistive technology, since the title already names the dialog.
        builder.AddAttribute(12, "aria-hidden", "true");
        builder.OpenComponent<BrandMark>(13);
        builder.AddComponentParameter(14, "Size", 48);
        builder.CloseComponent();
        builder.CloseElement();
        // Whitespace between the logo and the title, as inline elements would otherwise touch.
        builder.AddMarkupContent(15, "\n");
        builder.OpenElement(16, "h2");
        builder.AddAttribute(17, "id", "update-title");
        builder.AddAttribute(18, "class", "about__title");
        builder.AddContent(19, ReleaseTexts.UpdateTitle);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(20, "p");
        builder.AddAttribute(21, "class", "about__status");
        builder.OpenComponent<AppInfoIcon>(22);
        builder.AddComponentParameter(23, "Name", "sparkles");
        builder.AddComponentParameter(24, "Size", 18);
        builder.CloseComponent();
        // The text compares the offered release with the running version, read from the static
        // UpdateMonitor.Current.
        builder.AddContent(25, ReleaseTexts.UpdateText(release, UpdateMonitor.Current));
        builder.CloseElement();

        // A host without an update mode has no hint; the paragraph is left out then.
        var hint = ReleaseTexts.UpdateHint(Updates.Mode);
        if (hint.Length > 0)
        {
            builder.OpenElement(26, "p");
            builder.AddAttribute(27, "class", "about__muted");
            builder.AddContent(28, hint);
            builder.CloseElement();
        }

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "about__links");
        builder.OpenElement(31, "button");
        builder.AddAttribute(32, "type", "button");
        builder.AddAttribute(33, "class", "about__btn about__btn--primary");
        // The callback uses this component as its receiver, so the dialog re-renders when the
        // handler starts awaiting and again when it ends, showing the installing state in between.
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, InstallAsync));
        // When installing is false, Blazor drops the disabled attribute entirely rather than
        // writing a value.
        builder.AddAttribute(35, "disabled", installing);
        builder.AddContent(36, installing ? ReleaseTexts.Installing : ReleaseTexts.Install);
        builder.CloseElement();
        builder.AddMarkupContent(37, "\n");
        builder.OpenElement(38, "button");
        builder.AddAttribute(39, "type", "button");
        builder.AddAttribute(40, "class", "about__btn");
        // The re-render that follows Dismiss reads ShouldPrompt again at the top of
        // BuildRenderTree.
        builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Updates.Dismiss));
        builder.AddContent(42, ReleaseTexts.Later);
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// The dialog has no parameters, so the parent's re-render does not reach it; it follows the
    /// monitor itself. Changed can come from the timer loop, hence InvokeAsync.
    /// </summary>
    protected override void OnInitialized() => Updates.Changed += OnChanged;

    private void OnChanged() => InvokeAsync(StateHasChanged);

    private async Task InstallAsync()
    {
        // The finally resets the button even when the install throws.
        installing = true;
        try
        {
            // Exceptions are not caught here; they pass on to the event handling after the finally
            // runs.
            await Updates.InstallAsync();
        }
        finally
        {
            installing = false;
        }
    }

    /// <summary>
    /// Removes the handler, so the monitor no longer calls StateHasChanged on a disposed component.
    /// </summary>
    public void Dispose() => Updates.Changed -= OnChanged;
}
