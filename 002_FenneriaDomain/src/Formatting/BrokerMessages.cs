using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;

namespace Fenneria.Domain.Formatting;

/// <summary>
/// Default texts of the broker notification. Built from Texts in the current culture, so a CultureScope around
/// the call gives them in the mail's language.
/// </summary>
public static class BrokerMessages
{
    /// <summary>"from now on" once the date is reached, else "from" the date.</summary>
    public static string AvailabilityPhrase(DateOnly from, DateOnly today) =>
        from <= today ? Texts.Get("BrokerMail_AvailableNow") : Texts.Format("BrokerMail_AvailableFrom", ProfileFormat.Date(from));

    public static string DefaultSubject(UserProfile? profile) =>
        string.IsNullOrWhiteSpace(profile?.FullName)
            ? Texts.Get("BrokerMail_SubjectNoName")
            : Texts.Format("BrokerMail_Subject", profile.FullName);

    public static string DefaultBody(UserProfile? profile, AttachmentKind attachment)
    {
        var lines = new List<string> { Texts.Get("BrokerMail_Greeting"), "" };
        if (profile?.AvailableFrom is { } from)
        {
            var phrase = AvailabilityPhrase(from, DateOnly.FromDateTime(DateTime.Today));
            lines.Add(profile.AvailabilityPercent is { } percent
                ? Texts.Format("BrokerMail_AvailablePercent", phrase, percent, profile.WorkMode.ToDisplay())
                : Texts.Format("BrokerMail_Available", phrase, profile.WorkMode.ToDisplay()));
        }
        if (!string.IsNullOrWhiteSpace(profile?.AvailabilityNote)) lines.Add(profile.AvailabilityNote);
        if (attachment != AttachmentKind.None) lines.Add(Texts.Get($"BrokerMail_Attachment_{attachment}"));
        lines.AddRange(["", Texts.Get("BrokerMail_Closing")]);
        if (!string.IsNullOrWhiteSpace(profile?.FullName)) lines.Add(profile.FullName);
        return string.Join("\n", lines);
    }
}
