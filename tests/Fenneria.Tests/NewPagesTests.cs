/*
 * Runs one task per page against the shared app host: adding a project, creating and editing a
 * translation, approving a skill proposal and adding a category, and filtering the activity log.
 * Each test signs in, renders the page in a fresh bUnit context, clicks through it, and then reads
 * the result back through the app's own service clients. Page saves are not awaited by the test,
 * so server results are polled with a deadline.
 */
using AngleSharp.Dom;
using Bunit;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Localization;
using Fenneria.Shared.Pages;
using Fenneria.Shared.Pages.Admin;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using IElement = AngleSharp.Dom.IElement;

namespace Fenneria.Tests;

/// <summary>
/// One job per page the app links to (projects, translations, skill catalogue, activity log), done
/// on the page and checked on the server stand-in through the app's own clients.
/// </summary>
[Collection(nameof(AppHost))]
public class NewPagesTests(AppHost host)
{
    /// <summary>
    /// Upper bound for both element waits and the server polling below.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Resolves clients from the running app's service provider, so checks go through the same
    /// registrations the pages use.
    /// </summary>
    private T Client<T>() where T : notnull => host.App.Services.GetRequiredService<T>();

    [Fact]
    public async Task Projects_added_on_the_page_reach_the_server_on_save()
    {
        await host.SignInFreshConsultantAsync("Erika", "Muster");
        using var ctx = host.CreateContext();
        var page = ctx.Render<Projects>();
        page.WaitForElement(".edit-list", Wait);

        // The tertiary button in the list adds an empty row at the end.
        page.Find(".edit-list .btn-tertiary").Click();
        page.WaitForElement(".edit-row", Wait);
        // The new project's text boxes, in form order: title first, technologies second to last.
        IHtmlCollection<IElement> Boxes() => page.FindAll(".edit-row")[^1].QuerySelectorAll("input.sf-textbox");
        // A random suffix lets the lookup below find this test's project and no other.
        var title = "Testprojekt " + Guid.NewGuid().ToString("N")[..8];
        Boxes()[0].Input(title);
        Boxes()[^2].Input("C#, Blazor");
        page.Find(".save-bar button").Click();

        await WaitAsync(async () =>
        {
            var saved = (await Client<IProfileClient>().GetProfileAsync()).Projects.SingleOrDefault(p => p.Title == title);
            // The comma-separated input must come back split and trimmed into two technologies.
            return saved is not null && saved.Technologies.SequenceEqual(["C#", "Blazor"]);
        });
    }

    [Fact]
    public async Task Translation_created_and_segment_saved_shows_the_new_status()
    {
        await host.SignInAsync("berater@fenneria.test", "berater123!");
        // A new profile has no text to translate yet.
        var profile = await Client<IProfileClient>().GetProfileAsync();
        profile.Headline = "Beraterin für Softwarearchitektur";
        await Client<IProfileClient>().SaveProfileAsync(profile);
        var client = Client<ITranslationClient>();
        var language = (await client.GetOverviewAsync()).Translations[0];
        // Deleting an existing translation first makes the create button the first button in the
        // row again.
        if (language.Exists) await client.DeleteAsync(language.Language);

        using var ctx = host.CreateContext();
        var page = ctx.Render<Translations>();
        // The row is looked up again after each render because re-rendering replaces the elements.
        IElement Row() => page.FindAll("tr.sf-grid-row").Single(r => r.TextContent.Contains(ContentLanguages.DisplayName(language.Language)));
        page.WaitForAssertion(() => Row(), Wait);

        Row().QuerySelector("button")!.Click();
        // The export link appears only once the translation exists.
        page.WaitForAssertion(() => Assert.NotNull(Row().QuerySelector($"a[href='export?language={language.Language}']")), Wait);
        // The second button opens the dialog for editing a segment.
        Row().QuerySelectorAll("button")[1].Click();
        page.WaitForElement(".sf-dialog textarea", Wait).Input("Translated by the test");
        page.Find(".sf-dialog-footer button").Click();

        page.WaitForAssertion(() => Assert.Empty(page.FindAll(".sf-dialog")), Wait);
        var status = (await client.GetOverviewAsync()).Translations.Single(t => t.Language == language.Language);
        Assert.True(status.Exists);
        // The test expects one manually edited segment that is also counted as current.
        Assert.Equal(1, status.Manual);
        Assert.Equal(1, status.Current);
        Assert.NotNull(Row().QuerySelector(".tag.success"));
    }

    [Fact]
    public async Task Skill_proposal_approved_and_category_added_in_the_catalogue()
    {
        await host.SignInAsync("berater@fenneria.test", "berater123!");
        var categories = await Client<ISkillCatalogClient>().GetCategoriesAsync();
        var name = "Vorschlag " + Guid.NewGuid().ToString("N")[..8];
        // The proposal is filed as the consultant, and then the admin approves it.
        await Client<IProfileClient>().AddSkillAsync(new AddSkillRequest { NewSkillName = name, CategoryId = categories[0].Id });

        await host.SignInAsync("admin@fenneria.test", "admin123!");
        using var ctx = host.CreateContext();
        var page = ctx.Render<SkillCatalog>();
        IElement Row() => page.FindAll("tr.sf-grid-row").Single(r => r.TextContent.Contains(name));
        page.WaitForAssertion(() => Row(), Wait);

        // The icon button without the danger class is the approve action.
        Row().QuerySelector("button.icon-btn:not(.danger)")!.Click();
        page.WaitForAssertion(() => Assert.NotNull(Row().QuerySelector(".tag.success")), Wait);
        Assert.Equal(SkillStatus.Approved, (await Client<IAdminClient>().GetSkillsAsync()).Single(s => s.Name == name).Status);

        var category = "Kategorie " + Guid.NewGuid().ToString("N")[..8];
        page.Find(".page-hero-actions button").Click();
        page.Find(".sf-dialog input.sf-textbox").Input(category);
        // The dropdown option values are the enum positions, so the option is chosen by its index.
        page.Find(".sf-dialog select.sf-dropdown").Change(Array.IndexOf(Enum.GetValues<SkillArea>(), SkillArea.Methods).ToString());
        page.Find(".sf-dialog-footer button").Click();

        await WaitAsync(async () => (await Client<ISkillCatalogClient>().GetCategoriesAsync())
            .Any(c => c.Name == category && c.Area == SkillArea.Methods));
    }

    [Fact]
    public async Task Activity_log_filtered_by_type_shows_only_that_type()
    {
        await host.SignInAsync("admin@fenneria.test", "admin123!");
        // A profile save logs an activity of another type next to the sign-in.
        await Client<IProfileClient>().SaveProfileAsync(await Client<IProfileClient>().GetProfileAsync());
        using var ctx = host.CreateContext();
        var page = ctx.Render<Activities>();
        var login = ActivityType.Login.ToDisplay();
        // Reads the type from the second cell of each row.
        string[] Types() => page.FindAll("tr.sf-grid-row").Select(r => r.QuerySelectorAll("td")[1].TextContent.Trim()).ToArray();
        page.WaitForAssertion(() => Assert.Contains(Types(), t => t != login), Wait);

        // One is added because the filter's first option stands before the activity types.
        var index = Array.IndexOf(Enum.GetValues<ActivityType>(), ActivityType.Login) + 1;
        page.FindAll("select.sf-dropdown")[0].Change(index.ToString());

        page.WaitForAssertion(() => Assert.All(Types(), t => Assert.Equal(login, t)), Wait);
        // Guards against an empty list, which would pass the check above trivially.
        Assert.NotEmpty(Types());
    }

    /// <summary>The pages' saves run as fire-and-forget clicks, so the server is polled until it shows the result.</summary>
    private static async Task WaitAsync(Func<Task<bool>> done)
    {
        // Polls every 100 ms until the predicate holds or the deadline passes.
        for (var end = DateTime.UtcNow + Wait; DateTime.UtcNow < end; await Task.Delay(100))
            if (await done()) return;
        Assert.Fail("The server never showed the result.");
    }
}
