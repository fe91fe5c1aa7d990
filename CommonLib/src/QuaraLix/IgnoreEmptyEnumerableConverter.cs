/*
 * A Json.NET converter that leaves empty collections out of the output. It applies to every
 * enumerable type except string, and reading is passed straight to the serializer.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace QuaraLix
{
    public class IgnoreEmptyEnumerableConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        { return typeof(System.Collections.IEnumerable).IsAssignableFrom(objectType) && objectType != typeof(string); }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var enumerable = value as System.Collections.IEnumerable;
            // Emptiness is tested by asking a new enumerator for a first element. A null value is
            // not caught here and goes to the serializer as usual.
            if (enumerable != null && !enumerable.GetEnumerator().MoveNext())
            {
                // Empty collection: skip writing; after a property name, whose value must follow, write null
                if (writer.WriteState == WriteState.Property)
                    writer.WriteNull();
                return;
            }
            serializer.Serialize(writer, value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize(reader, objectType);
        }
    }
}
