/*
 * Sections of a list, serialized by name; numbering starts at 1, so 0 names none.
 */
using System.Text.Json.Serialization;
namespace Fenneria.Domain;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ListSection
{
    AiTechnology = 1,
    DevTechnology = 2,
    Services = 3,
    FurtherKnowledge = 4,
    Industries = 5
}
