using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;

namespace Fenneria.Shared.Components;

/// <summary>
/// Blendet Funktionen nach Plattform (Web/Handy/Beides) und Rolle aus. Admin sieht stets alle
/// (Kanon §9). Ersetzt auf Handy-Seiten kein Sicherheitskonzept, sondern steuert die
/// Navigation/den Zugriff (Kanon §11).
/// </summary>
public partial class FeatureGate
{
    private bool IsAdmin;

    [CascadingParameter] private Task<AuthenticationState>? AuthState { get; set; }
    [Inject] private IAppEnvironment Environment { get; set; } = default!;
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = default!;

    /// <summary>Welche Funktion geschützt wird.</summary>
    [Parameter][EditorRequired] public AppFeature Feature { get; set; }

    /// <summary>Wird angezeigt, wenn die Funktion für den Nutzer verfügbar ist.</summary>
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>Wenn true (Standard): Hinweis anzeigen statt nichts. Navigationspunkte bleiben false.</summary>
    [Parameter] public bool ShowNotice { get; set; } = true;

    protected override async Task OnParametersSetAsync()
    {
        // With no cascaded authentication state the user counts as non-admin. Runs on every
        // parameter set, so the role is read again whenever the parent re-renders.
        IsAdmin = AuthState is not null && (await AuthState).User.IsInRole("Admin");
    }
}
