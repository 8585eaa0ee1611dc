using Fenneria.Domain.Api;
using Fenneria.Domain.Models;

namespace Fenneria.Client;

/// <summary>
/// Maps IProfileClient onto the API routes; every failure arrives as an ApiException.
/// </summary>
public sealed class HttpProfileClient : ApiClientBase, IProfileClient
{
    public HttpProfileClient(HttpClient http) : base(http) { }

    public Task<UserHome> GetHomeAsync(CancellationToken ct = default)
        => GetAsync<UserHome>(ApiRoutes.Home, ct);

    public Task<UserProfile> GetProfileAsync(CancellationToken ct = default)
        => GetAsync<UserProfile>(ApiRoutes.Profile, ct);

    /// <summary>
    /// Returns the server's answer, not the object passed in.
    /// </summary>
    public Task<UserProfile> SaveProfileAsync(UserProfile profile, CancellationToken ct = default)
        => PutAsync<UserProfile>(ApiRoutes.Profile, profile, ct);

    public Task<AvailabilityInfo> UpdateAvailabilityAsync(AvailabilityInfo availability, CancellationToken ct = default)
        => PutAsync<AvailabilityInfo>(ApiRoutes.Availability, availability, ct);

    public Task<ProfileSkill> AddSkillAsync(AddSkillRequest request, CancellationToken ct = default)
        => PostAsync<ProfileSkill>(ApiRoutes.Skills, request, ct);

    /// <summary>
    /// The route id comes from skill.Id, the profile skill, not the catalog skill.
    /// </summary>
    public Task<ProfileSkill> UpdateSkillAsync(ProfileSkill skill, CancellationToken ct = default)
        => PutAsync<ProfileSkill>(ApiRoutes.Skill(skill.Id), skill, ct);

    /// <summary>
    /// Takes the profile skill id, as UpdateSkillAsync does.
    /// </summary>
    public Task RemoveSkillAsync(int profileSkillId, CancellationToken ct = default)
        => DeleteAsync(ApiRoutes.Skill(profileSkillId), ct);

    /// <summary>
    /// The export arrives as a FileDownload object in JSON, not as a raw file stream.
    /// </summary>
    public Task<FileDownload> ExportAsync(ExportOptions options, CancellationToken ct = default)
        => PostAsync<FileDownload>(ApiRoutes.Export, options, ct);
}
