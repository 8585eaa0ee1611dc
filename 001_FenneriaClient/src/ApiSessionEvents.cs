/*
 * Exposes one event, raised only from inside this assembly, for unauthorized responses.
 */
namespace Fenneria.Client;

public sealed class ApiSessionEvents
{
    public event EventHandler? Unauthorized;
    /// <summary>
    /// The null-conditional invoke makes raising a no-op when nobody has subscribed.
    /// </summary>
    internal void RaiseUnauthorized() => Unauthorized?.Invoke(this, EventArgs.Empty);
}
