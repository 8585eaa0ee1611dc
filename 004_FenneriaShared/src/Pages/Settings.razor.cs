/*
 * Builds an authorized settings page by hand on a render tree, with three cards: a theme picker, a
 * language picker and an about section that shows version and platform. The theme and language
 * fields start at "system". Only after the first render are they replaced by the stored values,
 * and then a re-render is forced. A click on a theme button stores the choice through
 * ThemeService. A click on a language button sets the switching flag, which disables every
 * language button, and then stores the choice through IUiPreferences.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Fenneria.Domain;
using Fenneria.Domain.Localization;
using Fenneria.Shared.Components;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
using Fenneria.Shared.Versioning;

namespace Fenneria.Shared.Pages;

[Authorize]
[Route("/einstellungen")]
public class Settings : ComponentBase
{
    /// <summary>
    /// Holds the selected theme. Each ThemeService.Options entry is compared against it to mark the
    /// active button. It stays "system" until OnAfterRenderAsync reads the stored theme.
    /// </summary>
    private string theme = "system";
    /// <summary>
    /// Holds the selected language in the same form as the UiCulture.Options entries, because
    /// OnAfterRenderAsync passes the stored value through UiCulture.Normalize before assigning it
    /// here.
    /// </summary>
    private string language = "system";
    /// <summary>
    /// Set when a language change starts. While it is true, every language button renders with the
    /// disabled attribute, so no second language can be picked during the switch.
    /// </summary>
    private bool switching;

    [Inject] IAppEnvironment Environment { get; set; } = default!;
    [Inject] UpdateMonitor Updates { get; set; } = default!;
    [Inject] IUiPreferences Preferences { get; set; } = default!;
    [Inject] ThemeService Theme { get; set; } = default!;
    [Inject] IStringLocalizer<AppStrings> L { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per code location because the renderer's diff matches frames
        // by them. For that reason the loop bodies below reuse the same numbers (29–45 and 64–79)
        // on every iteration instead of counting up.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, L["Settings_Title"].Value);
            title.AddMarkupContent(3, " – fenneria");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n");

        builder.OpenComponent<PageHeader>(5);
        builder.AddComponentParameter(6, "Eyebrow", L["Nav_MyArea"].Value);
        builder.AddComponentParameter(7, "Title", L["Settings_Title"].Value);
        builder.AddComponentParameter(8, "Lead", L["Settings_Lead"].Value);
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\r\n\r\n");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "content-narrow stack");

        // Theme
        builder.OpenElement(12, "section");
        builder.AddAttribute(13, "class", "card");
        builder.AddAttribute(14, "aria-labelledby", "settings-theme");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "card-header");
        builder.OpenElement(17, "h2");
        builder.AddAttribute(18, "id", "settings-theme");
        builder.AddContent(19, L["Settings_Theme"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n        ");
        builder.OpenElement(21, "p");
        builder.AddAttribute(22, "class", "muted");
        builder.AddContent(23, L["Settings_ThemeHint"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(24, "\r\n        ");
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "settings-options");
        builder.AddAttribute(27, "role", "radiogroup");
        builder.AddAttribute(28, "aria-labelledby", "settings-theme");
        foreach (var option in ThemeService.Options)
        {
            // When an option is not selected, the class becomes "settings-option " with a trailing
            // space. Only the selected option gets "active" added.
            var selected = theme == option;

            builder.OpenElement(29, "button");
            builder.AddAttribute(30, "type", "button");
            builder.AddAttribute(31, "role", "radio");
            builder.AddAttribute(32, "aria-checked", selected ? "true" : "false");
            builder.AddAttribute(33, "class", "settings-option " + (selected ? "active" : ""));
            builder.AddAttribute(34, "data-theme-option", option);
            // A C# foreach gives each iteration its own option variable, so each button's lambda
            // passes its own value to SetThemeAsync.
            builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetThemeAsync(option)));
            builder.OpenElement(36, "span");
            builder.AddAttribute(37, "class", "theme-preview " + option);
            builder.AddAttribute(38, "aria-hidden", "true");
            builder.AddMarkupContent(39, "<i></i><i></i>");
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n                    ");
            builder.OpenElement(41, "b");
            // Resource keys are built from the option value. For an option v, the label key is
            // Settings_Theme_v and the hint key is Settings_Theme_v_Hint, so every entry in
            // ThemeService.Options needs both keys.
            builder.AddContent(42, L["Settings_Theme_" + option].Value);
            builder.CloseElement();
            builder.AddMarkupContent(43, "\r\n                    ");
            builder.OpenElement(44, "span");
            builder.AddContent(45, L["Settings_Theme_" + option + "_Hint"].Value);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(46, "\r\n\r\n    ");

        // Language
        builder.OpenElement(47, "section");
        builder.AddAttribute(48, "class", "card");
        builder.AddAttribute(49, "aria-labelledby", "settings-language");
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "card-header");
        builder.OpenElement(52, "h2");
        builder.AddAttribute(53, "id", "settings-language");
        builder.AddContent(54, L["Settings_Language"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(55, "\r\n        ");
        builder.OpenElement(56, "p");
        builder.AddAttribute(57, "class", "muted");
        builder.AddContent(58, L["Settings_LanguageHint"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(59, "\r\n        ");
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "settings-options");
        builder.AddAttribute(62, "role", "radiogroup");
        builder.AddAttribute(63, "aria-labelledby", "settings-language");
        foreach (var option in UiCulture.Options)
        {
            var selected = language == option;
            // The "system" entry is treated specially. It gets the smartphone icon on a hybrid
            // host and the globe icon elsewhere, and it uses localized texts. Every other option
            // gets the translate icon and shows its native name.
            var isSystem = option == "system";

            builder.OpenElement(64, "button");
            builder.AddAttribute(65, "type", "button");
            builder.AddAttribute(66, "role", "radio");
            builder.AddAttribute(67, "aria-checked", selected ? "true" : "false");
            // Passing the bool lets the renderer emit the disabled attribute only while switching
            // is true and omit it otherwise.
            builder.AddAttribute(68, "disabled", switching);
            builder.AddAttribute(69, "class", "settings-option " + (selected ? "active" : ""));
            builder.AddAttribute(70, "data-language-option", option);
            builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetLanguageAsync(option)));
            builder.OpenComponent<Icon>(72);
            builder.AddComponentParameter(73, "Name", isSystem ? (Environment.IsHybrid ? "smartphone" : "globe") : "translate");
            builder.CloseComponent();
            builder.AddMarkupContent(74, "\r\n                    ");
            builder.OpenElement(75, "b");
            builder.AddContent(76, isSystem ? L["Settings_Language_System"].Value : ContentLanguages.NativeName(option));
            builder.CloseElement();
            builder.AddMarkupContent(77, "\r\n                    ");
            builder.OpenElement(78, "span");
            // The system hint takes a format argument: the native name of the language that
            // "system" currently resolves to. The hint for any other option comes from the key
            // Settings_Language_<option>_Hint.
            var hint = isSystem
                ? L["Settings_Language_System_Hint", ContentLanguages.NativeName(SystemLanguage)]
                : L["Settings_Language_" + option + "_Hint"];
            builder.AddContent(79, hint.Value);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(80, "\r\n        ");
        builder.OpenElement(81, "p");
        builder.AddAttribute(82, "class", "muted small mt-16 mb-0");
        builder.AddContent(83, L["Settings_ProfileLanguageHint"].Value);
        builder.AddContent(84, " ");
        builder.OpenElement(85, "a");
        builder.AddAttribute(86, "href", "uebersetzungen");
        builder.AddContent(87, L["Nav_Translations"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(88, "\r\n\r\n    ");

        // About
        builder.OpenElement(89, "section");
        builder.AddAttribute(90, "class", "card");
        builder.AddAttribute(91, "aria-labelledby", "settings-about");
        builder.OpenElement(92, "div");
        builder.AddAttribute(93, "class", "card-header");
        builder.OpenElement(94, "h2");
        builder.AddAttribute(95, "id", "settings-about");
        builder.AddContent(96, L["Settings_About"].Value);
        builder.CloseElement();
        builder.AddMarkupContent(97, "\r\n            ");
        builder.OpenElement(98, "button");
        builder.AddAttribute(99, "type", "button");
        builder.AddAttribute(100, "class", "btn btn-secondary btn-sm");
        // Passed as a method group, so the About button calls UpdateMonitor.OpenAbout directly and
        // this page keeps no state for the dialog.
        builder.AddAttribute(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Updates.OpenAbout));
        builder.OpenComponent<Icon>(102);
        builder.AddComponentParameter(103, "Name", "info");
        builder.AddComponentParameter(104, "Class", "sm");
        builder.CloseComponent();
        builder.AddContent(105, " ");
        builder.AddContent(106, L["Settings_AboutOpen"].Value);
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(107, "\r\n        ");
        builder.OpenElement(108, "p");
        builder.AddAttribute(109, "class", "mb-0");
        builder.AddContent(110, "fenneria ");
        // The version line joins the fixed text "fenneria ", the environment's version text and
        // the platform value, which is formatted through Labels.ToDisplay.
        builder.AddContent(111, Environment.VersionText);
        builder.AddMarkupContent(112, " · ");
        builder.AddContent(113, Labels.ToDisplay(Environment.Platform));
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Recomputed on every access, so each render shows the language that "system" resolves to at
    /// that moment.
    /// </summary>
    private static string SystemLanguage
        => UiCulture.Resolve("system").TwoLetterISOLanguageName;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Stored preferences are loaded only once. Later renders leave theme and language as the
        // click handlers set them.
        if (!firstRender) return;

        theme = await Theme.GetAsync();
        // Normalizing the stored value makes it comparable with the UiCulture.Options entries.
        // Without it, the selected check in the language loop might match no button.
        language = UiCulture.Normalize(await Preferences.GetLanguageAsync());

        // Field changes inside OnAfterRenderAsync do not re-render on their own. This call makes
        // the loaded theme and language show, replacing the "system" defaults from the first
        // render.
        StateHasChanged();
    }

    private async Task SetThemeAsync(string option)
    {
        // The field is assigned before the await. The handler's render at the first incomplete
        // await then already shows the new theme as active, before SetAsync finishes.
        theme = option;
        await Theme.SetAsync(option);
    }

    private async Task SetLanguageAsync(string option)
    {
        // Picking the language that is already selected does nothing: switching is not set and
        // nothing is written.
        if (option == language) return;

        // Both fields are set before the await, so the render that happens while SetLanguageAsync
        // is pending already shows the new selection and disabled buttons.
        switching = true;
        language = option;

        await Preferences.SetLanguageAsync(option);
    }
}
