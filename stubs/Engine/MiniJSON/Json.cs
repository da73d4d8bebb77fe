// Stand-in for MiniJSON (namespace MiniJSON): JSON text to and from its object model of Dictionary<string, object>,
// List<object>, string, long, double, bool and null. The JSON reading and writing is handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>Parses JSON text into the object model; null when the text is null or not valid JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    JToken token = JToken.ReadFrom(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            return null;
                        }
                    }
                    return ToModel(token);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>Writes the object model as JSON text. Dictionaries become objects (keys by ToString), lists
        /// become arrays, numbers and bools stay numbers and bools; any other value is written as its ToString().</summary>
        public static string Serialize(object obj)
        {
            return ToToken(obj).ToString(Formatting.None);
        }

        static object ToModel(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dict[property.Name] = ToModel(property.Value);
                    }
                    return dict;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToModel(item));
                    }
                    return list;
                case JTokenType.Integer:
                    object value = ((JValue)token).Value;
                    // A whole number too big for a long comes back here as a double, while
                    // MiniJSON parses whole numbers only as long and gives 0 when that fails.
                    if (value is BigInteger)
                    {
                        return (double)(BigInteger)value;
                    }
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.String:
                    return (string)token;
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }

        static JToken ToToken(object obj)
        {
            if (obj == null)
            {
                return JValue.CreateNull();
            }
            if (obj is string || obj is char)
            {
                return new JValue(obj.ToString());
            }
            if (obj is bool)
            {
                return new JValue((bool)obj);
            }
            if (obj is IDictionary)
            {
                JObject jObject = new JObject();
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    jObject[entry.Key.ToString()] = ToToken(entry.Value);
                }
                return jObject;
            }
            if (obj is IList)
            {
                JArray jArray = new JArray();
                foreach (object item in (IList)obj)
                {
                    jArray.Add(ToToken(item));
                }
                return jArray;
            }
            if (obj is float)
            {
                return new JValue((float)obj);
            }
            if (obj is double || obj is decimal)
            {
                return new JValue(Convert.ToDouble(obj, CultureInfo.InvariantCulture));
            }
            if (obj is ulong)
            {
                return new JValue((ulong)obj);
            }
            if (obj is sbyte || obj is byte || obj is short || obj is ushort || obj is int || obj is uint || obj is long)
            {
                return new JValue(Convert.ToInt64(obj, CultureInfo.InvariantCulture));
            }
            return new JValue(obj.ToString());
        }
    }
}
