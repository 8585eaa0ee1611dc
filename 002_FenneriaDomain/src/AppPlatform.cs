/*
 * Client platforms, serialized by name; Other is 9, leaving 5 through 8 unused.
 */
using System.Text.Json.Serialization;
namespace Fenneria.Domain;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum AppPlatform
{
    Web = 0,
    Windows = 1,
    Android = 2,
    iOS = 3,
    MacCatalyst = 4,
    Other = 9
}
