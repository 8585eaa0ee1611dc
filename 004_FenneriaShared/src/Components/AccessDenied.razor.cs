/*
 * Shows an access-denied notice, using a localized default title and text for any parameter the
 * caller leaves null.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Shared.Localization;

namespace Fenneria.Shared.Components;

/// <summary>Zugriffshinweis (zugehörige Bildschirmseite ohne Rolle).</summary>
public partial class AccessDenied
{
    [Parameter] public string? Title { get; set; }
    [Parameter] public string? Text { get; set; }
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = default!;

    protected override void OnParametersSet()
    {
        // ??= keeps a caller's empty string; only null falls back.
        Title ??= L["AccessDenied_Title"];
        Text ??= L["AccessDenied_Text"];
    }
}
