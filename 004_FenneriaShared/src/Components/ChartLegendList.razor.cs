using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Domain.Api;
using Fenneria.Shared.Localization;

namespace Fenneria.Shared.Components;

/// <summary>
/// Barrierearme Werte-Begleittabelle zu Diagrammen (Kanon §16: Farbe ergänzt,
/// ersetzt nie — Wert/Anteil als Text). Farben = dieselbe Palette wie die Serie,
/// deshalb als Parameter übergeben.
/// </summary>
public partial class ChartLegendList
{
    [Parameter][EditorRequired] public IReadOnlyList<NamedValue> Items { get; set; } = Array.Empty<NamedValue>();
    /// <summary>
    /// Must hold at least one color, since the index is taken modulo its length; with fewer colors
    /// than items they repeat from the start.
    /// </summary>
    [Parameter][EditorRequired] public string[] Palette { get; set; } = Array.Empty<string>();

    private double Total => Items.Sum(i => i.Value);
}
