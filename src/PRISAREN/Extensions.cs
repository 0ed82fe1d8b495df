/*
 * Extension methods wrapping Newtonsoft.Json that serialize any object to a JSON string or file
 * and deserialize a string into T, plus a helper that turns empty lists into null.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace PRISAREN
{
    public static class Extensions
    {
        public static string ToJsonIndented(this object @this)
        {
            return JsonConvert.SerializeObject(@this, Newtonsoft.Json.Formatting.Indented);
        }
        public static string ToJson(this object @this)
        {
            return JsonConvert.SerializeObject(@this);
        }
        /// <summary>
        /// Creates or overwrites the file and writes compact JSON with the serializer's default
        /// settings.
        /// </summary>
        public static void ToJsonFile(this object @this, string fileName)
        {
            using (StreamWriter file = File.CreateText(fileName))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(file, @this);
            }
        }

        public static T FromJson<T>(this string @this)
        {
            return JsonConvert.DeserializeObject<T>(@this);
        }

        public static List<T> NullIfEmpty<T>(this List<T> @this)
        {
            // Both null and an empty list give null; a list with items comes back as the same
            // instance.
            return @this is null or { Count: 0 } ? null : @this;
        }
    }
}
