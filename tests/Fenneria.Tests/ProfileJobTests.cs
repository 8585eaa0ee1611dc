/*
 * Runs the consultant's own tasks end to end on the pages: editing the profile, managing skills,
 * saving availability, maintaining brokers, notifying them, and exporting a PDF. Each test signs
 * in a fresh consultant, renders one page in its own bUnit context and clicks through it, awaiting
 * each click. Results are read back at once through the app's registered clients, and localized
 * texts are resolved with the same localizer the pages use. Toasts are captured by subscribing to
 * the toast service before the page is rendered.
 */
using AngleSharp.Dom;
using Bunit;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Models;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Pages;
using Fenneria.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Maui.Storage;
using Xunit;
using IElement = AngleSharp.Dom.IElement;

namespace Fenneria.Tests;

/// <summary>
/// The consultant's own jobs (profile, skills, availability, brokers, export), done on the first
/// commit's pages and checked on the server stand-in through the app's own clients. Each job runs
/// for a consultant of its own, so no test sees another's data.
/// </summary>
[Collection(nameof(AppHost))]
public class ProfileJobTests(AppHost host)
{
    /// <summary>
    /// Upper bound for waiting on elements that appear after asynchronous loads.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    private T Client<T>() where T : notnull => host.App.Services.GetRequiredService<T>();

    /// <summary>The input of the form field whose label reads <paramref name="label"/>.</summary>
    private static IElement Field<T>(IRenderedComponent<T> page, string label) where T : IComponent =>
        page.FindAll(".field").First(f => f.QuerySelector("label")?.TextContent == label).QuerySelector("input, textarea, select")!;

    /// <summary>What the layout would show as toasts, in order.</summary>
    private static List<ToastMessage> Toasts(BunitContext ctx)
    {
        var shown = new List<ToastMessage>();
        // The handler must be attached before the actions run, or earlier toasts are lost. The
        // returned list keeps growing as toasts are shown.
        ctx.Services.GetRequiredService<ToastService>().Shown += message => { shown.Add(message); return Task.CompletedTask; };
        return shown;
    }

    [Fact]
    public async Task Profile_headline_photo_and_new_key_fact_are_saved_with_ids_and_discard_restores_the_saved_state()
    {
        await host.SignInFreshConsultantAsync("Erika", "Muster");
        using var ctx = host.CreateContext();
        var L = ctx.Services.GetRequiredService<IStringLocalizer<AppStrings>>();
        var page = ctx.Render<ProfileEditor>();
        page.WaitForElement(".save-bar", Wait);
        IElement Tab(int index) => page.FindAll(".sf-tab-item")[index];
        bool Dirty() => page.Find(".save-bar .state").ClassList.Contains("dirty");
        IElement Discard() => page.Find(".save-bar button.btn-secondary");
        // Five tabs must be shown; the tab indexes used below rely on this order.
        Assert.Equal(5, page.FindAll(".sf-tab-item").Count);

        // Person tab: headline and photo.
        await Field(page, L["Profile_Headline"]).InputAsync("Cloud-Architektin");
        // The uploaded bytes must come back unchanged in the stored photo.
        page.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary([0x89, 0x50, 0x4E, 0x47], "foto.png", contentType: "image/png"));
        // The avatar shows the upload as a data URL before any save.
        page.WaitForAssertion(() => Assert.StartsWith("data:image/png;base64,", page.Find(".avatar img").GetAttribute("src")), Wait);
        Assert.True(Dirty());

        // Summary tab: a key fact through the EditableList, starting as the "since" kind.
        await Tab(1).ClickAsync(new());
        var keyFacts = page.FindAll(".edit-list")[0];
        // The last tertiary button in the key-fact list is the add action.
        var add = keyFacts.QuerySelectorAll("button.btn-tertiary")[^1];
        Assert.Contains(L["Profile_AddKeyFact"].Value, add.TextContent);
        await add.ClickAsync(new());
        var row = page.FindAll(".edit-list")[0].QuerySelector(".edit-row")!;
        // A new key fact starts as a "since" fact set five years before the current year.
        Assert.Equal((DateTime.Today.Year - 5).ToString(), row.QuerySelector("input.sf-numeric")!.GetAttribute("value"));
        await row.QuerySelector("input.sf-textbox")!.InputAsync("Jahre Erfahrung");

        await page.Find(".save-bar button.sf-btn-primary").ClickAsync(new());
        Assert.False(Dirty());
        // Once the profile is saved, there is nothing left to discard, so the button is disabled.
        Assert.True(Discard().HasAttribute("disabled"));
        var saved = await Client<IProfileClient>().GetProfileAsync();
        Assert.Equal("Cloud-Architektin", saved.Headline);
        Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, saved.Photo);
        var fact = Assert.Single(saved.KeyFacts);
        // The stored fact must carry an ID assigned by the server, not zero.
        Assert.True(fact.Id > 0);
        // The first key fact gets sort order 10.
        Assert.Equal(("Jahre Erfahrung", DateTime.Today.Year - 5, 10), (fact.Label, fact.SinceYear, fact.SortOrder));

        // Discard throws away unsaved edits and shows the stored values again.
        await Tab(0).ClickAsync(new());
        await Field(page, L["Profile_Headline"]).InputAsync("Verworfen");
        Assert.True(Dirty());
        await Discard().ClickAsync(new());
        Assert.False(Dirty());
        // The field must show the stored headline again, and the server must never have seen the
        // discarded text.
        Assert.Equal("Cloud-Architektin", Field(page, L["Profile_Headline"]).GetAttribute("value"));
        Assert.Equal("Cloud-Architektin", (await Client<IProfileClient>().GetProfileAsync()).Headline);
    }

    [Fact]
    public async Task Skills_added_from_the_catalogue_proposed_edited_and_removed_reach_the_server()
    {
        await host.SignInFreshConsultantAsync("Erika", "Muster");
        var catalog = await Client<ISkillCatalogClient>().GetSkillsAsync();
        var categories = await Client<ISkillCatalogClient>().GetCategoriesAsync();
        var known = catalog[0].Name;
        var proposed = "Vorschlag " + Guid.NewGuid().ToString("N")[..8];
        using var ctx = host.CreateContext();
        var L = ctx.Services.GetRequiredService<IStringLocalizer<AppStrings>>();
        var page = ctx.Render<Skills>();
        page.WaitForElement("input.sf-autocomplete", Wait);
        IElement AddButton() => page.Find(".row.mt-16 button");
        IElement Chip(string name) => page.FindAll("button.skill-chip").Single(c => c.TextContent.Contains(name));
        async Task<List<ProfileSkill>> Stored() => (await Client<IProfileClient>().GetProfileAsync()).Skills;

        // From the catalogue, picked among the suggestions, at level 4 as a top skill.
        Assert.True(AddButton().HasAttribute("disabled"));
        await page.Find("input.sf-autocomplete").InputAsync(known);
        // Typing a known name offers it among the datalist suggestions.
        Assert.Contains(page.FindAll("datalist option"), o => o.GetAttribute("value") == known);
        await page.Find(".sf-rating button[aria-label='4']").ClickAsync(new());
        await page.Find("input.sf-switch").ChangeAsync(true);
        Assert.Equal(L["Common_Add"].Value, AddButton().TextContent);
        await AddButton().ClickAsync(new());
        var added = Assert.Single(await Stored());
        Assert.Equal((catalog[0].Id, 4, true), (added.SkillId, added.Level, added.IsTopSkill));
        // A top skill's chip carries the "top" class.
        Assert.Contains("top", Chip(known).ClassList);

        // A new name is a proposal; it needs a category before Add turns on.
        await page.Find("input.sf-autocomplete").InputAsync(proposed);
        // An unknown name changes the button text to propose-and-add and is named in the help
        // text.
        Assert.Equal(L["Skills_ProposeAndAdd"].Value, AddButton().TextContent);
        Assert.Contains(proposed, page.Find(".help").TextContent);
        Assert.True(AddButton().HasAttribute("disabled"));
        // Value "0" picks the first category. The check below expects it to be the first one the
        // catalogue client returns.
        await page.Find("select.sf-dropdown").ChangeAsync("0");
        Assert.False(AddButton().HasAttribute("disabled"));
        await AddButton().ClickAsync(new());
        var proposal = (await Stored()).Single(s => s.Skill?.Name == proposed);
        // A proposal is stored as a pending skill under the chosen category.
        Assert.Equal((SkillStatus.Pending, categories[0].Id), (proposal.Skill!.Status, proposal.Skill.CategoryId));
        Assert.Contains("pending", Chip(proposed).ClassList);

        // Level, note and top in the dialog.
        await Chip(known).ClickAsync(new());
        await page.Find(".sf-dialog .sf-rating button[aria-label='2']").ClickAsync(new());
        await page.Find(".sf-dialog input.sf-textbox").InputAsync("Nur Grundlagen");
        await page.Find(".sf-dialog input.sf-switch").ChangeAsync(false);
        await page.Find(".sf-dialog-footer button.sf-btn-primary").ClickAsync(new());
        Assert.Empty(page.FindAll(".sf-dialog"));
        var edited = (await Stored()).Single(s => s.SkillId == catalog[0].Id);
        Assert.Equal((2, "Nur Grundlagen", false), (edited.Level, edited.Note, edited.IsTopSkill));

        await Chip(known).ClickAsync(new());
        // The secondary footer button in the skill dialog removes the skill from both the server
        // and the chips.
        await page.Find(".sf-dialog-footer button.btn-secondary").ClickAsync(new());
        Assert.DoesNotContain(await Stored(), s => s.SkillId == catalog[0].Id);
        Assert.DoesNotContain(page.FindAll("button.skill-chip"), c => c.TextContent.Contains(known));
    }

    [Fact]
    public async Task Availability_is_saved_and_save_and_notify_goes_on_to_the_broker_page()
    {
        await host.SignInFreshConsultantAsync("Erika", "Muster");
        using var ctx = host.CreateContext();
        var L = ctx.Services.GetRequiredService<IStringLocalizer<AppStrings>>();
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();
        var page = ctx.Render<Availability>();
        page.WaitForElement("input.sf-datepicker", Wait);

        await page.Find("input.sf-datepicker").ChangeAsync("2030-05-01");
        await page.Find("input.sf-slider").InputAsync("60");
        await page.Find("select.sf-dropdown").ChangeAsync(Array.IndexOf(Enum.GetValues<WorkMode>(), WorkMode.Remote).ToString());
        await page.Find("textarea").InputAsync("Gern remote");
        // The slider label shows the chosen percent through the same localized format.
        Assert.Contains(L["AvailabilityPage_Percent", 60].Value, page.Find("label b").TextContent);
        await page.Find("button.sf-btn-primary").ClickAsync(new());

        var stored = (await Client<IProfileClient>().GetHomeAsync()).Availability;
        Assert.Equal((new DateOnly(2030, 5, 1), 60, WorkMode.Remote, "Gern remote"), (stored.AvailableFrom, stored.Percent, stored.Mode, stored.Note));
        Assert.NotNull(stored.UpdatedAt);
        Assert.Single(page.FindAll("p.small.muted.mt-16"));
        // A plain save stays on the page.
        Assert.Equal(navigation.BaseUri, navigation.Uri);

        await page.Find("textarea").InputAsync("Ab Mai");
        // Save and notify stores the note first and then moves on to the broker page with the
        // notify flag.
        await page.Find(".row button.btn-secondary").ClickAsync(new());
        Assert.Equal("Ab Mai", (await Client<IProfileClient>().GetHomeAsync()).Availability.Note);
        Assert.EndsWith("vermittler?informieren=1", navigation.Uri);
        var brokerPage = ctx.Render<Brokers>();
        // The broker page builds its message body from the stored availability, so the new note
        // appears on its own line.
        brokerPage.WaitForAssertion(() => Assert.Contains("\nAb Mai\n", brokerPage.Find("textarea").GetAttribute("value")), Wait);
    }

    [Fact]
    public async Task Brokers_created_edited_and_deleted_on_the_desktop_page_reach_the_server()
    {
        await host.SignInFreshConsultantAsync("Erika", "Muster");
        using var ctx = host.CreateContext();
        var page = ctx.Render<Brokers>();
        page.WaitForElement(".content", Wait);
        // The text boxes are queried inside the open dialog each time, because the dialog is
        // rebuilt between steps.
        IHtmlCollection<IElement> Boxes() => page.Find(".sf-dialog").QuerySelectorAll("input.sf-textbox");
        Task SaveAsync() => page.Find(".sf-dialog-footer button.sf-btn-primary").ClickAsync(new());
        async Task<IReadOnlyList<Broker>> Stored() => await Client<IBrokerClient>().GetBrokersAsync();

        // The light button opens the dialog for a new broker.
        await page.Find("button.btn-light").ClickAsync(new());
        await Boxes()[0].InputAsync("Alpha Vermittlung");
        // The third box holds the email.
        await Boxes()[2].InputAsync("team@alpha.example");
        await page.Find(".sf-dialog select.sf-dropdown").ChangeAsync(Array.IndexOf(Enum.GetValues<AttachmentKind>(), AttachmentKind.Long).ToString());
        await SaveAsync();
        Assert.Empty(page.FindAll(".sf-dialog"));
        var created = Assert.Single(await Stored());
        // A new broker is stored as active without the test setting it.
        Assert.Equal(("Alpha Vermittlung", "team@alpha.example", AttachmentKind.Long, true),
            (created.Company, created.Email, created.PreferredAttachment, created.IsActive));
        Assert.Equal("Alpha Vermittlung", page.Find(".list-item .title").TextContent);

        // The row's icon button opens the same dialog for editing. The saved broker must keep its
        // ID.
        await page.Find(".list-item button.icon-btn").ClickAsync(new());
        await Boxes()[0].InputAsync("Beta Vermittlung");
        await SaveAsync();
        var edited = Assert.Single(await Stored());
        Assert.Equal((created.Id, "Beta Vermittlung"), (edited.Id, edited.Company));
        Assert.Equal("Beta Vermittlung", page.Find(".list-item .title").TextContent);

        await page.Find(".list-item button.icon-btn").ClickAsync(new());
        // The secondary footer button deletes the broker.
        await page.Find(".sf-dialog-footer button.btn-secondary").ClickAsync(new());
        Assert.Empty(await Stored());
        Assert.Empty(page.FindAll(".list-item"));
    }

    [Fact]
    public async Task Notifying_brokers_in_a_translated_language_lists_the_sends_and_counts_a_bad_address_as_failed()
    {
        await host.SignInFreshConsultantAsync("Erika", "Muster");
        var brokers = Client<IBrokerClient>();
        var good = await brokers.SaveBrokerAsync(new Broker { Company = "Gut GmbH", Email = "kontakt@gut.example", IsActive = true });
        // An address without an @ must be counted as a failed send, not stop the other one.
        var bad = await brokers.SaveBrokerAsync(new Broker { Company = "Kaputt AG", Email = "keine-adresse", IsActive = true });
        // Translating into English gives the page an English language chip.
        await Client<ITranslationClient>().TranslateAsync("en");
        using var ctx = host.CreateContext();
        var L = ctx.Services.GetRequiredService<IStringLocalizer<AppStrings>>();
        var toasts = Toasts(ctx);
        var page = ctx.Render<Brokers>();
        page.WaitForElement(".chip-select button[lang=en]", Wait);
        IElement Send() => page.Find("button.sf-btn-primary");

        // The subject starts out in German with the consultant's name.
        Assert.Equal("Verfügbarkeit und Profil – Erika Muster", page.Find("input.sf-textbox").GetAttribute("value"));
        // Clearing the selection disables sending.
        await page.FindAll("button.btn-tertiary").Single(b => b.TextContent == L["Common_None"]).ClickAsync(new());
        Assert.True(Send().HasAttribute("disabled"));
        for (var i = 0; i < 2; i++) await page.FindAll(".list-item input.sf-checkbox")[i].ChangeAsync(true);
        // Two ticked brokers switch the button to the plural text with the count.
        Assert.Equal(L["Brokers_SendTo_Other", 2].Value, Send().TextContent);

        // Switching the language rebuilds the subject and body in English.
        await page.Find(".chip-select button[lang=en]").ClickAsync(new());
        Assert.Equal("Availability and profile – Erika Muster", page.Find("input.sf-textbox").GetAttribute("value"));
        Assert.StartsWith("Hello,", page.Find("textarea").GetAttribute("value"));
        await page.Find("input.sf-textbox").InputAsync("Available from May");
        await Send().ClickAsync(new());

        var toast = Assert.Single(toasts);
        // One success and one failure give a single warning toast rather than a success or error.
        Assert.Equal((ToastKind.Warning, L["Brokers_PartialToastText", 1, 1].Value), (toast.Kind, toast.Text));
        var rows = page.FindAll("tr.sf-grid-row");
        Assert.Equal(2, rows.Count);
        Assert.Contains("error", rows.Single(r => r.TextContent.Contains("Kaputt AG")).QuerySelector(".tag")!.ClassList);
        Assert.Contains("success", rows.Single(r => r.TextContent.Contains("Gut GmbH")).QuerySelector(".tag")!.ClassList);
        var sent = await brokers.GetNotificationsAsync();
        Assert.Equal(2, sent.Count);
        // Both sends carry the edited subject, not the generated one.
        Assert.All(sent, n => Assert.Equal("Available from May", n.Subject));
        Assert.All(sent, n => Assert.StartsWith("Hello,", n.Message));
        Assert.True(sent.Single(n => n.BrokerId == good.Id).Success);
        Assert.False(sent.Single(n => n.BrokerId == bad.Id).Success);
        // Only the broker that was reached is checked for a last-notified time.
        Assert.NotNull((await brokers.GetBrokersAsync()).Single(b => b.Id == good.Id).LastNotifiedAt);
    }

    [Fact]
    public async Task Export_creates_the_chosen_pdf_hands_it_to_the_device_and_shows_it_inline()
    {
        await host.SignInFreshConsultantAsync("Erika", "Muster");
        var stored = await Client<IProfileClient>().GetProfileAsync();
        // A phone number is stored so that hiding the contact details can be seen in the PDF.
        stored.Phone = "+49 30 1234567";
        await Client<IProfileClient>().SaveProfileAsync(stored);
        await Client<ITranslationClient>().TranslateAsync("en");
        using var ctx = host.CreateContext();
        // The preview needs an object URL from JavaScript. The mock returns a fixed URL for any
        // arguments.
        ctx.JSInterop.Setup<string>("fenneria.createObjectUrl", _ => true).SetResult("blob:fenneria/preview");
        var L = ctx.Services.GetRequiredService<IStringLocalizer<AppStrings>>();
        var toasts = Toasts(ctx);
        var page = ctx.Render<Export>();
        page.WaitForElement("button[data-export-language=en]", Wait);

        await page.Find("button[data-export-language=en]").ClickAsync(new());
        // The second card is the short profile, as the SHORT_ file name below confirms.
        await page.FindAll(".choice-card")[1].ClickAsync(new());
        // Hide contact details.
        await page.FindAll("input.sf-switch")[1].ChangeAsync(true);
        await page.Find("button.sf-btn-primary").ClickAsync(new());

        // The toast text is the exported file name.
        var file = Assert.Single(toasts).Text!;
        Assert.StartsWith("SHORT_Erika_Muster_", file);
        // The file handed to the device is read back from the "opened" folder next to the cache
        // directory.
        var opened = Path.Combine(Path.GetDirectoryName(FileSystem.Current.CacheDirectory)!, "opened", file);
        // Latin-1 maps each byte to one character, so the raw PDF can be searched as text.
        var pdf = System.Text.Encoding.Latin1.GetString(File.ReadAllBytes(opened));
        Assert.StartsWith("%PDF", pdf);
        // PDF writes literal strings in parentheses, so the name appears in that form.
        Assert.Contains("(Erika Muster)", pdf);
        Assert.DoesNotContain("1234567", pdf);
        Assert.Contains(file, page.Find(".card-header .muted.small").TextContent);
        var home = await Client<IProfileClient>().GetHomeAsync();
        // The first export counts once and is logged with the file name as its details.
        Assert.Equal(1, home.ExportCount);
        Assert.Equal((ActivityType.ExportShort, file), (home.RecentActivities[0].Type, home.RecentActivities[0].Details));

        await page.FindAll("button.btn-secondary").Single(b => b.TextContent.Contains(L["Export_Preview"])).ClickAsync(new());
        Assert.Equal("blob:fenneria/preview", page.Find("iframe.pdf-frame").GetAttribute("src"));
        Assert.Equal("application/pdf", ctx.JSInterop.VerifyInvoke("fenneria.createObjectUrl").Arguments[0]);
        // The preview export counts as a second export.
        Assert.Equal(2, (await Client<IProfileClient>().GetHomeAsync()).ExportCount);
    }
}
