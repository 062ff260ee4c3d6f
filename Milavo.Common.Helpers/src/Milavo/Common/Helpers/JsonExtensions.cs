/*
 * Serializes and deserializes through two cached JsonSerializerOptions that differ only in
 * DefaultIgnoreCondition. GetSettings picks one by flag, and ToJson and JsonTo hand it to
 * System.Text.Json. Both instances are built once in static fields and then shared by every
 * caller.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Milavo.Common.Helpers
{
    /// <summary>
    /// The one set of JSON options shared by the REST client, the data files and the logs:
    /// camelCase names, read case-insensitively.
    /// </summary>
    public static class JsonExtensions
    {
        public enum JsonOptionFlags
        {
            None,
            IgnoreDefaults
        }

        /// <summary>
        /// Writes every property, nulls and zeros included. The WhenWritingDefault variant below
        /// leaves out any property equal to its type's default, such as an int 0 or a null string.
        /// </summary>
        private static readonly JsonSerializerOptions settings = create(JsonIgnoreCondition.Never);
        private static readonly JsonSerializerOptions settingsIgnoreDefaults = create(JsonIgnoreCondition.WhenWritingDefault);

        public static JsonSerializerOptions GetSettings(JsonOptionFlags flags = JsonOptionFlags.None)
        {
            // Any flag other than IgnoreDefaults, None included, gets the full settings.
            return flags == JsonOptionFlags.IgnoreDefaults ? settingsIgnoreDefaults : settings;
        }

        public static string ToJson(this object obj, JsonOptionFlags flags = JsonOptionFlags.None)
        {
            // Serializing by the runtime type writes a derived object's own properties. A null obj
            // falls back to typeof(object) and gives "null".
            return JsonSerializer.Serialize(obj, obj?.GetType() ?? typeof(object), GetSettings(flags));
        }

        public static T JsonTo<T>(this string json, JsonOptionFlags flags = JsonOptionFlags.None)
        {
            return JsonSerializer.Deserialize<T>(json, GetSettings(flags));
        }

        private static JsonSerializerOptions create(JsonIgnoreCondition ignoreCondition)
        {
            return new JsonSerializerOptions
            {
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                PropertyNameCaseInsensitive = true,
                DefaultIgnoreCondition = ignoreCondition
            };
        }
    }
}
