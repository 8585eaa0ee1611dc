// Stand-in for the Fenneria backend server: host set-up, sign-in, access rules, version, downloads and health.
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Versioning;
using Microsoft.AspNetCore.StaticFiles;

namespace Fenneria.Api;

public static class ApiServer
{
    /// <summary>
    /// Configures the server and maps every route the client calls. Settings and seed are read from beside the
    /// assembly, so the server starts the same from `dotnet run` and inside a test.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Services.ConfigureHttpJsonOptions(o => FenneriaJson.Configure(o.SerializerOptions));
        builder.Services.AddProblemDetails();
        builder.Services.AddSingleton(_ => Store.Load(Path.Combine(builder.Environment.ContentRootPath, "seed.json")));
        var app = builder.Build();

        // Texts the server writes (missing items, chart names) follow Accept-Language; without one they are German.
        app.UseRequestLocalization("de", "en", "es");
        // Errors the framework answers itself (unreadable body, unknown route) come as problem+json too.
        app.UseStatusCodePages();
        // The store is plain lists, so requests take turns; a stand-in needs no concurrency.
        var gate = new SemaphoreSlim(1, 1);
        app.Use(async (context, next) =>
        {
            await gate.WaitAsync();
            try { await next(context); } finally { gate.Release(); }
        });

        app.MapPost(ApiRoutes.Login, Login);
        var user = app.MapGroup("").AddEndpointFilter(Require(Roles.User));
        var admin = app.MapGroup("").AddEndpointFilter(Require(Roles.Admin));
        user.MapGet(ApiRoutes.Me, (HttpContext http) => http.Caller().Info);
        ProfileRoutes.Map(user);
        TranslationRoutes.Map(user);
        BrokerRoutes.Map(user);
        AdminRoutes.Map(admin);

        var downloads = Path.Combine(builder.Environment.ContentRootPath, app.Configuration["DownloadsPath"] ?? "downloads");
        app.MapGet(ApiRoutes.Version, (HttpRequest request) => Versions(request, app.Configuration, downloads));
        app.MapGet(ApiRoutes.Downloads + "/{file}", (string file) =>
        {
            var path = Path.Combine(downloads, Path.GetFileName(file));
            if (!File.Exists(path)) return Problem(404, "Diese Datei gibt es nicht.");
            return Results.File(path, new FileExtensionContentTypeProvider().TryGetContentType(path, out var type) ? type : "application/octet-stream", Path.GetFileName(path));
        });
        app.MapGet(ApiRoutes.Health, () => Results.Text("Healthy"));
        return app;
    }

    public static IResult Problem(int status, string detail) => Results.Problem(detail: detail, statusCode: status);

    /// <summary>The account the bearer token belongs to; set by <see cref="Require"/>.</summary>
    public static Account Caller(this HttpContext http) => (Account)http.Items[typeof(Account)]!;

    /// <summary>A missing header means Web, an unknown one Other.</summary>
    public static AppPlatform Platform(this HttpContext http)
    {
        var header = http.Request.Headers[ApiRoutes.PlatformHeader].ToString();
        return header.Length == 0 ? AppPlatform.Web : Name<AppPlatform>(header) ?? AppPlatform.Other;
    }

    /// <summary>An enum member by its name in any case; numbers and unknown names give null.</summary>
    public static T? Name<T>(string value) where T : struct, Enum =>
        Enum.GetNames<T>().FirstOrDefault(n => n.Equals(value.Trim(), StringComparison.OrdinalIgnoreCase)) is { } name ? Enum.Parse<T>(name) : null;

    /// <summary>401 without a live token, 403 when the account lacks the role.</summary>
    private static Func<EndpointFilterInvocationContext, EndpointFilterDelegate, ValueTask<object?>> Require(string role) => async (context, next) =>
    {
        var http = context.HttpContext;
        var header = http.Request.Headers.Authorization.ToString();
        var account = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
            ? http.RequestServices.GetRequiredService<Store>().FindByToken(header[7..].Trim()) : null;
        if (account is null) return Problem(401, "Bitte melden Sie sich an.");
        if (!account.Info.Roles.Contains(role)) return Problem(403, "Dafür fehlt Ihnen die Berechtigung.");
        http.Items[typeof(Account)] = account;
        return await next(context);
    };

    private static IResult Login(HttpContext http, Store store, LoginRequest body)
    {
        var account = store.Accounts.Find(a => a.Email.Equals((body.Email ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        var error = account is null || !Store.Verify(account, body.Password ?? "") ? "E-Mail-Adresse oder Passwort ist falsch."
            : !account.IsActive ? "Dieses Konto ist deaktiviert." : null;
        if (error is not null)
        {
            store.Log(null, ActivityType.Login, http.Platform(), error);
            return Problem(401, error);
        }
        account!.LastLoginAt = DateTime.UtcNow;
        store.Log(account.Id, ActivityType.Login, http.Platform(), null);
        var (token, expiresAt) = store.IssueToken(account);
        return Results.Ok(new LoginResponse(token, expiresAt, account.Info));
    }

    /// <summary>
    /// One release per platform from the settings. The download address is absolute, built on the address this
    /// request came in on, because the app opens it outside its own origin.
    /// </summary>
    private static VersionResponse Versions(HttpRequest request, IConfiguration config, string downloads)
    {
        AppRelease? Release(string platform)
        {
            var section = config.GetSection($"Releases:{platform}");
            if (!section.Exists()) return null;
            var file = section["File"];
            if (string.IsNullOrEmpty(file)) return new AppRelease(section["Version"] ?? "", section.GetValue<int>("Build"));
            var path = Path.Combine(downloads, file);
            return new AppRelease(section["Version"] ?? "", section.GetValue<int>("Build"),
                $"{request.Scheme}://{request.Host}{request.PathBase}/{ApiRoutes.Downloads}/{Uri.EscapeDataString(file)}",
                File.Exists(path) ? new FileInfo(path).Length : null);
        }
        return new VersionResponse(Release("Web"), Release("Windows"), Release("Android"));
    }
}
