using Fenneria.Domain.Localization;

namespace Fenneria.Domain;

/// <summary>
/// An error whose message is written for the user (the server's detail, for instance). Everything else is shown
/// as a general text, so stack details never reach a toast.
/// </summary>
public class UserFacingException(string message, Exception? inner = null) : Exception(message, inner)
{
    public static string MessageFor(Exception ex) => ex switch
    {
        UserFacingException => ex.Message,
        HttpRequestException => Texts.Get("Error_Network"),
        _ => Texts.Get("Error_Unexpected"),
    };
}
