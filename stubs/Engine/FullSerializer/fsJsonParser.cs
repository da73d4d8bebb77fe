// Stand-in for FullSerializer's fsJsonParser (namespace FullSerializer): JSON text to fsData through Newtonsoft.Json.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    public static class fsJsonParser
    {
        /// <summary>Parses JSON text; throws when the text is not one valid JSON value.</summary>
        public static fsData Parse(string input)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(input)))
            {
                // Strings stay strings (no date guessing) and every non-integer number is a double.
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                JToken token = JToken.ReadFrom(reader);
                while (reader.Read())
                {
                    if (reader.TokenType != JsonToken.Comment)
                    {
                        throw new Exception("fsJsonParser: unexpected text after the JSON value at " + reader.Path);
                    }
                }
                return new fsData(token);
            }
        }
    }
}
