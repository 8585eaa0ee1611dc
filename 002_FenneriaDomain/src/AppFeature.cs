/*
 * Enumerates app areas, serialized to JSON by name, with values running without gaps from Home at
 * 0 to Settings at 11.
 */
using System.Text.Json.Serialization;
namespace Fenneria.Domain;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum AppFeature
{
    Home = 0,
    Availability = 1,
    Skills = 2,
    NotifyBrokers = 3,
    Export = 4,
    ProfileEditor = 5,
    Projects = 6,
    BrokerManagement = 7,
    ExportPreview = 8,
    Admin = 9,
    Translation = 10,
    Settings = 11
}
