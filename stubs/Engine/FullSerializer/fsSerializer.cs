// Stand-in for FullSerializer's fsSerializer (namespace FullSerializer): turns objects into fsData and back by
// reflection. Serialized are public fields, non-public fields marked [SerializeField], and auto-properties with a
// public getter and a setter; dictionaries, lists and arrays as JSON objects and arrays. Where a value's runtime type
// differs from the type it is stored as (an object-typed dictionary value, a field of a base type), it is written as
// {"$type": name, "$content": value} so that reading gives back the same runtime type; strings and bools stored as
// object need no tag. The processor named by a type's [fsObject] attribute is called just before writing and just
// after reading an instance of that type. The JSON values themselves are Newtonsoft.Json tokens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Reflection;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
    public class fsSerializer
    {
        const string TypeKey = "$type";
        const string ContentKey = "$content";
        // Deeper than this is taken to be a reference cycle, which this format cannot hold.
        const int MaxDepth = 256;

        static readonly object cacheLock = new object();
        static readonly Dictionary<string, Type> typesByName = new Dictionary<string, Type>();
        static readonly Dictionary<Type, List<MemberInfo>> membersByType = new Dictionary<Type, List<MemberInfo>>();
        static readonly Dictionary<Type, fsObjectProcessor> processorsByType = new Dictionary<Type, fsObjectProcessor>();

        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            List<string> warnings = new List<string>();
            try
            {
                data = new fsData(Write(typeof(T), instance, warnings, 0));
                return fsResult.Success(warnings);
            }
            catch (Exception e)
            {
                data = null;
                return fsResult.Fail(warnings, "Serializing " + typeof(T) + " failed: " + e.Message);
            }
        }

        /// <summary>Reads data as a T into instance; on failure instance is left as it was.</summary>
        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            List<string> warnings = new List<string>();
            if (data == null)
            {
                return fsResult.Fail(warnings, "No data to deserialize into " + typeof(T));
            }
            try
            {
                object result = Read(data.Token, typeof(T), warnings, 0);
                // This stub always replaces instance with a newly built object, so values the JSON
                // leaves out come from the type's constructor; FullSerializer fills the passed
                // instance when it is non-null and of the matching type.
                instance = result == null ? default(T) : (T)result;
                return fsResult.Success(warnings);
            }
            catch (Exception e)
            {
                return fsResult.Fail(warnings, "Deserializing " + typeof(T) + " failed: " + e.Message);
            }
        }

        // ---------------------------------------------------------------- writing

        static JToken Write(Type storageType, object value, List<string> warnings, int depth)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }
            // No reference is tracked in this stub, so a shared object is written again at each
            // use and a cycle ends in this error, unlike FullSerializer, which marks references
            // with $id and $ref.
            if (depth > MaxDepth)
            {
                throw new Exception("nesting deeper than " + MaxDepth + " (a reference cycle?)");
            }
            Type type = value.GetType();
            Type storage = Nullable.GetUnderlyingType(storageType) ?? storageType;
            if (type != storage && !(storage == typeof(object) && (type == typeof(string) || type == typeof(bool))))
            {
                // Every tagged value is wrapped as {$type, $content} here, while FullSerializer
                // puts $type among an object's own members and uses $content only for values that
                // are not JSON objects.
                JObject tagged = new JObject();
                tagged[TypeKey] = TypeName(type);
                tagged[ContentKey] = WriteExact(type, value, warnings, depth);
                return tagged;
            }
            return WriteExact(type, value, warnings, depth);
        }

        static JToken WriteExact(Type type, object value, List<string> warnings, int depth)
        {
            fsObjectProcessor processor = ProcessorFor(type);
            if (processor != null)
            {
                // Only this hook and OnAfterDeserialize are run in this stub; FullSerializer also
                // calls OnAfterSerialize, OnBeforeDeserialize and
                // OnBeforeDeserializeAfterInstanceCreation on a processor.
                processor.OnBeforeSerialize(type, value);
            }

            if (value is string) return new JValue((string)value);
            if (value is bool) return new JValue((bool)value);
            if (value is char) return new JValue(value.ToString());
            if (type.IsEnum) return new JValue(value.ToString());
            if (value is float) return new JValue((float)value);
            if (value is double) return new JValue((double)value);
            if (value is decimal) return new JValue((decimal)value);
            if (value is ulong) return new JValue((ulong)value);
            if (type.IsPrimitive) return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is DateTime) return new JValue(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            if (value is TimeSpan) return new JValue(((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture));
            if (value is ObscuredInt) return new JValue((long)(int)(ObscuredInt)value);
            if (value is ObscuredFloat) return new JValue((float)(ObscuredFloat)value);
            if (value is ObscuredDouble) return new JValue((double)(ObscuredDouble)value);
            if (value is ObscuredBool) return new JValue((bool)(ObscuredBool)value);

            if (type.IsArray)
            {
                JArray array = new JArray();
                Type elementType = type.GetElementType();
                foreach (object item in (Array)value)
                {
                    array.Add(Write(elementType, item, warnings, depth + 1));
                }
                return array;
            }

            if (value is IDictionary)
            {
                Type keyType, valueType;
                DictionaryTypes(type, out keyType, out valueType);
                IDictionary dict = (IDictionary)value;
                if (IsTextKey(keyType))
                {
                    JObject jObject = new JObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        jObject[KeyText(entry.Key)] = Write(valueType, entry.Value, warnings, depth + 1);
                    }
                    return jObject;
                }
                JArray pairs = new JArray();
                foreach (DictionaryEntry entry in dict)
                {
                    JObject pair = new JObject();
                    pair["Key"] = Write(keyType, entry.Key, warnings, depth + 1);
                    pair["Value"] = Write(valueType, entry.Value, warnings, depth + 1);
                    pairs.Add(pair);
                }
                return pairs;
            }

            Type collectionElement = CollectionElementType(type);
            if (collectionElement != null)
            {
                JArray array = new JArray();
                foreach (object item in (IEnumerable)value)
                {
                    array.Add(Write(collectionElement, item, warnings, depth + 1));
                }
                return array;
            }

            // No $version member is written or read in this stub, so FullSerializer's versioned
            // models (a VersionString and previous models on fsObject) get no migration.
            JObject obj = new JObject();
            foreach (MemberInfo member in MembersOf(type))
            {
                obj[member.Name] = Write(MemberType(member), GetMember(member, value), warnings, depth + 1);
            }
            return obj;
        }

        // ---------------------------------------------------------------- reading

        static object Read(JToken token, Type storageType, List<string> warnings, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new Exception("nesting deeper than " + MaxDepth);
            }
            Type storage = Nullable.GetUnderlyingType(storageType) ?? storageType;
            if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return storage.IsValueType && storage == storageType ? Activator.CreateInstance(storage) : null;
            }

            JObject jObject = token as JObject;
            // Data in FullSerializer's own shape, with $type beside an object's members, fails
            // this two-key test here, so the $type member is skipped and the value is read as the
            // storage type, or as untyped data when that type is object, an interface or abstract.
            if (jObject != null && jObject.Count == 2 && jObject[TypeKey] != null && jObject[TypeKey].Type == JTokenType.String && jObject[ContentKey] != null)
            {
                string typeName = (string)jObject[TypeKey];
                Type type = FindType(typeName);
                if (type == null)
                {
                    warnings.Add("Unable to find type " + typeName + "; read as " + storage);
                    type = storage;
                }
                else if (!storage.IsAssignableFrom(type))
                {
                    warnings.Add("Stored type " + typeName + " does not fit " + storage + "; read as " + storage);
                    type = storage;
                }
                return ReadExact(jObject[ContentKey], type, warnings, depth);
            }
            return ReadExact(token, storage, warnings, depth);
        }

        static object ReadExact(JToken token, Type type, List<string> warnings, int depth)
        {
            if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            object result = ReadValue(token, type, warnings, depth);
            fsObjectProcessor processor = ProcessorFor(type);
            if (processor != null)
            {
                processor.OnAfterDeserialize(type, result);
            }
            return result;
        }

        static object ReadValue(JToken token, Type type, List<string> warnings, int depth)
        {
            if (type == typeof(object) || type.IsInterface || type.IsAbstract)
            {
                return ReadUntyped(token, warnings, depth);
            }
            if (type == typeof(string)) return ScalarText(token);
            if (type == typeof(bool)) return Convert.ToBoolean(Scalar(token), CultureInfo.InvariantCulture);
            if (type == typeof(char)) return ScalarText(token)[0];
            if (type.IsEnum)
            {
                if (token.Type == JTokenType.String) return Enum.Parse(type, (string)token);
                return Enum.ToObject(type, Convert.ToInt64(Scalar(token), CultureInfo.InvariantCulture));
            }
            if (type.IsPrimitive || type == typeof(decimal)) return Number(token, type);
            if (type == typeof(DateTime)) return DateTime.Parse(ScalarText(token), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(ScalarText(token), CultureInfo.InvariantCulture);
            if (type == typeof(ObscuredInt)) return (ObscuredInt)(int)Number(token, typeof(int));
            if (type == typeof(ObscuredFloat)) return (ObscuredFloat)(float)Number(token, typeof(float));
            if (type == typeof(ObscuredDouble)) return (ObscuredDouble)(double)Number(token, typeof(double));
            if (type == typeof(ObscuredBool)) return (ObscuredBool)Convert.ToBoolean(Scalar(token), CultureInfo.InvariantCulture);

            if (type.IsArray)
            {
                JArray jArray = (JArray)token;
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, jArray.Count);
                for (int i = 0; i < jArray.Count; i++)
                {
                    array.SetValue(Read(jArray[i], elementType, warnings, depth + 1), i);
                }
                return array;
            }

            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                Type keyType, valueType;
                DictionaryTypes(type, out keyType, out valueType);
                IDictionary dict = (IDictionary)CreateInstance(type);
                if (token.Type == JTokenType.Object)
                {
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dict[ParseKey(property.Name, keyType)] = Read(property.Value, valueType, warnings, depth + 1);
                    }
                }
                else
                {
                    foreach (JToken pair in (JArray)token)
                    {
                        object key = Read(pair["Key"], keyType, warnings, depth + 1);
                        dict[key] = Read(pair["Value"], valueType, warnings, depth + 1);
                    }
                }
                return dict;
            }

            Type collectionElement = CollectionElementType(type);
            if (collectionElement != null)
            {
                object collection = CreateInstance(type);
                IList list = collection as IList;
                MethodInfo add = list == null ? typeof(ICollection<>).MakeGenericType(collectionElement).GetMethod("Add") : null;
                foreach (JToken item in (JArray)token)
                {
                    object element = Read(item, collectionElement, warnings, depth + 1);
                    if (list != null)
                    {
                        list.Add(element);
                    }
                    else
                    {
                        add.Invoke(collection, new object[] { element });
                    }
                }
                return collection;
            }

            JObject jObject = (JObject)token;
            object instance = CreateInstance(type);
            foreach (MemberInfo member in MembersOf(type))
            {
                JToken memberToken;
                if (jObject.TryGetValue(member.Name, out memberToken))
                {
                    SetMember(member, instance, Read(memberToken, MemberType(member), warnings, depth + 1));
                }
            }
            return instance;
        }

        /// <summary>A value with no type to read it as: objects, arrays, long, double, string, bool.</summary>
        static object ReadUntyped(JToken token, List<string> warnings, int depth)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dict[property.Name] = Read(property.Value, typeof(object), warnings, depth + 1);
                    }
                    return dict;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(Read(item, typeof(object), warnings, depth + 1));
                    }
                    return list;
                case JTokenType.Integer:
                    return Number(token, typeof(long));
                case JTokenType.Float:
                    return Number(token, typeof(double));
                case JTokenType.Boolean:
                    return (bool)token;
                default:
                    return ScalarText(token);
            }
        }

        static object Scalar(JToken token)
        {
            JValue value = token as JValue;
            if (value == null)
            {
                throw new Exception("expected a plain value at " + token.Path + ", found " + token.Type);
            }
            return value.Value;
        }

        static string ScalarText(JToken token)
        {
            return Convert.ToString(Scalar(token), CultureInfo.InvariantCulture);
        }

        static object Number(JToken token, Type type)
        {
            object value = Scalar(token);
            if (value is BigInteger)
            {
                value = value.ToString();
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // ---------------------------------------------------------------- dictionaries and collections

        static void DictionaryTypes(Type type, out Type keyType, out Type valueType)
        {
            keyType = typeof(object);
            valueType = typeof(object);
            foreach (Type candidate in SelfAndInterfaces(type))
            {
                if (candidate.IsGenericType && candidate.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                {
                    Type[] args = candidate.GetGenericArguments();
                    keyType = args[0];
                    valueType = args[1];
                    return;
                }
            }
        }

        /// <summary>The element type of a list or other collection (not a dictionary or string); null otherwise.</summary>
        static Type CollectionElementType(Type type)
        {
            if (type == typeof(string) || typeof(IDictionary).IsAssignableFrom(type))
            {
                return null;
            }
            foreach (Type candidate in SelfAndInterfaces(type))
            {
                if (candidate.IsGenericType && candidate.GetGenericTypeDefinition() == typeof(ICollection<>))
                {
                    return candidate.GetGenericArguments()[0];
                }
            }
            return typeof(IList).IsAssignableFrom(type) ? typeof(object) : null;
        }

        static IEnumerable<Type> SelfAndInterfaces(Type type)
        {
            yield return type;
            foreach (Type i in type.GetInterfaces())
            {
                yield return i;
            }
        }

        /// <summary>Keys that are written as JSON object member names.</summary>
        static bool IsTextKey(Type keyType)
        {
            return keyType == typeof(string) || keyType.IsEnum || keyType.IsPrimitive || keyType == typeof(decimal);
        }

        static string KeyText(object key)
        {
            return Convert.ToString(key, CultureInfo.InvariantCulture);
        }

        static object ParseKey(string text, Type keyType)
        {
            if (keyType == typeof(string) || keyType == typeof(object)) return text;
            if (keyType.IsEnum) return Enum.Parse(keyType, text);
            return Convert.ChangeType(text, keyType, CultureInfo.InvariantCulture);
        }

        // ---------------------------------------------------------------- members of plain objects

        static List<MemberInfo> MembersOf(Type type)
        {
            lock (cacheLock)
            {
                List<MemberInfo> members;
                if (membersByType.TryGetValue(type, out members))
                {
                    return members;
                }
                members = new List<MemberInfo>();
                HashSet<string> names = new HashSet<string>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(flags))
                    {
                        if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || field.Name.StartsWith("<"))
                        {
                            continue;
                        }
                        // Only [SerializeField], matched by attribute name, lets a non-public
                        // field in; FullSerializer's fsProperty and fsIgnore attributes are not
                        // looked at in this stub, so a public field marked fsIgnore is still
                        // written.
                        if ((field.IsPublic || HasSerializeField(field)) && names.Add(field.Name))
                        {
                            members.Add(field);
                        }
                    }
                    foreach (PropertyInfo property in t.GetProperties(flags))
                    {
                        MethodInfo getter = property.GetGetMethod(false);
                        bool isAuto = t.GetField("<" + property.Name + ">k__BackingField", flags) != null;
                        if (getter != null && property.CanWrite && isAuto && property.GetIndexParameters().Length == 0 && names.Add(property.Name))
                        {
                            members.Add(property);
                        }
                    }
                }
                membersByType[type] = members;
                return members;
            }
        }

        static bool HasSerializeField(FieldInfo field)
        {
            foreach (CustomAttributeData attribute in field.CustomAttributes)
            {
                if (attribute.AttributeType.Name == "SerializeField")
                {
                    return true;
                }
            }
            return false;
        }

        static Type MemberType(MemberInfo member)
        {
            FieldInfo field = member as FieldInfo;
            return field != null ? field.FieldType : ((PropertyInfo)member).PropertyType;
        }

        static object GetMember(MemberInfo member, object instance)
        {
            FieldInfo field = member as FieldInfo;
            return field != null ? field.GetValue(instance) : ((PropertyInfo)member).GetValue(instance, null);
        }

        static void SetMember(MemberInfo member, object instance, object value)
        {
            FieldInfo field = member as FieldInfo;
            if (field != null)
            {
                field.SetValue(instance, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(instance, value, null);
            }
        }

        static object CreateInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static fsObjectProcessor ProcessorFor(Type type)
        {
            lock (cacheLock)
            {
                fsObjectProcessor processor;
                if (!processorsByType.TryGetValue(type, out processor))
                {
                    fsObjectAttribute attribute = type.GetCustomAttribute<fsObjectAttribute>(true);
                    // The processor comes only from the type's fsObject attribute in this stub;
                    // FullSerializer also runs processors added to the serializer itself through
                    // AddProcessor.
                    if (attribute != null && attribute.Processor != null)
                    {
                        processor = (fsObjectProcessor)Activator.CreateInstance(attribute.Processor, true);
                        if (!processor.CanProcess(type))
                        {
                            processor = null;
                        }
                    }
                    processorsByType[type] = processor;
                }
                return processor;
            }
        }

        // ---------------------------------------------------------------- type names

        /// <summary>Full name without assembly names; generic arguments in brackets, e.g.
        /// System.Collections.Generic.List`1[[System.Int32]].</summary>
        static string TypeName(Type type)
        {
            if (type.IsArray)
            {
                return TypeName(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            }
            if (type.IsGenericType)
            {
                List<string> args = new List<string>();
                foreach (Type arg in type.GetGenericArguments())
                {
                    args.Add("[" + TypeName(arg) + "]");
                }
                return type.GetGenericTypeDefinition().FullName + "[" + string.Join(",", args) + "]";
            }
            return type.FullName;
        }

        static Type FindType(string name)
        {
            lock (cacheLock)
            {
                Type type;
                if (!typesByName.TryGetValue(name, out type))
                {
                    type = Type.GetType(name, null, (assembly, simpleName, ignoreCase) => FindSimpleType(simpleName), false);
                    if (type != null)
                    {
                        typesByName[name] = type;
                    }
                }
                return type;
            }
        }

        static Type FindSimpleType(string name)
        {
            Type type = Type.GetType(name, false);
            if (type != null)
            {
                return type;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name, false);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }
    }
}
