/*
 * A Json.NET converter that reads a JSON array into a new collection of type T, created even
 * through a non-public parameterless constructor. Scalar elements are converted straight to C, and
 * objects are deserialized to C with the serializer's converters. Any other token, such as a
 * nested array, throws. Writing is handed back to the serializer unchanged.
 */
using System;
using System.Linq;
using welvitec.ECOPlatform.Core.Communication.Contracts.DataDictionary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace welvitec.ECOPlatform.DataDictionary.StorageData
{
    internal class JsonToStorageConverter<T, C> : JsonConverter where T : JsonDeserializableCollection<C>
    {
        public override bool CanConvert(Type objectType)
        {
            return (objectType == typeof(T));
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            T collection = Activator.CreateInstance(typeof(T), true) as T;

            foreach (JToken obj in serializer.Deserialize<JArray>(reader))
            {
                if (obj.GetType() == typeof(JValue))
                    collection.Add(obj.Value<C>());
                else if (obj.GetType() == typeof(JObject))
                    collection.Add(JsonConvert.DeserializeObject<C>(obj.ToString(), serializer.Converters.ToArray()));
                else
                    throw new InvalidOperationException("[" + obj.GetType().FullName + "] is unknown type of JSON Token");
            }

            return collection;
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
