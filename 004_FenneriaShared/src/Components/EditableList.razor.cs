using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Shared.Localization;

namespace Fenneria.Shared.Components;

/// <summary>
/// Bearbeitbare Unterlisten (Steckbrief-Editor): Hinzufuegen/Entfernen/Reihenfolge
/// verschieben. <see cref="Items"/> wird in-place geaendert; <see cref="OnChanged"/>
/// meldet jede Aenderung an den Editor (dirty-Markierung).
/// </summary>
public partial class EditableList<TItem> where TItem : class, new()
{
    [Parameter][EditorRequired] public List<TItem> Items { get; set; } = new();
    [Parameter][EditorRequired] public RenderFragment<TItem> ItemTemplate { get; set; } = default!;
    [Parameter] public string? AddLabel { get; set; }
    [Parameter] public string? EmptyText { get; set; }
    [Parameter] public bool Sortable { get; set; }
    /// <summary>Standardwerte fuer einen neuen Eintrag (optional).</summary>
    [Parameter] public Func<TItem>? NewItem { get; set; }
    /// <summary>Reihenfolgewert schreiben (10er-Schritte).</summary>
    [Parameter] public Action<TItem, int>? SetSortOrder { get; set; }
    [Parameter] public EventCallback OnChanged { get; set; }
    [Inject] private IStringLocalizer<AppStrings> L { get; set; } = default!;

    /// <summary>
    /// Renumbering runs before OnChanged so the editor is notified with the final order values.
    /// Without NewItem the new item uses the parameterless constructor.
    /// </summary>
    private async Task AddAsync()
    {
        Items.Add(NewItem?.Invoke() ?? new TItem());
        Renumber();
        await OnChanged.InvokeAsync();
    }

    private async Task RemoveAsync(TItem item)
    {
        Items.Remove(item);
        Renumber();
        await OnChanged.InvokeAsync();
    }

    private async Task MoveAsync(int index, int direction)
    {
        var target = index + direction;
        // Moves past either end are ignored; the end buttons are disabled as well.
        if (target < 0 || target >= Items.Count) return;
        (Items[index], Items[target]) = (Items[target], Items[index]);
        Renumber();
        await OnChanged.InvokeAsync();
    }

    /// <summary>
    /// Order values restart from 10 in steps of 10 after every change, e.g. three items get 10, 20,
    /// 30. Without SetSortOrder only the list position holds the order.
    /// </summary>
    private void Renumber()
    {
        if (SetSortOrder is null) return;
        for (var i = 0; i < Items.Count; i++)
        {
            SetSortOrder(Items[i], (i + 1) * 10);
        }
    }
}
