/*
 * Declares the asynchronous admin operations: a dashboard read for a number of days, user listing,
 * creation and update, skill and category maintenance, and an activity query. Every method returns
 * a Task and takes an optional CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Fenneria.Domain.Models;

namespace Fenneria.Domain.Api;

public interface IAdminClient
{
    Task<AdminDashboard> GetDashboardAsync(int days, CancellationToken ct = default);

    Task<IReadOnlyList<AdminUser>> GetUsersAsync(CancellationToken ct = default);
    Task<CreateUserResult> CreateUserAsync(CreateUserRequest request, CancellationToken ct = default);
    Task<AdminUser> UpdateUserAsync(AdminUserUpdate update, CancellationToken ct = default);

    Task<IReadOnlyList<SkillInfo>> GetSkillsAsync(CancellationToken ct = default);
    /// <summary>
    /// SaveSkillAsync and SaveCategoryAsync take and return the same model type, while status
    /// changes and deletes are addressed by skillId alone.
    /// </summary>
    Task<SkillInfo> SaveSkillAsync(SkillInfo skill, CancellationToken ct = default);
    Task<SkillInfo> SetSkillStatusAsync(int skillId, SkillStatus status, CancellationToken ct = default);
    Task DeleteSkillAsync(int skillId, CancellationToken ct = default);
    Task<SkillCategory> SaveCategoryAsync(SkillCategory category, CancellationToken ct = default);

    Task<IReadOnlyList<ActivityItem>> GetActivitiesAsync(ActivityQuery query, CancellationToken ct = default);
}
