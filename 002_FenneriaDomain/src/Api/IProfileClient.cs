/*
 * Declares asynchronous profile operations that take no user id: home and profile reads, profile
 * and availability saves, adding, updating and removing profile skills, and a file export.
 */
using System.Threading;
using System.Threading.Tasks;
using Fenneria.Domain.Models;

namespace Fenneria.Domain.Api;

public interface IProfileClient
{
    Task<UserHome> GetHomeAsync(CancellationToken ct = default);
    Task<UserProfile> GetProfileAsync(CancellationToken ct = default);
    Task<UserProfile> SaveProfileAsync(UserProfile profile, CancellationToken ct = default);
    Task<AvailabilityInfo> UpdateAvailabilityAsync(AvailabilityInfo availability, CancellationToken ct = default);
    Task<ProfileSkill> AddSkillAsync(AddSkillRequest request, CancellationToken ct = default);
    Task<ProfileSkill> UpdateSkillAsync(ProfileSkill skill, CancellationToken ct = default);
    /// <summary>
    /// Removal is addressed by profileSkillId and returns no value, unlike add and update, which
    /// return the ProfileSkill.
    /// </summary>
    Task RemoveSkillAsync(int profileSkillId, CancellationToken ct = default);
    Task<FileDownload> ExportAsync(ExportOptions options, CancellationToken ct = default);
}
