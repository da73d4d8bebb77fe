// Stand-in for the billing library's MiniJson helper (UnityEngine.Purchasing): decodes JSON into the same object
// model as MiniJSON, by handing on to MiniJSON.Json.
namespace UnityEngine.Purchasing
{
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            return global::MiniJSON.Json.Deserialize(json);
        }
    }
}
