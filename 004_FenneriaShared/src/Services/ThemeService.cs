using Microsoft.JSInterop;

namespace Fenneria.Shared.Services;

/// <summary>
/// The colour theme: "system", "light" or "dark". The choice is kept for the app's run and applied
/// to the page through <c>fenneria.setTheme</c>; "system" follows the device's dark setting.
/// </summary>
public sealed class ThemeService(IJSRuntime js)
{
    public static IReadOnlyList<string> Options { get; } = ["system", "light", "dark"];

    /// <summary>Static, so a reload of the page (a new scope, as after a language switch) keeps the choice.</summary>
    private static string theme = "system";
    private bool applied;

    /// <summary>Raised after a new choice was applied, so the layout can cascade DarkMode again.</summary>
    public event Action? Changed;

    public Task<string> GetAsync() => Task.FromResult(theme);

    public async Task SetAsync(string option)
    {
        theme = option;
        await ApplyAsync();
        Changed?.Invoke();
    }

    /// <summary>
    /// The first call also applies the kept choice, since nothing else does so when the page
    /// loads; the layout makes this call after its first render.
    /// </summary>
    public async Task<bool> IsDarkAsync()
    {
        if (!applied) await ApplyAsync();
        return theme switch
        {
            "dark" => true,
            "light" => false,
            _ => await js.InvokeAsync<bool>("fenneria.prefersDark")
        };
    }

    private async Task ApplyAsync()
    {
        applied = true;
        await js.InvokeVoidAsync("fenneria.setTheme", theme);
    }
}
