/*
 * Hosts the About dialog and the update dialog, driving the About dialog's visibility from the
 * shared monitor and re-rendering on each Changed event until disposal removes the subscription.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Fenneria.Shared.Localization;

namespace Fenneria.Shared.Versioning;

/// <summary>
/// Renders whatever dialogs are currently open: the update prompt and the About dialog.
/// </summary>
public class AppDialogs : ComponentBase, IDisposable
{
    [Inject] private UpdateMonitor Updates { get; set; } = default!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AboutDialog>(0);
        builder.AddComponentParameter(1, nameof(AboutDialog.IsOpen), Updates.AboutOpen);
        // Closing goes through the monitor, which raises Changed. This component then re-renders
        // and passes IsOpen as false.
        builder.AddComponentParameter(2, nameof(AboutDialog.OnClose), EventCallback.Factory.Create(this, Updates.CloseAbout));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n");
        builder.OpenComponent<UpdateDialog>(4);
        builder.CloseComponent();
    }

    protected override void OnInitialized() => Updates.Changed += OnChanged;

    protected override void OnAfterRender(bool firstRender)
    {
        // Periodic checks start after the first render, and the monitor ignores repeated Start
        // calls.
        if (firstRender)
        {
            Updates.Start();
        }
    }

    private void OnChanged() => InvokeAsync(StateHasChanged);

    public void Dispose() => Updates.Changed -= OnChanged;
}
