// Stand-in for the Fenneria backend server: the admin area (dashboard, users, skill catalogue, activities).
using System.Net.Mail;
using System.Security.Cryptography;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Models;
using static Fenneria.Api.ApiServer;

namespace Fenneria.Api;

public static class AdminRoutes
{
    public static void Map(IEndpointRouteBuilder routes)
    {
        routes.MapGet(ApiRoutes.AdminDashboard, (Store store, int? days) =>
            days is < 1 ? Problem(400, "Der Zeitraum muss mindestens einen Tag umfassen.") : Results.Ok(store.Dashboard(days ?? 30)));
        routes.MapGet(ApiRoutes.AdminUsers, (Store store) => store.Accounts.OrderBy(a => a.DisplayName).Select(store.AdminUser).ToList());
        routes.MapPost(ApiRoutes.AdminUsers, CreateUser);
        routes.MapPut(ApiRoutes.AdminUsers + "/{id:guid}", (HttpContext http, Store store, Guid id, AdminUserUpdate body) =>
        {
            var account = store.Accounts.Find(a => a.Id == id);
            if (account is null) return Problem(404, "Diesen Benutzer gibt es nicht.");
            if (string.IsNullOrWhiteSpace(body.DisplayName)) return Problem(400, "Bitte geben Sie einen Namen an.");
            account.DisplayName = body.DisplayName.Trim();
            account.IsAdmin = body.IsAdmin;
            account.IsActive = body.IsActive;
            store.Log(http.Caller().Id, ActivityType.UserManaged, http.Platform(), account.Email);
            return Results.Ok(store.AdminUser(account));
        });

        routes.MapGet(ApiRoutes.AdminSkills, (Store store) => store.Skills.OrderBy(s => s.Name).Select(store.Info).ToList());
        routes.MapPost(ApiRoutes.AdminSkills, (Store store, SkillInfo body) =>
        {
            var category = store.Categories.Find(c => c.Id == body.CategoryId);
            if (category is null) return Problem(400, "Bitte wählen Sie eine Kategorie.");
            if (string.IsNullOrWhiteSpace(body.Name)) return Problem(400, "Bitte geben Sie einen Namen an.");
            if (!Enum.IsDefined(body.Status)) return Problem(400, "Unbekannter Status.");
            var skill = body.Id == 0 ? null : store.Skills.Find(s => s.Id == body.Id);
            if (body.Id != 0 && skill is null) return Problem(404, "Diesen Skill gibt es nicht.");
            if (store.Skills.Any(s => s != skill && s.Name.Equals(body.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
                return Problem(409, $"„{body.Name.Trim()}“ gibt es schon im Katalog.");
            if (skill is null) store.Skills.Add(skill = new Skill { Id = store.NextId(), CreatedAt = DateTime.UtcNow });
            skill.Name = body.Name.Trim();
            skill.CategoryId = category.Id;
            skill.Category = category;
            skill.Status = body.Status;
            return Results.Ok(store.Info(skill));
        });
        routes.MapPut(ApiRoutes.AdminSkills + "/{id:int}/status", (HttpContext http, Store store, int id, SetSkillStatusRequest body) =>
        {
            var skill = store.Skills.Find(s => s.Id == id);
            if (skill is null) return Problem(404, "Diesen Skill gibt es nicht.");
            if (!Enum.IsDefined(body.Status)) return Problem(400, "Unbekannter Status.");
            skill.Status = body.Status;
            store.Log(http.Caller().Id, ActivityType.SkillReviewed, http.Platform(), $"{skill.Name}: {body.Status}");
            return Results.Ok(store.Info(skill));
        });
        // A deleted catalogue skill also leaves every profile that had it.
        routes.MapDelete(ApiRoutes.AdminSkills + "/{id:int}", (Store store, int id) =>
        {
            if (store.Skills.RemoveAll(s => s.Id == id) == 0) return Problem(404, "Diesen Skill gibt es nicht.");
            foreach (var p in store.Profiles.Values) p.Skills.RemoveAll(s => s.SkillId == id);
            return Results.NoContent();
        });
        routes.MapPost(ApiRoutes.AdminCategories, (Store store, SkillCategory body) =>
        {
            if (string.IsNullOrWhiteSpace(body.Name)) return Problem(400, "Bitte geben Sie einen Namen an.");
            if (!Enum.IsDefined(body.Area)) return Problem(400, "Bitte wählen Sie einen Bereich.");
            var category = body.Id == 0 ? null : store.Categories.Find(c => c.Id == body.Id);
            if (body.Id != 0 && category is null) return Problem(404, "Diese Kategorie gibt es nicht.");
            if (category is null) store.Categories.Add(category = new SkillCategory { Id = store.NextId() });
            category.Name = body.Name.Trim();
            category.Area = body.Area;
            category.SortOrder = body.SortOrder != 0 ? body.SortOrder : store.Categories.Max(c => c.SortOrder) + 1;
            return Results.Ok(category);
        });

        routes.MapGet(ApiRoutes.AdminActivities, (Store store, int? days, string? type, string? platform, Guid? userId, int? take) =>
        {
            ActivityType? t = type is null ? null : Name<ActivityType>(type);
            AppPlatform? pl = platform is null ? null : Name<AppPlatform>(platform);
            if (type is not null && t is null || platform is not null && pl is null) return Problem(400, "Unbekannter Filterwert.");
            var from = DateTime.UtcNow.AddDays(-(days ?? 30));
            return Results.Ok(store.Activities
                .Where(a => a.Timestamp > from && (t is null || a.Type == t) && (pl is null || a.Platform == pl) && (userId is null || a.UserId == userId))
                .OrderByDescending(a => a.Id).Take(take ?? 500).Select(store.Item).ToList());
        });
    }

    /// <summary>Without a password one is generated and returned once, for the admin to pass on.</summary>
    private static IResult CreateUser(HttpContext http, Store store, CreateUserRequest body)
    {
        if (string.IsNullOrWhiteSpace(body.Email) || string.IsNullOrWhiteSpace(body.FirstName) || string.IsNullOrWhiteSpace(body.LastName))
            return Problem(400, "Bitte geben Sie E-Mail-Adresse, Vor- und Nachnamen an.");
        var email = body.Email.Trim();
        if (!MailAddress.TryCreate(email, out _)) return Problem(400, "Bitte geben Sie eine gültige E-Mail-Adresse an.");
        if (store.Accounts.Any(a => a.Email.Equals(email, StringComparison.OrdinalIgnoreCase)))
            return Problem(409, $"Ein Benutzer mit „{email}“ existiert bereits.");
        var generated = string.IsNullOrWhiteSpace(body.Password)
            ? RandomNumberGenerator.GetString("abcdefghijkmnpqrstuvwxyzABCDEFGHJKLMNPQRSTUVWXYZ23456789", 12) : null;
        var account = new Account { Id = Guid.NewGuid(), Email = email, IsAdmin = body.IsAdmin };
        Store.SetPassword(account, generated ?? body.Password!);
        store.AddAccount(account, body.FirstName.Trim(), body.LastName.Trim());
        store.Log(http.Caller().Id, ActivityType.UserManaged, http.Platform(), email);
        return Results.Ok(new CreateUserResult { User = store.AdminUser(account), GeneratedPassword = generated });
    }
}
