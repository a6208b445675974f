// Stand-in for the maker's general library Rendazo.Utils (JSON part), which cannot be had: hands on to Newtonsoft.Json.
namespace Rendazo.Utils.Classes
{
    public static class JsonSerializer
    {
        /// <summary>The JSON of the object's public properties (of its runtime type).</summary>
        public static string ToJson(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }
    }
}
