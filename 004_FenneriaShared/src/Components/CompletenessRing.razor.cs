/*
 * Supplies a circular progress ring with its value, size, optional label and dark-mode flag.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Shared.Localization;
using Syncfusion.Blazor.ProgressBar;

namespace Fenneria.Shared.Components;

/// <summary>Kreisdiagramm für Profil-/Projektfortschritt (SfProgressBar Typ Circular).</summary>
public partial class CompletenessRing
{
    [Parameter] public double Percent { get; set; }
    [Parameter] public int Size { get; set; } = 150;
    [Parameter] public string? Label { get; set; }

    /// <summary>
    /// Matched by name, so only a cascading value named "DarkMode" sets it; without one it stays
    /// false.
    /// </summary>
    [CascadingParameter(Name = "DarkMode")] private bool Dark { get; set; }
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = default!;
}
