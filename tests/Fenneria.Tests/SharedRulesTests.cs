/*
 * Tests the shared rules in isolation. Each test either calls a static helper such as UiCulture or
 * AppVersion directly, or renders one component in a fresh bUnit context built by Context, which
 * registers localization and a fixed-platform IAppEnvironment. The update-prompt test drives a
 * real UpdateMonitor through two fakes defined at the end of the class, Releases and Updater, so
 * the test controls both the release feed and the install call. Most tests that compare localized
 * text pin English with CultureScope.For. The language test puts back every process-wide culture
 * it changes in a finally block.
 */
using System.Globalization;
using System.Net.Http;
using Bunit;
using Fenneria.Domain;
using Fenneria.Domain.Formatting;
using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;
using Fenneria.Domain.Versioning;
using Fenneria.Maui;
using Fenneria.Shared.Components;
using Fenneria.Shared.Localization;
using Fenneria.Shared.Services;
using Fenneria.Shared.Versioning;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Fenneria.Tests;

/// <summary>
/// The rules of Fenneria.Shared the jobs rest on: the UI language, the version order and the update
/// prompt, and the components the pages build on, each rendered alone with the services it injects.
/// Not parallel, because UiCulture.Apply sets the cultures of the whole process.
/// </summary>
[Collection(nameof(SharedRulesTests))]
public class SharedRulesTests
{
    /// <summary>
    /// Builds a new context on each call, so every render gets its own service provider, which the
    /// caller disposes with using. The platform argument only changes what IAppEnvironment.Platform
    /// reports, which the feature-gate rows vary.
    /// </summary>
    private static BunitContext Context(AppPlatform platform = AppPlatform.Windows)
    {
        var ctx = new BunitContext();
        // Registers localization so that components injecting string localizers can be rendered in
        // this context.
        ctx.Services.AddLocalization();
        ctx.Services.AddSingleton<IAppEnvironment>(new Environment(platform));
        return ctx;
    }

    /// <summary>
    /// Each row gives the stored choice, its expected normalized value and the expected resolved
    /// culture name. A null culture means the system fallback computed below. "es" is not offered,
    /// so it normalizes to UiCulture.System, just as null does.
    /// </summary>
    [Theory]
    [InlineData("en", "en", "en-US")]
    [InlineData("es", UiCulture.System, null)]
    [InlineData(null, UiCulture.System, null)]
    public void A_language_choice_is_kept_or_falls_back_to_the_system(string? stored, string normalized, string? culture)
    {
        // "system" follows the installed UI language where the app offers it, else German.
        var system = CultureInfo.InstalledUICulture.TwoLetterISOLanguageName == "en" ? "en-US" : "de-DE";
        Assert.Equal(normalized, UiCulture.Normalize(stored));
        // Resolve("en") gives en-US. For "es" or null the expected name is the computed fallback:
        // en-US when the installed UI language is English, de-DE otherwise.
        Assert.Equal(culture ?? system, UiCulture.Resolve(stored).Name);
    }

    [Fact]
    public void Applying_a_language_renders_the_texts_in_it_and_reaches_later_threads()
    {
        // Saves both the current-thread cultures and the default-thread cultures, because Apply
        // changes the defaults for the whole process. The finally block restores all four so later
        // tests start from the original cultures.
        var (current, ui) = (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture);
        var (defaultCurrent, defaultUi) = (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture);
        try
        {
            // Runs English first and German second, so the second pass proves that Apply switches
            // away from a language applied earlier, not just that it sets one.
            foreach (var (choice, text) in new[] { ("en", "Not known yet"), ("de", "Noch offen") })
            {
                UiCulture.Apply(choice);
                // Apply must set the defaults for new threads to the same culture Resolve returns,
                // for UI text and for formatting alike.
                Assert.Equal(UiCulture.Resolve(choice), CultureInfo.DefaultThreadCurrentUICulture);
                Assert.Equal(UiCulture.Resolve(choice), CultureInfo.DefaultThreadCurrentCulture);
                // Each language gets a new context, so the badge renders fresh under the culture
                // just applied. With no AvailableFrom set, the badge shows its not-known text.
                using var ctx = Context();
                Assert.Contains(text, ctx.Render<AvailabilityBadge>().Markup);
            }
        }
        finally
        {
            (CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture) = (current, ui);
            (CultureInfo.DefaultThreadCurrentCulture, CultureInfo.DefaultThreadCurrentUICulture) = (defaultCurrent, defaultUi);
        }
    }

    /// <summary>
    /// Rows are number, build, other number, other build, and whether the first is newer. 1.10.0
    /// beats 1.9.2 despite the lower build, so the components compare numerically. 1.2 and 1.2.0
    /// count as equal, so the build decides. The -beta suffix does not lower 1.2.0, so build 4
    /// beats build 3. An unparsable number is not newer even with build 9.
    /// </summary>
    [Theory]
    [InlineData("1.10.0", 1, "1.9.2", 5, true)]
    [InlineData("1.9.2", 5, "1.10.0", 1, false)]
    [InlineData("1.2", 3, "1.2.0", 2, true)]
    [InlineData("1.2.0", 2, "1.2", 2, false)]
    [InlineData("1.2.0-beta", 4, "1.2.0", 3, true)]
    [InlineData("kaputt", 9, "0.0.1", 0, false)]
    public void Versions_order_by_number_then_build(string number, int build, string otherNumber, int otherBuild, bool newer) =>
        Assert.Equal(newer, new AppVersion(number, build).IsNewerThan(new AppVersion(otherNumber, otherBuild)));

    [Fact]
    public void The_running_version_is_the_apps_without_build_metadata()
    {
        // The monitor's Current must equal the version read from the MAUI app assembly. Its Number
        // holds only the first three parts of the assembly version.
        Assert.Equal(AppVersion.Of(typeof(MauiProgram).Assembly), UpdateMonitor.Current);
        Assert.Equal(typeof(UpdateMonitor).Assembly.GetName().Version!.ToString(3), UpdateMonitor.Current.Number);
    }

    [Fact]
    public async Task The_update_prompt_offers_newer_releases_until_dismissed_or_suppressed()
    {
        // Pins English so that the dialog texts compared below match.
        using var _ = CultureScope.For("en");
        var current = UpdateMonitor.Current;
        // The feed starts at exactly the running number and build, so the first check finds
        // nothing newer.
        var source = new Releases { Windows = new AppRelease(current.Number, current.Build) };
        var updater = new Updater();
        using var monitor = new UpdateMonitor(source, updater);
        using var ctx = Context();
        ctx.Services.AddSingleton(monitor);
        var dialog = ctx.Render<UpdateDialog>();
        AngleSharp.Dom.IElement Button(string text) => dialog.FindAll("button").Single(b => b.TextContent == text);
        // Returns the data-update-prompt attribute of the single prompt element, or null when no
        // prompt is rendered. The attribute holds AppVersion's string form of the offered release.
        string? Offered() => dialog.FindAll("[data-update-prompt]").SingleOrDefault()?.GetAttribute("data-update-prompt");

        // The same build as the running one never prompts.
        await monitor.CheckAsync();
        Assert.Null(Offered());

        // One build higher on the same number is enough to count as newer.
        var next = source.Windows = new AppRelease(current.Number, current.Build + 1);
        await monitor.CheckAsync();
        Assert.Equal(AppVersion.Of(next).ToString(), Offered());
        Assert.Equal("Update available", dialog.Find("#update-title").TextContent);
        // The status line interpolates the offered Version and Build, then the running Number and
        // Build.
        Assert.Equal($"Version {next.Version} (build {next.Build}) is available. You are on {current.Number} (build {current.Build}).",
            dialog.Find(".about__status").TextContent);
        Assert.Equal("The fenneria installer is downloaded and started.", dialog.Find(".about__muted").TextContent);
        // Installed is set only in InstallAsync, so this check shows the button handed the offered
        // release to the updater.
        Button("Update now").Click();
        Assert.Equal(next, updater.Installed);

        // A failed check keeps the offer; "Later" hides it until a newer release appears.
        source.Fails = true;
        // With Fails set, the fake throws HttpRequestException. The monitor flags LastCheckFailed
        // but keeps the offer it already had.
        await monitor.CheckAsync();
        Assert.True(monitor.LastCheckFailed);
        Assert.Equal(AppVersion.Of(next).ToString(), Offered());
        source.Fails = false;
        // "Later" dismisses this release, and the successful check that follows finds the same
        // release and does not offer it again.
        Button("Later").Click();
        Assert.Null(Offered());
        await monitor.CheckAsync();
        Assert.Null(Offered());

        // A higher number brings the prompt back after a dismissal.
        var later = source.Windows = new AppRelease("999.0.0", 1);
        await monitor.CheckAsync();
        Assert.Equal(AppVersion.Of(later).ToString(), Offered());

        // The About dialog suppresses the prompt, and closing it counts as having seen the release.
        monitor.SuppressPrompt(true);
        // While the prompt is suppressed, nothing is rendered even though 999.0.0 is pending.
        Assert.Null(Offered());
        monitor.SuppressPrompt(false);
        // Lifting suppression does not restore the prompt for 999.0.0, the release that was
        // pending while suppressed.
        Assert.Null(Offered());
        source.Windows = new AppRelease("999.0.1", 1);
        await monitor.CheckAsync();
        // Only a newer release prompts again. "999.0.1 (1)" shows the string form: the number,
        // then the build in parentheses.
        Assert.Equal("999.0.1 (1)", Offered());
    }

    [Fact]
    public void An_editable_list_adds_moves_and_removes_and_renumbers_by_tens()
    {
        // The starting orders 5 and 7 are not multiples of ten, so the renumbering after the first
        // change is visible.
        var items = new List<ProfileLanguage> { new() { Name = "A", SortOrder = 5 }, new() { Name = "B", SortOrder = 7 } };
        var changes = 0;
        using var ctx = Context();
        // SetSortOrder is how the list writes positions back into the items, and OnChanged counts
        // every edit.
        var list = ctx.Render<EditableList<ProfileLanguage>>(p => p
            .Add(x => x.Items, items)
            .Add(x => x.ItemTemplate, item => $"<span class=\"name\">{item.Name}</span>")
            .Add(x => x.Sortable, true)
            .Add(x => x.NewItem, () => new ProfileLanguage { Name = "Neu" })
            .Add(x => x.SetSortOrder, (l, order) => l.SortOrder = order)
            .Add(x => x.OnChanged, () => changes++));
        string Shown() => string.Join(",", list.FindAll(".name").Select(n => n.TextContent));
        string Orders() => string.Join(",", items.Select(i => $"{i.Name}{i.SortOrder}"));
        // Picks a button within a row. As the clicks below show, button 0 moves the row up and
        // button 1 moves it down.
        AngleSharp.Dom.IElement Tool(int row, int button) => list.FindAll(".edit-row")[row].QuerySelectorAll("button")[button];

        // Adding appends the NewItem result and renumbers every item 10, 20, 30 in list order.
        list.Find(".btn-tertiary").Click();
        Assert.Equal("A,B,Neu", Shown());
        Assert.Equal("A10,B20,Neu30", Orders());
        // The first row cannot move up, and the last row cannot move down.
        Assert.True(Tool(0, 0).HasAttribute("disabled"));
        Assert.True(Tool(2, 1).HasAttribute("disabled"));

        // Moving A down swaps it with B, giving B10, A20, Neu30.
        Tool(0, 1).Click();
        Assert.Equal("B,A,Neu", Shown());
        Assert.Equal("B10,A20,Neu30", Orders());
        // Moving the last row up puts Neu before A, and A takes 30.
        Tool(2, 0).Click();
        Assert.Equal("B10,Neu20,A30", Orders());

        // Deleting the first row removes B, and the remaining items are renumbered from 10.
        list.FindAll(".icon-btn.danger")[0].Click();
        Assert.Equal("Neu,A", Shown());
        Assert.Equal("Neu10,A20", Orders());
        // Four changes in all: one add, two moves and one removal.
        Assert.Equal(4, changes);
    }

    /// <summary>
    /// Rows are the day offset from today (null for no date), the extra CSS class expected on the
    /// pill (empty for none) and the leading text. Day 0 counts as now, day 30 still counts as
    /// soon, and day 31 counts as later.
    /// </summary>
    [Theory]
    [InlineData(null, "later", "Not known yet")]
    [InlineData(0, "", "Available now")]
    [InlineData(30, "soon", "Available from")]
    [InlineData(31, "later", "Available from")]
    public void Availability_falls_into_now_soon_or_later(int? days, string bucket, string text)
    {
        using var _ = CultureScope.For("en");
        // Turns the offset into a date counted from today. A null offset stays null.
        DateOnly? from = days is { } d ? DateOnly.FromDateTime(DateTime.Today).AddDays(d) : null;
        using var ctx = Context();
        var pill = ctx.Render<AvailabilityBadge>(p => p.Add(x => x.AvailableFrom, from)).Find(".availability-pill");

        // Expects the base class followed by the bucket, or the base class alone when the bucket
        // is empty.
        Assert.Equal(["availability-pill", .. bucket.Length > 0 ? new[] { bucket } : []], pill.ClassList);
        // Only a future date appends the formatted date. A null date compares as not greater, so
        // it gets the bare text, as today does.
        Assert.Equal(from > DateOnly.FromDateTime(DateTime.Today) ? $"{text} {ProfileFormat.Date(from.Value)}" : text, pill.TextContent.Trim());
    }

    [Theory]
    [InlineData(1300.0, 65.4, null, "up", "+1,235 vs. previous period")]
    [InlineData(95.0, 120.0, "Hinweis", "down", "-25 vs. previous period")]
    [InlineData(5.0, 5.0, null, "flat", "0 vs. previous period")]
    [InlineData(5.0, null, "Hinweis", "flat", "Hinweis")]
    [InlineData(null, null, null, null, null)]
    public void A_stat_card_shows_the_signed_change_or_else_its_hint(double? current, double? previous, string? hint, string? direction, string? text)
    {
        using var _ = CultureScope.For("en");
        using var ctx = Context();
        var card = ctx.Render<StatCard>(p => p.Add(x => x.Label, "Profile").Add(x => x.Value, "12")
            .Add(x => x.Current, current).Add(x => x.Previous, previous).Add(x => x.Hint, hint));

        // SingleOrDefault also fails if more than one delta element exists. When there is none,
        // both expectations below are null.
        var delta = card.FindAll(".stat-delta").SingleOrDefault();
        // The second class on the element carries the direction.
        Assert.Equal(direction, delta?.ClassList[1]);
        Assert.Equal(text, delta?.TextContent);
    }

    [Theory]
    [InlineData(AppFeature.Admin, AppPlatform.Windows, "Admin", true, "content")]
    [InlineData(AppFeature.Admin, AppPlatform.Windows, "", true, "notice")]
    [InlineData(AppFeature.ProfileEditor, AppPlatform.Android, null, true, "notice")]
    [InlineData(AppFeature.ProfileEditor, AppPlatform.Android, "", false, "")]
    [InlineData(AppFeature.ProfileEditor, AppPlatform.Android, "Admin", true, "content")]
    [InlineData(AppFeature.Skills, AppPlatform.Android, "", true, "content")]
    public void A_feature_gate_shows_its_content_by_role_and_platform(AppFeature feature, AppPlatform platform, string? role, bool notice, string expected)
    {
        using var _ = CultureScope.For("en");
        using var ctx = Context(platform);
        // null: no authentication state is cascaded at all; "": signed in without a role.
        if (role is not null)
        {
            // Cascades an authentication state for a signed-in user. Roles are added only when the
            // role string is non-empty.
            var auth = ctx.AddAuthorization();
            auth.SetAuthorized("berater@fenneria.test");
            if (role.Length > 0) auth.SetRoles(role);
        }

        var gate = ctx.Render<FeatureGate>(p => p.Add(x => x.Feature, feature).Add(x => x.ShowNotice, notice)
            .AddChildContent("<p id=\"content\">Inhalt</p>"));

        var markup = gate.Markup.Trim();
        // Taken together, the three checks require exactly the expected outcome: the child
        // content, the notice text, or empty markup.
        Assert.Equal(expected == "content", gate.FindAll("#content").Count == 1);
        Assert.Equal(expected == "notice", markup.Contains("Not available"));
        Assert.Equal(expected == "", markup.Length == 0);
    }

    /// <summary>
    /// An environment that reports only the given platform. Its other members are constants.
    /// </summary>
    private sealed record Environment(AppPlatform Platform) : IAppEnvironment
    {
        public string VersionText => "";
        public string LoginPath => "login";
        public bool IsHybrid => true;
        public string ProductPageUrl => "";
    }

    /// <summary>
    /// The release feed used by the monitor. The test swaps Windows between checks and sets Fails
    /// to make a check throw.
    /// </summary>
    private sealed class Releases : IReleaseSource
    {
        public AppRelease? Windows { get; set; }
        public bool Fails { get; set; }

        /// <summary>
        /// When Fails is set, the throw happens synchronously inside the call, before any task is
        /// returned.
        /// </summary>
        public Task<VersionResponse> GetVersionsAsync(CancellationToken ct = default) =>
            Fails ? throw new HttpRequestException("offline") : Task.FromResult(new VersionResponse(Windows: Windows));
    }

    /// <summary>
    /// Records the release passed to InstallAsync and picks the Windows entry of the feed as the
    /// release to offer.
    /// </summary>
    private sealed class Updater : IAppUpdater
    {
        public AppRelease? Installed { get; private set; }
        public UpdateMode Mode => UpdateMode.Installer;
        public bool OffersDownloads => false;
        public AppRelease? SelectRelease(VersionResponse versions) => versions.Windows;

        public Task InstallAsync(AppRelease release)
        {
            Installed = release;
            return Task.CompletedTask;
        }
    }
}

/// <summary>
/// The name ties this definition to the Collection attribute on SharedRulesTests. xUnit applies
/// DisableParallelization through this definition.
/// </summary>
[CollectionDefinition(nameof(SharedRulesTests), DisableParallelization = true)]
public sealed class SharedRulesCollection;
