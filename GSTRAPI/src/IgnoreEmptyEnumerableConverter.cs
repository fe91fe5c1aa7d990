using System;
using System.Collections;
using Newtonsoft.Json;
namespace GSTRAPI
{
    /// <summary>
    /// Writes nothing for an empty collection (null when it is a property value), so an empty
    /// section does not appear as an empty array.
    /// </summary>
    public class IgnoreEmptyEnumerableConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Strings are enumerable too, and are excluded so they serialize as text.
            return typeof(IEnumerable).IsAssignableFrom(objectType) && objectType != typeof(string);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            IEnumerable i = value as IEnumerable;

            // Only the first MoveNext is needed to detect emptiness. Null values fall through to
            // normal serialization.
            if (i != null && !i.GetEnumerator().MoveNext())
            {
                if (writer.WriteState == WriteState.Property)
                {
                    writer.WriteNull();
                }
                return;
            }
            
            serializer.Serialize(writer, value);
        }

        public override object ReadJson(JsonReader reader, Type objectType,
                                        object existingValue, JsonSerializer serializer)
        {
            // Reading is unchanged; empty-array handling applies only on write.
            return serializer.Deserialize(reader, objectType);
        }
    }
}
