using Microsoft.JSInterop;

namespace Fenneria.Shared.Services;

/// <summary>
/// The colour theme: "system", "light" or "dark". The choice is kept in the device's preferences and
/// applied to the page through <c>fenneria.setTheme</c>; "system" follows the device's dark setting.
/// </summary>
public sealed class ThemeService(IJSRuntime js, IUiPreferences preferences)
{
    public static IReadOnlyList<string> Options { get; } = ["system", "light", "dark"];

    private bool applied;

    /// <summary>Raised after a new choice was applied, so the layout can cascade DarkMode again.</summary>
    public event Action? Changed;

    public async Task<string> GetAsync() => await preferences.GetThemeAsync() ?? "system";

    public async Task SetAsync(string option)
    {
        await preferences.SetThemeAsync(option);
        await ApplyAsync(option);
        Changed?.Invoke();
    }

    /// <summary>
    /// The first call also applies the kept choice, since nothing else does so when the page
    /// loads; the layout makes this call after its first render.
    /// </summary>
    public async Task<bool> IsDarkAsync()
    {
        var theme = await GetAsync();
        if (!applied) await ApplyAsync(theme);
        return theme switch
        {
            "dark" => true,
            "light" => false,
            _ => await js.InvokeAsync<bool>("fenneria.prefersDark")
        };
    }

    private async Task ApplyAsync(string theme)
    {
        applied = true;
        await js.InvokeVoidAsync("fenneria.setTheme", theme);
    }
}
