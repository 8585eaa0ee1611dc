/*
 * Supplies the shared System.Text.Json settings. Configure changes the options it is given: it
 * adds a string enum converter only if none is present, and it stops null or default members from
 * being left out. Options applies this to the Web defaults.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Fenneria.Domain.Api;

public static class FenneriaJson
{
    public static JsonSerializerOptions Configure(JsonSerializerOptions options)
    {
        if (!options.Converters.OfType<JsonStringEnumConverter>().Any())
            options.Converters.Add(new JsonStringEnumConverter());
        options.DefaultIgnoreCondition = JsonIgnoreCondition.Never;
        return options;
    }

    public static readonly JsonSerializerOptions Options =
        Configure(new JsonSerializerOptions(JsonSerializerDefaults.Web));
}
