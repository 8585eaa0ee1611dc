/*
 * Attachment choices, written by name; Both's value 3 equals Short (1) plus Long (2).
 */
using System.Text.Json.Serialization;
namespace Fenneria.Domain;

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum AttachmentKind : int
{
    None = 0,
    Short = 1,
    Long = 2,
    Both = 3
}
