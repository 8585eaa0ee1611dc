using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Shared.Localization;

namespace Fenneria.Shared.Components;

/// <summary>
/// valsarex-Marke als Bild (aus den statischen Inhalten von Fenneria.Shared).
/// </summary>
public partial class BrandMark
{
    /// <summary>Marke in Weiß (für dunkle Flächen).</summary>
    [Parameter] public bool White { get; set; }
    /// <summary>
    /// Used for both width and height, so the mark always renders square at this pixel size.
    /// </summary>
    [Parameter] public int Size { get; set; } = 32;
}
