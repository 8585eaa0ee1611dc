namespace Fenneria.Shared.Services;

/// <summary>
/// Lets pages raise a notice without knowing where it shows: MainLayout subscribes to
/// <see cref="Shown"/> and turns each message into a toast.
/// </summary>
public sealed class ToastService
{
    public event Func<ToastMessage, Task>? Shown;

    public Task SuccessAsync(string title, string? text = null) => ShowAsync(title, text, ToastKind.Success);

    public Task ErrorAsync(string title, string? text) => ShowAsync(title, text, ToastKind.Error);

    /// <summary>
    /// Without a subscriber (no layout rendered yet) the message is dropped.
    /// </summary>
    public Task ShowAsync(string title, string? text, ToastKind kind) =>
        Shown?.Invoke(new ToastMessage(title, text, kind)) ?? Task.CompletedTask;
}
