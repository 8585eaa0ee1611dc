// Stand-in for Syncfusion Blazor and Syncfusion.Licensing, written from the app's calls (no package is served here).
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Licensing
{
    /// <summary>
    /// The licence check stays in force: this stand-in knows no valid key, so whatever key is
    /// registered is reported as not accepted and nothing is unlocked.
    /// </summary>
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
            => Console.Error.WriteLine("Syncfusion stand-in: licence key not accepted (this stand-in accepts no key).");
    }
}

namespace Syncfusion.Blazor
{
    /// <summary>Chart themes the dashboard switches between; the stand-in's tables do not change with it.</summary>
    public enum Theme { Fluent2, Fluent2Dark }
}

namespace Syncfusion.Blazor.Internal
{
    /// <summary>Settings containers that only pass their children on (columns, tab items, series collections).</summary>
    public abstract class ContentOnly : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
    }

    /// <summary>
    /// Shared plumbing. Settings children (columns, field settings, tab items, …) find their
    /// parent through one named cascade and register with it.
    /// </summary>
    internal static class Sf
    {
        public const string Host = "SfHost";
        private static int lastId;

        public static string NextId(string prefix) => prefix + Interlocked.Increment(ref lastId);

        public static void Cascade(RenderTreeBuilder b, int sequence, object host, RenderFragment? content)
        {
            if (content is null) return;
            b.OpenRegion(sequence);
            b.OpenComponent<CascadingValue<object>>(0);
            b.AddComponentParameter(1, "Name", Host);
            b.AddComponentParameter(2, "Value", host);
            b.AddComponentParameter(3, "IsFixed", true);
            b.AddComponentParameter(4, "ChildContent", content);
            b.CloseComponent();
            b.CloseRegion();
        }

        /// <summary>Reads the property a page names by string (Field, XName, Value, …); no name means the item itself.</summary>
        public static object? Read(object? item, string? name)
            => item is null || string.IsNullOrEmpty(name) ? item : item.GetType().GetProperty(name)?.GetValue(item);

        public static string Text(object? value, string? format = null) => value switch
        {
            null => "",
            IFormattable f when !string.IsNullOrEmpty(format) => f.ToString(format, CultureInfo.CurrentCulture),
            _ => Convert.ToString(value, CultureInfo.CurrentCulture) ?? "",
        };

        public static string Css(params string?[] parts) => string.Join(' ', parts.Where(p => !string.IsNullOrWhiteSpace(p)));

        /// <summary>Sizes given as bare numbers ("520") are pixels.</summary>
        public static string? Px(string? size)
            => size is not null && double.TryParse(size, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? size + "px" : size;

        /// <summary>Browser number text (invariant) to the component's numeric TValue; empty or invalid gives default.</summary>
        public static T Number<T>(string? text)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)
                ? (T)Convert.ChangeType(d, type, CultureInfo.InvariantCulture) : default!;
        }

        public static string Invariant(object? value) => Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";

        public static bool IsSet<T>(T value) => !EqualityComparer<T>.Default.Equals(value, default!);
    }

    /// <summary>Parents whose settings child names the item properties (DropDownList, AutoComplete).</summary>
    internal interface IFieldHost { void SetFields(string? value, string? text, string? groupBy); }

    internal interface IGridHost
    {
        void Register(Syncfusion.Blazor.Grids.GridColumn column);
        void Unregister(Syncfusion.Blazor.Grids.GridColumn column);
        void SetPageSize(int size);
    }

    internal interface ISliderHost { double Min { get; } double Max { get; } string ListId { get; } }
}
