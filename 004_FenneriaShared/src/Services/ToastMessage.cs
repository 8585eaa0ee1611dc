namespace Fenneria.Shared.Services;

public enum ToastKind
{
    Success,
    Info,
    Warning,
    Error
}

/// <summary>One notice for the layout's toast area.</summary>
public sealed record ToastMessage(string Title, string? Text, ToastKind Kind);
