using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Fenneria.Shared.Components;

namespace Fenneria.Shared.Versioning;

/// <summary>
/// The top bar's button that opens the About dialog. While an update waits it shows the sparkles
/// icon instead of the info icon, so the update can be found after the prompt was put off.
/// </summary>
public class AppInfoButton : ComponentBase, IDisposable
{
    [Inject] private UpdateMonitor Updates { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", "icon-btn on-dark");
        builder.AddAttribute(3, "title", ReleaseTexts.InfoButton);
        builder.AddAttribute(4, "aria-label", ReleaseTexts.InfoButton);
        builder.AddAttribute(5, "data-app-info-button");
        builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Updates.OpenAbout));
        if (Updates.Available is { } release)
        {
            builder.AddAttribute(7, "data-update-available", AppVersion.Of(release));
            builder.OpenComponent<AppInfoIcon>(8);
            builder.AddComponentParameter(9, "Name", "sparkles");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<Icon>(10);
            builder.AddComponentParameter(11, "Name", "info");
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    /// <summary>Changed can come from the timer loop, off the renderer's context.</summary>
    protected override void OnInitialized() => Updates.Changed += OnChanged;

    private void OnChanged() => InvokeAsync(StateHasChanged);

    public void Dispose() => Updates.Changed -= OnChanged;
}
