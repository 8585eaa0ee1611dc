/*
 * Parameters for an empty-state view; the icon name defaults to "info", and Title, though
 * editor-required, starts empty.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Shared.Localization;

namespace Fenneria.Shared.Components;

public partial class EmptyState
{
    [Parameter] public string IconName { get; set; } = "info";
    [Parameter][EditorRequired] public string Title { get; set; } = "";
    [Parameter] public string? Text { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
}
