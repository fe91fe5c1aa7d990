/*
 * Writes JSON by reflection. Serialize walks the public properties and then the public fields of
 * the runtime type, FormatValue turns each value into JSON text, and EscapeString quotes strings.
 * Collections recurse through FormatValue, but any other nested object falls back to its ToString
 * text as a quoted string, so only the top object's members become keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.Text;

namespace GSTRAPI;

public static class SimpleJsonSerializer
{
    public static string Serialize(object? obj)
    {
        // Handle null
        if (obj == null)
            return "null";

        var type = obj.GetType();
        var properties = type.GetProperties();
        var fields = type.GetFields(); // Include public fields

        var jsonParts = new List<string>();

        // Process properties
        foreach (var prop in properties)
        {
            var value = prop.GetValue(obj);
            // Names are written as declared, and [JsonProperty] and similar attributes are not
            // consulted.
            jsonParts.Add($"\"{prop.Name}\":{FormatValue(value)}");
        }

        // Process public fields
        foreach (var field in fields)
        {
            var value = field.GetValue(obj);
            jsonParts.Add($"\"{field.Name}\":{FormatValue(value)}");
        }

        return $"{{{string.Join(",", jsonParts)}}}";
    }

    /// <summary>
    /// The order of checks matters: string comes before IEnumerable because a string enumerates its
    /// chars. Numbers use invariant culture and are lowercased, so 1E+20 becomes 1e+20.
    /// </summary>
    private static string FormatValue(object? value)
    {
        // Handle null
        if (value == null)
            return "null";

        // Handle strings and booleans
        if (value is string str)
            return EscapeString(str); // Escape quotes, backslashes and control characters
        if (value is bool b)
            return value.ToString().ToLower();

        // Handle arrays and collections
        if (value is IEnumerable enumerable && !(value is string))
        {
            // A dictionary yields KeyValuePair items, which reach the ToString fallback, for
            // example "[a, 1]".
            var items = enumerable.Cast<object>().Select(FormatValue);
            return $"[{string.Join(",", items)}]";
        }

        // Numbers are written in invariant culture
        if (value is sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal)
            return (Convert.ToString(value, CultureInfo.InvariantCulture) ?? "").ToLower();

        // Default fallback to ToString for other types, written as a JSON string
        return EscapeString(Convert.ToString(value, CultureInfo.InvariantCulture) ?? "");
    }

    private static string EscapeString(string s)
    {
        var sb = new StringBuilder("\"");
        foreach (var c in s)
        {
            if (c == '"') sb.Append("\\\"");
            else if (c == '\\') sb.Append("\\\\");
            else if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
            else sb.Append(c);
        }
        return sb.Append('"').ToString();
    }
}
