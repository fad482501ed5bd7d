using Newtonsoft.Json;

namespace JSON
{
    /// <summary>
    /// Reads the server's JSON into the program's data classes (fields named as the JSON keys).
    /// </summary>
    public static class JSONReader
    {
        public static T ConvertJSONToObject<T>(string pstrJSON)
        {
            return JsonConvert.DeserializeObject<T>(pstrJSON);
        }
    }

    public static class JSONWriter
    {
        public static string ConvertObjectToJSON<T>(T pobjValue)
        {
            return JsonConvert.SerializeObject(pobjValue);
        }
    }
}
