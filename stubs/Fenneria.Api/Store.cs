// Stand-in for the Fenneria backend server: its data, kept in memory and seeded from seed.json.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Localization;
using Fenneria.Domain.Models;
using Fenneria.Domain.Translation;

namespace Fenneria.Api;

/// <summary>A sign-in account. The password is kept only as a PBKDF2 hash with its salt.</summary>
public sealed class Account
{
    public Guid Id { get; set; }
    public string Email { get; set; } = "";
    public string DisplayName { get; set; } = "";
    public bool IsAdmin { get; set; }
    public bool IsActive { get; set; } = true;
    public string Salt { get; set; } = "";
    public string Hash { get; set; } = "";
    public DateTime CreatedAt { get; set; }
    public DateTime? LastLoginAt { get; set; }

    /// <summary>Every account is a User; admins hold the Admin role on top.</summary>
    public UserInfo Info => new(Id, Email, DisplayName, IsAdmin ? new[] { Roles.Admin, Roles.User } : new[] { Roles.User });
}

/// <summary>One stored translation of a segment, with the hash of the source text it was made for.</summary>
public sealed record TranslatedText(string Text, string SourceHash, bool Manual);

/// <summary>A created language variant of a profile; it exists even while all its segments are missing.</summary>
public sealed class TranslationVariant
{
    public Dictionary<string, TranslatedText> Texts { get; } = [];
    public DateTime UpdatedAt { get; set; }
}

public sealed class Store
{
    private const int Iterations = 100_000;
    private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(8);

    public List<Account> Accounts { get; } = [];
    public Dictionary<Guid, UserProfile> Profiles { get; } = [];
    public List<SkillCategory> Categories { get; } = [];
    public List<Skill> Skills { get; } = [];
    public List<Broker> Brokers { get; } = [];
    public List<BrokerNotification> Notifications { get; } = [];
    public List<ActivityLog> Activities { get; } = [];
    public Dictionary<(Guid User, string Language), TranslationVariant> Translations { get; } = [];
    private readonly Dictionary<string, (Guid User, DateTime ExpiresAt)> tokens = [];
    private int lastId;

    /// <summary>One counter for every int key, so child rows of all profiles never share an id.</summary>
    public int NextId() => ++lastId;

    private sealed record Seed(List<SeedAccount> Accounts, List<SeedCategory> Categories);
    private sealed record SeedAccount(Guid Id, string Email, string FirstName, string LastName, bool IsAdmin, string Salt, string Hash);
    private sealed record SeedCategory(string Name, SkillArea Area, List<string> Skills);

    public static Store Load(string seedPath)
    {
        var options = new JsonSerializerOptions(FenneriaJson.Options) { ReadCommentHandling = JsonCommentHandling.Skip };
        var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), options)!;
        var store = new Store();
        foreach (var a in seed.Accounts)
            store.AddAccount(new Account { Id = a.Id, Email = a.Email, IsAdmin = a.IsAdmin, Salt = a.Salt, Hash = a.Hash }, a.FirstName, a.LastName);
        foreach (var c in seed.Categories)
        {
            var category = new SkillCategory { Id = store.NextId(), Name = c.Name, Area = c.Area, SortOrder = store.Categories.Count + 1 };
            store.Categories.Add(category);
            foreach (var name in c.Skills)
                store.Skills.Add(new Skill { Id = store.NextId(), CategoryId = category.Id, Category = category, Name = name, Status = SkillStatus.Approved, CreatedAt = DateTime.UtcNow });
        }
        return store;
    }

    /// <summary>A new account starts with a profile holding nothing but the name.</summary>
    public Account AddAccount(Account account, string firstName, string lastName)
    {
        account.DisplayName = $"{firstName} {lastName}".Trim();
        account.CreatedAt = DateTime.UtcNow;
        Accounts.Add(account);
        Profiles[account.Id] = new UserProfile
        {
            Id = NextId(), UserId = account.Id, FirstName = firstName, LastName = lastName,
            CreatedAt = account.CreatedAt, UpdatedAt = account.CreatedAt
        };
        return account;
    }

    public static void SetPassword(Account account, string password)
    {
        var salt = RandomNumberGenerator.GetBytes(16);
        account.Salt = Convert.ToBase64String(salt);
        account.Hash = Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32));
    }

    public static bool Verify(Account account, string password) =>
        CryptographicOperations.FixedTimeEquals(
            Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(account.Salt), Iterations, HashAlgorithmName.SHA256, 32),
            Convert.FromBase64String(account.Hash));

    public (string Token, DateTime ExpiresAt) IssueToken(Account account)
    {
        var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        var expires = DateTime.UtcNow.Add(TokenLifetime);
        tokens[token] = (account.Id, expires);
        return (token, expires);
    }

    /// <summary>An unknown or expired token, or one of a deactivated account, signs no one in.</summary>
    public Account? FindByToken(string token) =>
        tokens.TryGetValue(token, out var t) && t.ExpiresAt > DateTime.UtcNow
            ? Accounts.Find(a => a.Id == t.User && a.IsActive) : null;

    public void Log(Guid? user, ActivityType type, AppPlatform platform, string? details) =>
        Activities.Add(new ActivityLog { Id = Activities.Count + 1, UserId = user, Type = type, Platform = platform, Timestamp = DateTime.UtcNow, Details = details });

    /// <summary>The profile's name where it has one, else the account's display name.</summary>
    public string? NameOf(Guid? user)
    {
        if (user is not { } id) return null;
        var name = Profiles.TryGetValue(id, out var p) ? p.FullName : "";
        return name.Length > 0 ? name : Accounts.Find(a => a.Id == id)?.DisplayName;
    }

    public ActivityItem Item(ActivityLog a) => new()
    {
        Id = a.Id, Timestamp = a.Timestamp, Type = a.Type, Platform = a.Platform, UserId = a.UserId, UserName = NameOf(a.UserId), Details = a.Details
    };

    public static bool IsExport(ActivityLog a) => a.Type is ActivityType.ExportLong or ActivityType.ExportShort;
    private static bool IsUpdate(ActivityLog a) => a.Type is ActivityType.ProfileUpdated or ActivityType.AvailabilityUpdated;
    private static bool IsLogin(ActivityLog a) => a.Type == ActivityType.Login && a.UserId is not null;

    public static AvailabilityInfo AvailabilityOf(UserProfile p) => new()
    {
        AvailableFrom = p.AvailableFrom, Percent = p.AvailabilityPercent, Mode = p.WorkMode, Note = p.AvailabilityNote, UpdatedAt = p.AvailabilityUpdatedAt
    };

    public UserHome Home(Account user)
    {
        var p = Profiles[user.Id];
        var mine = Activities.Where(a => a.UserId == user.Id).ToList();
        var exports = mine.Where(IsExport).ToList();
        var notified = mine.Where(a => a.Type == ActivityType.BrokerNotified).ToList();
        var brokers = Brokers.Where(b => b.UserId == user.Id).ToList();
        return new UserHome
        {
            DisplayName = NameOf(user.Id) ?? "",
            Completeness = ProfileCompleteness.Percent(p),
            SkillCount = p.Skills.Count,
            TopSkillCount = p.Skills.Count(s => s.IsTopSkill),
            PendingSkillCount = p.Skills.Count(s => s.Skill?.Status == SkillStatus.Pending),
            ProjectCount = p.Projects.Count,
            BrokerCount = brokers.Count,
            ActiveBrokerCount = brokers.Count(b => b.IsActive),
            ExportCount = exports.Count,
            LastExportAt = exports.LastOrDefault()?.Timestamp,
            NotificationCount = notified.Count,
            LastNotificationAt = notified.LastOrDefault()?.Timestamp,
            ProfileUpdatedAt = p.UpdatedAt,
            MissingItems = ProfileCompleteness.Missing(p),
            Availability = AvailabilityOf(p),
            RecentActivities = mine.OrderByDescending(a => a.Id).Take(10).Select(Item).ToList()
        };
    }

    public AdminUser AdminUser(Account a)
    {
        var p = Profiles[a.Id];
        return new AdminUser
        {
            Id = a.Id, Email = a.Email, DisplayName = a.DisplayName, IsAdmin = a.IsAdmin, IsActive = a.IsActive,
            CreatedAt = a.CreatedAt, LastLoginAt = a.LastLoginAt, Completeness = ProfileCompleteness.Percent(p),
            AvailableFrom = p.AvailableFrom, SkillCount = p.Skills.Count, ProjectCount = p.Projects.Count,
            BrokerCount = Brokers.Count(b => b.UserId == a.Id), ExportCount = Activities.Count(x => x.UserId == a.Id && IsExport(x))
        };
    }

    public SkillInfo Info(Skill s) => new()
    {
        Id = s.Id, CategoryId = s.CategoryId, Name = s.Name, CategoryName = s.Category?.Name ?? "", Area = s.Category?.Area ?? default,
        Status = s.Status, UsageCount = Profiles.Values.Count(p => p.Skills.Any(x => x.SkillId == s.Id)),
        CreatedBy = NameOf(s.CreatedByUserId), CreatedAt = s.CreatedAt
    };

    /// <summary>The configured language, else a confident guess from the texts, else German.</summary>
    public static string SourceLanguage(UserProfile p)
    {
        if (p.Language is { } configured) return configured;
        var detected = LanguageDetector.Detect(ProfileSegments.Sample(ProfileSegments.Extract(p)));
        return detected.IsConfident ? detected.Language : ContentLanguages.German;
    }

    /// <summary>The profile in a created language variant; null if that variant does not exist.</summary>
    public UserProfile? Translated(Guid user, string language)
    {
        var p = Profiles[user];
        if (language == SourceLanguage(p)) return p;
        return Translations.TryGetValue((user, language), out var variant)
            ? ProfileSegments.Apply(p, variant.Texts.ToDictionary(t => t.Key, t => t.Value.Text)) : null;
    }

    /// <summary>Every figure is counted from the stored data: the last <paramref name="days"/> days against the days before.</summary>
    public AdminDashboard Dashboard(int days)
    {
        var now = DateTime.UtcNow;
        var from = now.AddDays(-days);
        var before = from.AddDays(-days);
        bool InPeriod(DateTime t) => t > from && t <= now;
        bool InPrevious(DateTime t) => t > before && t <= from;
        var period = Activities.Where(a => InPeriod(a.Timestamp)).ToList();
        var previous = Activities.Where(a => InPrevious(a.Timestamp)).ToList();
        var profiles = Accounts.Select(a => Profiles[a.Id]).ToList();
        var completeness = profiles.Select(ProfileCompleteness.Percent).ToList();
        var used = profiles.SelectMany(p => p.Skills).Where(s => s.Skill is not null).ToList();
        var today = DateOnly.FromDateTime(DateTime.Today);
        var firstDay = DateOnly.FromDateTime(now).AddDays(1 - days);
        var month = new DateOnly(today.Year, today.Month, 1);
        return new AdminDashboard
        {
            Days = days,
            GeneratedAt = now,
            TotalUsers = Accounts.Count,
            AdminCount = Accounts.Count(a => a.IsAdmin),
            ActiveUsers = period.Where(a => a.UserId is not null).Select(a => a.UserId).Distinct().Count(),
            ActiveUsersPrevious = previous.Where(a => a.UserId is not null).Select(a => a.UserId).Distinct().Count(),
            NewUsers = Accounts.Count(a => InPeriod(a.CreatedAt)),
            NewUsersPrevious = Accounts.Count(a => InPrevious(a.CreatedAt)),
            Logins = period.Count(IsLogin),
            LoginsPrevious = previous.Count(IsLogin),
            Exports = period.Count(IsExport),
            ExportsPrevious = previous.Count(IsExport),
            ExportsLong = period.Count(a => a.Type == ActivityType.ExportLong),
            ExportsShort = period.Count(a => a.Type == ActivityType.ExportShort),
            NotificationsSent = Notifications.Count(n => n.Success && InPeriod(n.SentAt)),
            NotificationsPrevious = Notifications.Count(n => n.Success && InPrevious(n.SentAt)),
            NotificationsFailed = Notifications.Count(n => !n.Success && InPeriod(n.SentAt)),
            ProfileUpdates = period.Count(IsUpdate),
            ProfileUpdatesPrevious = previous.Count(IsUpdate),
            AverageCompleteness = completeness.Count == 0 ? 0 : Math.Round(completeness.Average(), 1),
            // The same buckets as the availability badge: from today, within 30 days, later, not set.
            AvailableNow = profiles.Count(p => p.AvailableFrom <= today),
            AvailableSoon = profiles.Count(p => p.AvailableFrom > today && p.AvailableFrom <= today.AddDays(30)),
            AvailableLater = profiles.Count(p => p.AvailableFrom > today.AddDays(30)),
            AvailabilityUnknown = profiles.Count(p => p.AvailableFrom is null),
            CatalogSkills = Skills.Count(s => s.Status == SkillStatus.Approved),
            PendingSkills = Skills.Count(s => s.Status == SkillStatus.Pending),
            TotalBrokers = Brokers.Count,
            TotalProjects = profiles.Sum(p => p.Projects.Count),
            ActivityByDay = Enumerable.Range(0, days).Select(i => firstDay.AddDays(i)).Select(d =>
            {
                var day = period.Where(a => DateOnly.FromDateTime(a.Timestamp) == d).ToList();
                return new DailyActivity
                {
                    Date = d, Logins = day.Count(IsLogin), Exports = day.Count(IsExport), Updates = day.Count(IsUpdate),
                    Notifications = day.Count(a => a.Type == ActivityType.BrokerNotified)
                };
            }).ToList(),
            // Names are display text in the request's language; the UI shows them as they come.
            PlatformUsage = period.GroupBy(a => a.Platform).OrderByDescending(g => g.Count())
                .Select(g => new NamedValue(g.Key.ToDisplay(), g.Count())).ToList(),
            TopSkills = used.GroupBy(s => s.Skill!.Name).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).Take(10)
                .Select(g => new NamedValue(g.Key, g.Count())).ToList(),
            SkillAreas = used.Where(s => s.Skill!.Category is not null).GroupBy(s => s.Skill!.Category!.Area).OrderBy(g => g.Key)
                .Select(g => new NamedValue(g.Key.ToDisplay(), g.Count())).ToList(),
            CompletenessDistribution = new[] { (0, 24), (25, 49), (50, 74), (75, 100) }
                .Select(b => new NamedValue($"{b.Item1}–{b.Item2} %", completeness.Count(c => c >= b.Item1 && c <= b.Item2))).ToList(),
            // How many consultants are available by the end of each of the next six months.
            AvailabilityForecast = Enumerable.Range(0, 6).Select(i => month.AddMonths(i))
                .Select(m => new NamedValue(m.ToString("MMM yyyy", CultureInfo.CurrentCulture), profiles.Count(p => p.AvailableFrom < m.AddMonths(1)))).ToList(),
            ActivityByWeekday = Enumerable.Range(1, 7).Select(i => (DayOfWeek)(i % 7))
                .Select(d => new NamedValue(CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(d), period.Count(a => a.Timestamp.DayOfWeek == d))).ToList(),
            ActivityByHour = Enumerable.Range(0, 24)
                .Select(h => new NamedValue(h.ToString("00", CultureInfo.InvariantCulture), period.Count(a => a.Timestamp.Hour == h))).ToList(),
            TopUsers = period.Where(a => a.UserId is not null).GroupBy(a => a.UserId).OrderByDescending(g => g.Count()).Take(5)
                .Select(g => new NamedValue(NameOf(g.Key) ?? "", g.Count())).ToList(),
            RecentActivities = Activities.OrderByDescending(a => a.Id).Take(10).Select(Item).ToList()
        };
    }
}
