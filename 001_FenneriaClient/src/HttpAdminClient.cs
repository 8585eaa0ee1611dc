/*
 * Maps each admin operation onto an HTTP call through the shared base helpers. It covers the
 * dashboard, users, skills, categories and the activity feed. Each method only picks a route,
 * builds any query string or request body, and names the response type. Sending requests and
 * reading responses happen in ApiClientBase.
 */
using Fenneria.Domain;
using Fenneria.Domain.Api;
using Fenneria.Domain.Models;

namespace Fenneria.Client;

public sealed class HttpAdminClient : ApiClientBase, IAdminClient
{
    public HttpAdminClient(HttpClient http) : base(http) { }

    public Task<AdminDashboard> GetDashboardAsync(int days, CancellationToken ct = default)
        => GetAsync<AdminDashboard>(Query("api/admin/dashboard", ("days", days)), ct);

    /// <summary>
    /// This method is async and awaits so that the List result can be returned as IReadOnlyList,
    /// since Task&lt;List&lt;T&gt;&gt; does not convert to Task&lt;IReadOnlyList&lt;T&gt;&gt;. The
    /// skill and activity lists use the same pattern.
    /// </summary>
    public async Task<IReadOnlyList<AdminUser>> GetUsersAsync(CancellationToken ct = default)
        => await GetAsync<List<AdminUser>>("api/admin/users", ct).ConfigureAwait(false);

    public Task<CreateUserResult> CreateUserAsync(CreateUserRequest request, CancellationToken ct = default)
        => PostAsync<CreateUserResult>("api/admin/users", request, ct);

    /// <summary>
    /// The route is built from update.Id, so the record in the body and the URL always name the
    /// same user.
    /// </summary>
    public Task<AdminUser> UpdateUserAsync(AdminUserUpdate update, CancellationToken ct = default)
        => PutAsync<AdminUser>(ApiRoutes.AdminUser(update.Id), update, ct);

    public async Task<IReadOnlyList<SkillInfo>> GetSkillsAsync(CancellationToken ct = default)
        => await GetAsync<List<SkillInfo>>("api/admin/skills", ct).ConfigureAwait(false);

    /// <summary>
    /// Saving posts the whole skill to the collection route and returns the skill the server sends
    /// back.
    /// </summary>
    public Task<SkillInfo> SaveSkillAsync(SkillInfo skill, CancellationToken ct = default)
        => PostAsync<SkillInfo>("api/admin/skills", skill, ct);

    /// <summary>
    /// The status is wrapped in SetSkillStatusRequest so that the body is an object rather than a
    /// bare enum value.
    /// </summary>
    public Task<SkillInfo> SetSkillStatusAsync(int skillId, SkillStatus status, CancellationToken ct = default)
        => PutAsync<SkillInfo>(ApiRoutes.AdminSkillStatus(skillId), new SetSkillStatusRequest(status), ct);

    public Task DeleteSkillAsync(int skillId, CancellationToken ct = default)
        => DeleteAsync(ApiRoutes.AdminSkill(skillId), ct);

    public Task<SkillCategory> SaveCategoryAsync(SkillCategory category, CancellationToken ct = default)
        => PostAsync<SkillCategory>("api/admin/categories", category, ct);

    /// <summary>
    /// All five ActivityQuery fields are handed to Query together with their parameter names. The
    /// query string is therefore built from that one object.
    /// </summary>
    public async Task<IReadOnlyList<ActivityItem>> GetActivitiesAsync(ActivityQuery query, CancellationToken ct = default)
        => await GetAsync<List<ActivityItem>>(Query("api/admin/activities",
            ("days", query.Days), ("type", query.Type), ("platform", query.Platform),
            ("userId", query.UserId), ("take", query.Take)), ct).ConfigureAwait(false);
}
