using Fenneria.Domain.Api;
using Fenneria.Domain.Models;

namespace Fenneria.Client;

/// <summary>
/// Read-only catalog calls; failures arrive as an ApiException.
/// </summary>
public sealed class HttpSkillCatalogClient : ApiClientBase, ISkillCatalogClient
{
    public HttpSkillCatalogClient(HttpClient http) : base(http) { }

    /// <summary>
    /// Awaited to expose the lists as IReadOnlyList.
    /// </summary>
    public async Task<IReadOnlyList<SkillCategory>> GetCategoriesAsync(CancellationToken ct = default)
        => await GetAsync<List<SkillCategory>>(ApiRoutes.CatalogCategories, ct).ConfigureAwait(false);

    /// <summary>
    /// Read as a List and then exposed as IReadOnlyList.
    /// </summary>
    public async Task<IReadOnlyList<Skill>> GetSkillsAsync(CancellationToken ct = default)
        => await GetAsync<List<Skill>>(ApiRoutes.CatalogSkills, ct).ConfigureAwait(false);
}
