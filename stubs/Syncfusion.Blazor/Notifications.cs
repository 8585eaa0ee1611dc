// Stand-in for Syncfusion Blazor Notifications, written from the app's calls: stacked toasts that hide after Timeout.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Internal;

namespace Syncfusion.Blazor.Notifications
{
    public class ToastModel
    {
        public string? Title { get; set; }
        public string? Content { get; set; }
        public string? CssClass { get; set; }
    }

    /// <summary>Each ShowAsync adds a toast to the stack; it leaves after Timeout ms or on its close button.</summary>
    public class SfToast : ComponentBase
    {
        private readonly List<(int Id, ToastModel Model)> shown = [];
        private int lastId;
        internal string X = "Right", Y = "Bottom";

        [Parameter] public int Timeout { get; set; } = 5000;
        [Parameter] public bool ShowCloseButton { get; set; }
        [Parameter] public string? Width { get; set; }
        [Parameter] public RenderFragment? ChildContent { get; set; }

        internal void Refresh() => StateHasChanged();

        public Task ShowAsync(ToastModel? toastModel = null)
        {
            var id = ++lastId;
            shown.Add((id, toastModel ?? new ToastModel()));
            StateHasChanged();
            if (Timeout > 0) _ = HideLaterAsync(id);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A toast here leaves after Timeout even while the pointer is on it. Syncfusion keeps a
        /// hovered toast and then waits ExtendedTimeout.
        /// </summary>
        private async Task HideLaterAsync(int id)
        {
            await Task.Delay(Timeout);
            await InvokeAsync(() => Hide(id));
        }

        private void Hide(int id)
        {
            if (shown.RemoveAll(t => t.Id == id) > 0) StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            Sf.Cascade(b, 0, this, ChildContent);
            b.OpenElement(1, "div");
            b.AddAttribute(2, "class", Sf.Css("sf-toast-container", "sf-toast-" + X.ToLowerInvariant(), "sf-toast-" + Y.ToLowerInvariant()));
            foreach (var (id, model) in shown)
            {
                b.OpenElement(3, "div");
                b.SetKey(id);
                b.AddAttribute(4, "class", Sf.Css("sf-toast", model.CssClass));
                b.AddAttribute(5, "role", "status");
                b.AddAttribute(6, "style", Width is null ? null : $"width:{Sf.Px(Width)}");
                if (!string.IsNullOrEmpty(model.Title))
                {
                    b.OpenElement(7, "div");
                    b.AddAttribute(8, "class", "sf-toast-title");
                    b.AddContent(9, model.Title);
                    b.CloseElement();
                }
                b.OpenElement(10, "div");
                b.AddAttribute(11, "class", "sf-toast-content");
                b.AddContent(12, model.Content);
                b.CloseElement();
                if (ShowCloseButton)
                {
                    b.OpenElement(13, "button");
                    b.AddAttribute(14, "type", "button");
                    b.AddAttribute(15, "class", "sf-toast-close");
                    b.AddAttribute(16, "aria-label", "Close");
                    b.AddAttribute(17, "onclick", EventCallback.Factory.Create(this, () => Hide(id)));
                    b.AddContent(18, "×");
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>Where the stack sits ("Right"/"Left"/"Center", "Bottom"/"Top"); renders nothing.</summary>
    public class ToastPosition : ComponentBase
    {
        [CascadingParameter(Name = Sf.Host)] private object? Host { get; set; }
        [Parameter] public string X { get; set; } = "Right";
        [Parameter] public string Y { get; set; } = "Bottom";

        protected override void OnParametersSet()
        {
            if (Host is not SfToast toast || (toast.X, toast.Y) == (X, Y)) return;
            (toast.X, toast.Y) = (X, Y);
            toast.Refresh();
        }
    }
}
