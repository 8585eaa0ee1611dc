namespace Fenneria.Shared.Versioning;

/// <summary>How a host gets to a newer release; it picks the hint the update prompt shows.</summary>
public enum UpdateMode
{
    /// <summary>The host cannot update itself.</summary>
    None,
    /// <summary>A reload of the page loads the new release.</summary>
    Reload,
    /// <summary>The host downloads and starts the installer.</summary>
    Installer,
    /// <summary>The host opens the download in the browser.</summary>
    Browser
}
