using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Fenneria.Shared.Localization;

namespace Fenneria.Shared.Components;

/// <summary>
/// Bearbeitbare Unterlisten (Steckbrief-Editor): Hinzufuegen/Entfernen/Reihenfolge
/// verschieben. <see cref="Items"/> wird in-place geaendert; <see cref="Changed"/>
/// meldet jede Aenderung an den Editor (dirty-Markierung).
/// </summary>
public partial class EditableList<TItem> where TItem : class, new()
{
    [Parameter][EditorRequired] public List<TItem> Items { get; set; } = new();
    [Parameter][EditorRequired] public RenderFragment<TItem> ItemTemplate { get; set; } = default!;
    [Parameter] public string? AddText { get; set; }
    [Parameter] public string? EmptyText { get; set; }
    [Parameter] public bool Sortable { get; set; }
    /// <summary>Standardwerte fuer einen neuen Eintrag (optional).</summary>
    [Parameter] public Func<TItem>? Create { get; set; }
    /// <summary>Reihenfolgewert schreiben (10er-Schritte).</summary>
    [Parameter] public Action<TItem, int>? SetOrder { get; set; }
    [Parameter] public EventCallback Changed { get; set; }

    /// <summary>
    /// Renumbering runs before Changed so the editor is notified with the final order values.
    /// Without Create the new item uses the parameterless constructor.
    /// </summary>
    private async Task AddAsync()
    {
        Items.Add(Create?.Invoke() ?? new TItem());
        Renumber();
        await Changed.InvokeAsync();
    }

    private async Task RemoveAsync(TItem item)
    {
        Items.Remove(item);
        Renumber();
        await Changed.InvokeAsync();
    }

    private async Task MoveAsync(int index, int direction)
    {
        var target = index + direction;
        // Moves past either end are ignored; the end buttons are disabled as well.
        if (target < 0 || target >= Items.Count) return;
        (Items[index], Items[target]) = (Items[target], Items[index]);
        Renumber();
        await Changed.InvokeAsync();
    }

    /// <summary>
    /// Order values restart from 10 in steps of 10 after every change, e.g. three items get 10, 20,
    /// 30. Without SetOrder only the list position holds the order.
    /// </summary>
    private void Renumber()
    {
        if (SetOrder is null) return;
        for (var i = 0; i < Items.Count; i++)
        {
            SetOrder(Items[i], (i + 1) * 10);
        }
    }
}
