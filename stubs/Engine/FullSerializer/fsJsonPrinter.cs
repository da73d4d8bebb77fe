// Stand-in for FullSerializer's fsJsonPrinter (namespace FullSerializer): fsData to JSON text through Newtonsoft.Json.
using Newtonsoft.Json;

namespace FullSerializer
{
    public static class fsJsonPrinter
    {
        /// <summary>The JSON text with no whitespace.</summary>
        public static string CompressedJson(fsData data)
        {
            return data.Token.ToString(Formatting.None);
        }
    }
}
