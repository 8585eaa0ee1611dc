using System.Net.Http;
using System.Text.Json;
using Fenneria.Domain.Versioning;

namespace Fenneria.Shared.Versioning;

/// <summary>
/// Keeps the running version and what is published on the server, so the UI always
/// knows whether an update is available.
/// </summary>
public sealed class UpdateMonitor : IDisposable
{
    /// <summary>How often an open session re-checks on its own.</summary>
    private static readonly TimeSpan Interval = TimeSpan.FromMinutes(30);

    /// <summary>
    /// The release source and updater come from the same scope as this monitor; both are registered
    /// scoped next to it.
    /// </summary>
    private readonly IReleaseSource releases;
    private readonly IAppUpdater updater;
    private readonly CancellationTokenSource stopping = new();

    /// <summary>
    /// The version the user last hid; a later release must be strictly newer than this to prompt
    /// again.
    /// </summary>
    private AppVersion? dismissed;
    private bool suppressed;
    private bool started;

    public UpdateMonitor(IReleaseSource releases, IAppUpdater updater)
    {
        this.releases = releases;
        this.updater = updater;
    }

    /// <summary>Raised after every check, including failures, and after transient state.</summary>
    public event Action? Changed;

    /// <summary>The running version. Constant for the lifetime of the app.</summary>
    public static AppVersion Current { get; } = AppVersion.Of(typeof(UpdateMonitor).Assembly);

    /// <summary>What this host is allowed to do about an update.</summary>
    public UpdateMode Mode => updater.Mode;

    /// <summary>Whether this host lists downloadable builds that cannot update it.</summary>
    public bool OffersDownloads => updater.OffersDownloads;

    /// <summary>What the publish server offered on the last successful check.</summary>
    public VersionResponse? Versions { get; private set; }

    /// <summary>A release newer than <see cref="Current"/> for this platform, or <c>null</c>.</summary>
    public AppRelease? Available { get; private set; }

    /// <summary>Whether a check is in flight.</summary>
    public bool IsChecking { get; private set; }

    /// <summary>Whether the About dialog is shown.</summary>
    public bool AboutOpen { get; private set; }

    /// <summary>Whether the last check could not reach the server.</summary>
    public bool LastCheckFailed { get; private set; }

    /// <summary>
    /// Whether the prompt should show: a newer release is available, is not the one the
    /// user dismissed, and the prompt is not suppressed by an open About dialog.
    /// </summary>
    public bool ShouldPrompt =>
        !suppressed &&
        Available is { } release &&
        (dismissed is null || AppVersion.Of(release).IsNewerThan(dismissed));

    /// <summary>Starts the periodic checks once. Safe to call from every page.</summary>
    public void Start()
    {
        // Guards against several components each starting their own timer loop; nothing resets
        // this flag.
        if (started)
        {
            return;
        }

        started = true;
        // Fire-and-forget: the loop ends only through cancellation by Dispose, which RunAsync
        // swallows.
        _ = RunAsync();
    }

    /// <summary>Checks immediately. Network and parse failures are recorded in <see cref="LastCheckFailed"/>.</summary>
    public async Task CheckAsync(CancellationToken ct = default)
    {
        // Raised before the request so the UI can show a checking state while it waits.
        IsChecking = true;
        Changed?.Invoke();

        try
        {
            Versions = await releases.GetVersionsAsync(ct);

            // The updater picks the release for this platform; anything not strictly newer than
            // Current leaves Available null, so an equal or older server build never prompts.
            var candidate = updater.SelectRelease(Versions);
            Available = candidate is not null && AppVersion.Of(candidate).IsNewerThan(Current)
                ? candidate
                : null;
            // Versions and Available keep their last good values when a check fails; only this
            // flag changes.
            LastCheckFailed = false;
        }
        catch (Exception ex) when (
            ex is HttpRequestException or JsonException or TaskCanceledException or NotSupportedException)
        {
            // Only these network, parse and cancellation errors are absorbed; any other exception
            // leaves this method to the caller.
            LastCheckFailed = true;
        }
        finally
        {
            // Runs on success and failure alike, so IsChecking never stays true after a check
            // ends.
            IsChecking = false;
            Changed?.Invoke();
        }
    }

    /// <summary>Hides the prompt until a release newer than the current one appears.</summary>
    public void Dismiss()
    {
        if (Available is not { } release)
        {
            return;
        }

        // Stores the version rather than the release object, so a republished build with the same
        // version stays hidden.
        dismissed = AppVersion.Of(release);
        Changed?.Invoke();
    }

    /// <summary>
    /// Suppresses the prompt. Used by the About dialog, so opening it to install the
    /// update does not stack another prompt on top. Lifting it dismisses the release
    /// the dialog has shown.
    /// </summary>
    public void SuppressPrompt(bool suppress)
    {
        suppressed = suppress;
        if (!suppress)
        {
            // Closing the About dialog counts as having seen the offered release, so the prompt
            // does not reappear for it.
            Dismiss();
        }

        Changed?.Invoke();
    }

    /// <summary>Opens the About dialog. The prompt stays hidden while it is open.</summary>
    public void OpenAbout()
    {
        AboutOpen = true;
        Changed?.Invoke();
    }

    /// <summary>Closes the About dialog.</summary>
    public void CloseAbout()
    {
        AboutOpen = false;
        Changed?.Invoke();
    }

    /// <summary>Hands the available release to the updater.</summary>
    public Task InstallAsync() =>
        Available is { } release ? updater.InstallAsync(release) : Task.CompletedTask;

    private async Task RunAsync()
    {
        // The first tick arrives one interval after creation, so the immediate check below covers
        // start-up.
        using var timer = new PeriodicTimer(Interval);
        // Taken once: after Dispose the source's Token property throws, while this copy still
        // reports the cancellation that ends the loop.
        var token = stopping.Token;

        try
        {
            await CheckAsync(token);

            while (await timer.WaitForNextTickAsync(token))
            {
                await CheckAsync(token);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }

    public void Dispose()
    {
        // Ends the periodic loop; a CheckAsync already waiting on this token stops with a
        // cancellation that it records as a failed check.
        stopping.Cancel();
        stopping.Dispose();
    }
}
