using Newtonsoft.Json;
using System;
using System.Linq;

namespace FENRATRA.Weather.Models
{
    /// <summary>
    /// Konverter für Enum-Typen um evtl. abweichende Werte zu tolerieren
    /// </summary>
    /// <remarks>
    /// Unterstützt eine case-insensitive Suche per String sowie numerische Werte. Außerdem wird auch ein nullable Enum in den Default-Werten
    /// erwartet (gängige Praxis bei Enums und Json).
    /// </remarks>
    internal class TolerantEnumConverter : Newtonsoft.Json.JsonConverter
    {
        /// <summary>
        /// Nullable enums count too, so one converter serves both T and T? properties.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            var t = IsNullableType(objectType)
                ? Nullable.GetUnderlyingType(objectType)
                : objectType;
            return t != null && t.IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var isNullable = IsNullableType(objectType);
            var enumType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;

            if (enumType != null)
            {
                var names = Enum.GetNames(enumType);
                // String tokens match a member name case-insensitively, so "unknown" and "UNKNOWN"
                // both read as Unknown.
                if (reader.TokenType == JsonToken.String)
                {
                    var enumText = reader.Value.ToString();
                    var enumValue = names.FirstOrDefault(n => String.Equals(n, enumText, StringComparison.OrdinalIgnoreCase));
                    if (!String.IsNullOrEmpty(enumText) && enumValue != null)
                        return Enum.Parse(enumType, enumValue);
                    // A flags enum also reads the names of a combination, "A, B", as written below.
                    if (enumType.IsDefined(typeof(FlagsAttribute), false) && enumText.Split(',').All(p => names.Any(n => String.Equals(n, p.Trim(), StringComparison.OrdinalIgnoreCase))))
                        return Enum.Parse(enumType, enumText, true);
                }
                else if (reader.TokenType == JsonToken.Integer)
                {
                    // The value is cast to int before the lookup. An integer that is no declared
                    // value, nor for a flags enum a combination of declared values, drops through
                    // to the fallback below rather than becoming an undefined enum value.
                    int enumValue = (reader.Value == null) ? 0 : Convert.ToInt32(reader.Value);
                    var values = (int[])Enum.GetValues(enumType);
                    if (values.Contains(enumValue) || enumType.IsDefined(typeof(FlagsAttribute), false) && (enumValue & ~values.Aggregate(0, (a, v) => a | v)) == 0)
                        return Enum.Parse(enumType, enumValue.ToString());
                }

                // im herkömmlichen Json-Parser würde ein nullable Enum jetzt Null sein
                // da wir hier unknows ersetzen aber nicht, im Model muss der Eintrag Unknown oder Undefined aber in den Daten fehlen
                // um vorher Null zu sein
                if (!isNullable)
                {
                    // A non-nullable target never gets null. Unmatched, empty or null tokens
                    // become the member named Unknown, else the one named Undefined, or else the
                    // first declared name. names.First() throws for an enum with no members.
                    var ret = names.FirstOrDefault(n => String.Equals(n, "Unknown", StringComparison.OrdinalIgnoreCase))
                        ?? names.FirstOrDefault(n => String.Equals(n, "Undefined", StringComparison.OrdinalIgnoreCase)) ?? names.First();
                    return Enum.Parse(enumType, ret);
                }
            }

            // Only nullable targets reach here, so an unknown value reads as null.
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Always writes the member name as a string, even for enums that are read as integers.
            writer.WriteValue(value.ToString());
        }

        private bool IsNullableType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }
}
