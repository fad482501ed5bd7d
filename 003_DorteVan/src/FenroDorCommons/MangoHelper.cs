using Newtonsoft.Json;

namespace FenroDorCommons
{
    /// <summary>
    /// Reads a server reply into its model class.
    /// </summary>
    public static class MangoHelper
    {
        public static T Deserialize<T>(string pstrJson)
        {
            return JsonConvert.DeserializeObject<T>(pstrJson);
        }
    }
}
