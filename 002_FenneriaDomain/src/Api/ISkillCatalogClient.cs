/*
 * Declares two asynchronous read-only calls that list skill categories and skills, each with an
 * optional cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Fenneria.Domain.Models;

namespace Fenneria.Domain.Api;

public interface ISkillCatalogClient
{
    Task<IReadOnlyList<SkillCategory>> GetCategoriesAsync(CancellationToken ct = default);
    Task<IReadOnlyList<Skill>> GetSkillsAsync(CancellationToken ct = default);
}
