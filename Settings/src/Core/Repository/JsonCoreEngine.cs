using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Settings.Core.Repository
{
    /// <summary>
    /// One object kept as a JSON file; a file name without a folder is in <see cref="AppFolders.Settings"/>.
    /// </summary>
    public class JsonCoreEngine<T> where T : class
    {
        private static readonly JsonSerializerSettings serializerSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter(), new UrlConverter() }
        };

        public JsonCoreEngine(string fileName)
        {
            FilePath = Path.Combine(AppFolders.Settings, fileName);
        }

        public string FilePath { get; }

        /// <summary>
        /// The object in the file, null when there is no file.
        /// </summary>
        public T Load() => File.Exists(FilePath) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(FilePath), serializerSettings) : null;

        public void Save(T value)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(value, serializerSettings));
        }

        /// <summary>
        /// A System.Security.Policy.Url as its address string.
        /// </summary>
        private sealed class UrlConverter : JsonConverter<System.Security.Policy.Url>
        {
            public override void WriteJson(JsonWriter writer, System.Security.Policy.Url value, JsonSerializer serializer) => writer.WriteValue(value?.Value);

            public override System.Security.Policy.Url ReadJson(JsonReader reader, System.Type objectType, System.Security.Policy.Url existingValue, bool hasExistingValue, JsonSerializer serializer) =>
                reader.Value is string address ? new System.Security.Policy.Url(address) : null;
        }
    }
}
