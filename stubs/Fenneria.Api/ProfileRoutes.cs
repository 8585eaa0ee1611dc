// Stand-in for the Fenneria backend server: the caller's home, profile, availability, skills, catalogue and export.
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Formatting;
using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;
using static Fenneria.Api.ApiServer;

namespace Fenneria.Api;

public static class ProfileRoutes
{
    public static void Map(IEndpointRouteBuilder routes)
    {
        routes.MapGet(ApiRoutes.Home, (HttpContext http, Store store) => store.Home(http.Caller()));
        routes.MapGet(ApiRoutes.Profile, (HttpContext http, Store store) => store.Profiles[http.Caller().Id]);
        routes.MapPut(ApiRoutes.Profile, SaveProfile);
        routes.MapPut(ApiRoutes.Availability, (HttpContext http, Store store, AvailabilityInfo body) =>
        {
            if (body.Percent is < 0 or > 100) return Problem(400, "Die Auslastung muss zwischen 0 und 100 % liegen.");
            var p = store.Profiles[http.Caller().Id];
            p.AvailableFrom = body.AvailableFrom;
            p.AvailabilityPercent = body.Percent;
            p.WorkMode = body.Mode;
            p.AvailabilityNote = body.Note;
            p.AvailabilityUpdatedAt = DateTime.UtcNow;
            store.Log(p.UserId, ActivityType.AvailabilityUpdated, http.Platform(), ProfileFormat.Date(p.AvailableFrom));
            return Results.Ok(Store.AvailabilityOf(p));
        });
        routes.MapPost(ApiRoutes.Skills, AddSkill);
        routes.MapPut(ApiRoutes.Skills + "/{id:int}", (HttpContext http, Store store, int id, ProfileSkill body) =>
        {
            var skill = store.Profiles[http.Caller().Id].Skills.Find(s => s.Id == id);
            if (skill is null) return Problem(404, "Diesen Skill gibt es in Ihrem Profil nicht.");
            if (body.Level is < 1 or > 5) return Problem(400, "Die Stufe muss zwischen 1 und 5 liegen.");
            skill.Level = body.Level;
            skill.IsTopSkill = body.IsTopSkill;
            skill.Note = body.Note;
            skill.SortOrder = body.SortOrder;
            return Results.Ok(skill);
        });
        routes.MapDelete(ApiRoutes.Skills + "/{id:int}", (HttpContext http, Store store, int id) =>
            store.Profiles[http.Caller().Id].Skills.RemoveAll(s => s.Id == id) > 0
                ? Results.NoContent() : Problem(404, "Diesen Skill gibt es in Ihrem Profil nicht."));
        routes.MapPost(ApiRoutes.Export, Export);
        routes.MapGet(ApiRoutes.CatalogCategories, (Store store) => store.Categories.OrderBy(c => c.SortOrder).ToList());
        // Approved skills for everyone, plus the caller's own proposals still waiting for review.
        routes.MapGet(ApiRoutes.CatalogSkills, (HttpContext http, Store store) => store.Skills
            .Where(s => s.Status == SkillStatus.Approved || (s.Status == SkillStatus.Pending && s.CreatedByUserId == http.Caller().Id))
            .OrderBy(s => s.Name).ToList());
    }

    /// <summary>
    /// Keeps what other routes own (ids, skills, source language, availability) and gives new child rows
    /// their ids, because translations are keyed by them.
    /// </summary>
    private static IResult SaveProfile(HttpContext http, Store store, UserProfile body)
    {
        if (string.IsNullOrWhiteSpace(body.FirstName) || string.IsNullOrWhiteSpace(body.LastName))
            return Problem(400, "Bitte geben Sie Vor- und Nachnamen an.");
        var old = store.Profiles[http.Caller().Id];
        body.Id = old.Id;
        body.UserId = old.UserId;
        body.CreatedAt = old.CreatedAt;
        body.Language = old.Language;
        body.Skills = old.Skills;
        body.AvailableFrom = old.AvailableFrom;
        body.AvailabilityPercent = old.AvailabilityPercent;
        body.WorkMode = old.WorkMode;
        body.AvailabilityNote = old.AvailabilityNote;
        body.AvailabilityUpdatedAt = old.AvailabilityUpdatedAt;
        body.UpdatedAt = DateTime.UtcNow;
        foreach (var x in body.KeyFacts) { if (x.Id == 0) x.Id = store.NextId(); x.ProfileId = body.Id; }
        foreach (var x in body.CoreCompetences) { if (x.Id == 0) x.Id = store.NextId(); x.ProfileId = body.Id; }
        foreach (var x in body.CareerEntries) { if (x.Id == 0) x.Id = store.NextId(); x.ProfileId = body.Id; }
        foreach (var x in body.Educations) { if (x.Id == 0) x.Id = store.NextId(); x.ProfileId = body.Id; }
        foreach (var x in body.Certifications) { if (x.Id == 0) x.Id = store.NextId(); x.ProfileId = body.Id; }
        foreach (var x in body.Languages) { if (x.Id == 0) x.Id = store.NextId(); x.ProfileId = body.Id; }
        foreach (var x in body.ListGroups) { if (x.Id == 0) x.Id = store.NextId(); x.ProfileId = body.Id; }
        foreach (var x in body.Projects) { if (x.Id == 0) x.Id = store.NextId(); x.ProfileId = body.Id; }
        store.Profiles[body.UserId] = body;
        store.Log(body.UserId, ActivityType.ProfileUpdated, http.Platform(), null);
        return Results.Ok(body);
    }

    /// <summary>A catalogue skill by id, or a new name that becomes a catalogue proposal awaiting review.</summary>
    private static IResult AddSkill(HttpContext http, Store store, AddSkillRequest body)
    {
        var user = http.Caller();
        var p = store.Profiles[user.Id];
        if (body.Level is < 1 or > 5) return Problem(400, "Die Stufe muss zwischen 1 und 5 liegen.");
        var type = ActivityType.SkillAdded;
        Skill? skill;
        if (body.SkillId is { } skillId)
        {
            skill = store.Skills.Find(s => s.Id == skillId);
            if (skill is null) return Problem(404, "Diesen Skill gibt es im Katalog nicht.");
        }
        else if (!string.IsNullOrWhiteSpace(body.NewSkillName))
        {
            var name = body.NewSkillName.Trim();
            skill = store.Skills.Find(s => s.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (skill is null)
            {
                var category = store.Categories.Find(c => c.Id == body.CategoryId);
                if (category is null) return Problem(400, "Bitte wählen Sie eine Kategorie für den neuen Skill.");
                skill = new Skill
                {
                    Id = store.NextId(), CategoryId = category.Id, Category = category, Name = name,
                    Status = SkillStatus.Pending, CreatedByUserId = user.Id, CreatedAt = DateTime.UtcNow
                };
                store.Skills.Add(skill);
                type = ActivityType.SkillProposed;
            }
        }
        else return Problem(400, "Bitte wählen Sie einen Skill oder geben Sie einen neuen Namen ein.");
        if (p.Skills.Any(s => s.SkillId == skill.Id)) return Problem(409, $"„{skill.Name}“ ist schon in Ihrem Profil.");
        var added = new ProfileSkill
        {
            Id = store.NextId(), ProfileId = p.Id, SkillId = skill.Id, Skill = skill, Level = body.Level,
            IsTopSkill = body.IsTopSkill, Note = body.Note, SortOrder = p.Skills.Count
        };
        p.Skills.Add(added);
        store.Log(user.Id, type, http.Platform(), skill.Name);
        return Results.Ok(added);
    }

    /// <summary>
    /// A PDF of the stored profile, or of its translation when another language is asked for, written in that
    /// language's culture.
    /// </summary>
    private static IResult Export(HttpContext http, Store store, ExportOptions options)
    {
        var user = http.Caller();
        if (!Enum.IsDefined(options.Kind)) return Problem(400, "Unbekannte Exportart.");
        var language = options.Language ?? Store.SourceLanguage(store.Profiles[user.Id]);
        if (!ContentLanguages.IsProfileLanguage(language)) return Problem(400, $"„{language}“ ist keine Profilsprache.");
        var profile = store.Translated(user.Id, language);
        if (profile is null) return Problem(404, $"Für „{language}“ gibt es noch keine Übersetzung.");
        var today = DateOnly.FromDateTime(DateTime.Today);
        string fileName;
        List<PdfLine> lines;
        using (CultureScope.For(language))
        {
            fileName = ProfileFormat.ExportFileName(profile, options.Kind, today);
            lines = ProfileDocument.Lines(profile, options, today);
        }
        store.Log(user.Id, options.Kind == ProfileExportKind.Short ? ActivityType.ExportShort : ActivityType.ExportLong, http.Platform(), fileName);
        return Results.Ok(new FileDownload { FileName = fileName, ContentType = "application/pdf", Content = Pdf.Write(lines) });
    }
}
