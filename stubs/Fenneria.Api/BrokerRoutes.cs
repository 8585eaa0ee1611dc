// Stand-in for the Fenneria backend server: the caller's brokers and the notifications sent to them (no mail server).
using System.Net.Mail;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Formatting;
using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;
using static Fenneria.Api.ApiServer;

namespace Fenneria.Api;

public static class BrokerRoutes
{
    public static void Map(IEndpointRouteBuilder routes)
    {
        routes.MapGet(ApiRoutes.Brokers, (HttpContext http, Store store) =>
            store.Brokers.Where(b => b.UserId == http.Caller().Id).OrderBy(b => b.Company).ToList());
        // Id 0 creates; any other id must be one of the caller's own brokers.
        routes.MapPost(ApiRoutes.Brokers, (HttpContext http, Store store, Broker body) =>
        {
            if (string.IsNullOrWhiteSpace(body.Company) || string.IsNullOrWhiteSpace(body.Email))
                return Problem(400, "Bitte geben Sie Firma und E-Mail-Adresse an.");
            var user = http.Caller().Id;
            var broker = body.Id == 0 ? null : store.Brokers.Find(b => b.Id == body.Id && b.UserId == user);
            if (body.Id != 0 && broker is null) return Problem(404, "Diesen Vermittler gibt es nicht.");
            if (broker is null) store.Brokers.Add(broker = new Broker { Id = store.NextId(), UserId = user, CreatedAt = DateTime.UtcNow });
            broker.Company = body.Company;
            broker.Email = body.Email;
            broker.ContactName = body.ContactName;
            broker.Phone = body.Phone;
            broker.Notes = body.Notes;
            broker.IsActive = body.IsActive;
            broker.PreferredAttachment = body.PreferredAttachment;
            broker.AnonymizeCustomers = body.AnonymizeCustomers;
            store.Log(user, ActivityType.BrokerSaved, http.Platform(), broker.Company);
            return Results.Ok(broker);
        });
        routes.MapDelete(ApiRoutes.Brokers + "/{id:int}", (HttpContext http, Store store, int id) =>
            store.Brokers.RemoveAll(b => b.Id == id && b.UserId == http.Caller().Id) > 0
                ? Results.NoContent() : Problem(404, "Diesen Vermittler gibt es nicht."));
        routes.MapPost(ApiRoutes.NotifyBrokers, Notify);
        routes.MapGet(ApiRoutes.Notifications, (HttpContext http, Store store, int? take) =>
            store.Notifications.Where(n => n.UserId == http.Caller().Id).OrderByDescending(n => n.Id).Take(take ?? 50).ToList());
    }

    /// <summary>
    /// Records one notification per recipient. Nothing is mailed here, so an address that could not be mailed is
    /// the only failure. No ids means all active brokers; chosen ids are notified even when inactive. A blank
    /// subject or text gets the default one in the mail's language.
    /// </summary>
    private static IResult Notify(HttpContext http, Store store, NotifyBrokersRequest body)
    {
        var user = http.Caller().Id;
        var profile = store.Profiles[user];
        var language = body.Language ?? Store.SourceLanguage(profile);
        if (!ContentLanguages.IsProfileLanguage(language)) return Problem(400, $"„{language}“ ist keine Profilsprache.");
        var own = store.Brokers.Where(b => b.UserId == user).ToList();
        var recipients = body.BrokerIds.Count == 0 ? own.Where(b => b.IsActive).ToList() : own.Where(b => body.BrokerIds.Contains(b.Id)).ToList();
        if (recipients.Count < body.BrokerIds.Distinct().Count()) return Problem(404, "Einen der gewählten Vermittler gibt es nicht.");
        var result = new NotifyBrokersResult();
        var now = DateTime.UtcNow;
        foreach (var broker in recipients)
        {
            var attachment = body.Attachment ?? broker.PreferredAttachment;
            string subject, message;
            using (CultureScope.For(language))
            {
                subject = string.IsNullOrWhiteSpace(body.Subject) ? BrokerMessages.DefaultSubject(profile) : body.Subject;
                message = string.IsNullOrWhiteSpace(body.Message) ? BrokerMessages.DefaultBody(profile, attachment) : body.Message;
            }
            var mailable = MailAddress.TryCreate(broker.Email, out _);
            var notification = new BrokerNotification
            {
                Id = store.NextId(), UserId = user, BrokerId = broker.Id, BrokerCompany = broker.Company, BrokerEmail = broker.Email,
                SentAt = now, AvailableFrom = profile.AvailableFrom, Attachment = attachment, Subject = subject, Message = message,
                Success = mailable, Error = mailable ? null : $"„{broker.Email}“ ist keine gültige E-Mail-Adresse."
            };
            if (mailable) broker.LastNotifiedAt = now;
            store.Notifications.Add(notification);
            result.Notifications.Add(notification);
        }
        result.Sent = result.Notifications.Count(n => n.Success);
        result.Failed = result.Notifications.Count - result.Sent;
        store.Log(user, ActivityType.BrokerNotified, http.Platform(), string.Join(", ", recipients.Select(b => b.Company)));
        return Results.Ok(result);
    }
}
