// Stand-in for UnityEngine.JsonUtility (Unity engine): Unity's field rules on top of Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Public fields and [SerializeField] private ones of serializable types; no properties.
        sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return new List<MemberInfo>(SerializationRules.Fields(objectType));
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var list = new List<JsonProperty>();
                foreach (var f in SerializationRules.Fields(type))
                {
                    var p = CreateProperty(f, MemberSerialization.Fields);
                    p.Readable = true;
                    p.Writable = true;
                    p.PropertyName = f.Name;
                    var fixedBuffer = f.GetCustomAttribute<FixedBufferAttribute>();
                    if (fixedBuffer != null)
                        p.Converter = new FixedBufferConverter(fixedBuffer.ElementType, fixedBuffer.Length);
                    else if (typeof(Object).IsAssignableFrom(f.FieldType))
                        p.Converter = ObjectRefConverter.Instance;
                    else if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                        p.ItemConverter = ObjectRefConverter.Instance;
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)
                        && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                        p.ItemConverter = ObjectRefConverter.Instance;
                    if (f.FieldType.IsArray || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                        p.ObjectCreationHandling = ObjectCreationHandling.Replace;
                    list.Add(p);
                }
                return list;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return c;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                // Unity's own structs and serializable classes are plain field objects, never strings or lists.
                if (!objectType.IsPrimitive && !objectType.IsEnum && objectType != typeof(string) && !objectType.IsArray
                    && !(objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(List<>))
                    && (objectType.Assembly == SerializationRules.StubsAssembly || objectType.Assembly != typeof(object).Assembly)
                    && !typeof(Object).IsAssignableFrom(objectType) && SerializationRules.IsSerializableType(objectType))
                    return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }
        }

        // A fixed-size buffer of a primitive type (in a struct) is written as a JSON array of its elements.
        sealed class FixedBufferConverter : JsonConverter
        {
            readonly Type m_Element;
            readonly int m_Length;

            public FixedBufferConverter(Type element, int length) { m_Element = element; m_Length = length; }

            public override bool CanConvert(Type objectType) { return true; }

            static void CopyBytes(object buffer, byte[] bytes, bool toBuffer)
            {
                var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                try
                {
                    if (toBuffer)
                        Marshal.Copy(bytes, 0, handle.AddrOfPinnedObject(), bytes.Length);
                    else
                        Marshal.Copy(handle.AddrOfPinnedObject(), bytes, 0, bytes.Length);
                }
                finally
                {
                    handle.Free();
                }
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var array = Array.CreateInstance(m_Element, m_Length);
                var bytes = new byte[Buffer.ByteLength(array)];
                CopyBytes(value, bytes, false);
                Buffer.BlockCopy(bytes, 0, array, 0, bytes.Length);
                serializer.Serialize(writer, array);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var buffer = RuntimeHelpers.GetUninitializedObject(objectType);
                if (serializer.Deserialize(reader, m_Element.MakeArrayType()) is Array array)
                {
                    var bytes = new byte[Buffer.ByteLength(Array.CreateInstance(m_Element, m_Length))];
                    Buffer.BlockCopy(array, 0, bytes, 0, Math.Min(bytes.Length, Buffer.ByteLength(array)));
                    CopyBytes(buffer, bytes, true);
                }
                return buffer;
            }
        }

        // UnityEngine.Object references are written as {"instanceID":n} and read back from live objects.
        // Data files may also hold an asset inline (a ScriptableObject's fields), named with "$id" and
        // shared through {"$ref": id}; such an asset is created, filled, then sent Awake/OnEnable.
        sealed class ObjectRefConverter : JsonConverter
        {
            public static readonly ObjectRefConverter Instance = new ObjectRefConverter();

            [ThreadStatic] internal static Dictionary<string, Object> t_Refs;

            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o != null ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                    return null;
                var token = Newtonsoft.Json.Linq.JToken.Load(reader);
                if (!(token is Newtonsoft.Json.Linq.JObject jo))
                    return null;
                var refs = t_Refs ?? (t_Refs = new Dictionary<string, Object>());
                if (jo["$ref"] != null)
                    return refs.TryGetValue((string)jo["$ref"], out var shared) && objectType.IsInstanceOfType(shared) ? shared : null;
                if (jo.Count == 1 && jo["instanceID"] != null)
                {
                    int id = (int)jo["instanceID"];
                    var found = id != 0 ? Object.FindByInstanceID(id) : null;
                    return found != null && objectType.IsInstanceOfType(found) ? found : null;
                }
                if (objectType.IsAbstract || typeof(Component).IsAssignableFrom(objectType) || objectType == typeof(GameObject))
                    return null;
                // Unity's JsonUtility has no "$id"/"$ref" form and builds no asset from inline
                // fields; only this stub creates, fills and registers one here.
                string refId = (string)jo["$id"];
                jo.Remove("$id");
                Object asset;
                if (typeof(ScriptableObject).IsAssignableFrom(objectType))
                    asset = ScriptableObject.Create(objectType, false);
                else
                    asset = (Object)Activator.CreateInstance(objectType, true);
                if (refId != null)
                    refs[refId] = asset;
                using (var r = jo.CreateReader())
                    serializer.Populate(r, asset);
                if (asset is ScriptableObject so)
                    so.SendCreated();
                return asset;
            }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            TypeNameHandling = TypeNameHandling.None,
            FloatFormatHandling = FloatFormatHandling.DefaultValue,
            Error = (s, e) =>
            {
                // Malformed or mismatched JSON is logged as a warning and marked handled, so
                // reading goes on with whatever was filled in; Unity's JsonUtility.FromJson throws
                // an ArgumentException on a JSON parse error.
                Debug.LogWarning("JsonUtility: " + e.ErrorContext.Error.Message);
                e.ErrorContext.Handled = true;
            }
        };

        static JsonSerializer Serializer { get { return JsonSerializer.Create(s_Settings); } }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw))
            {
                w.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                w.Indentation = 4;
                Serializer.Serialize(w, obj, obj.GetType());
            }
            return sw.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            ObjectRefConverter.t_Refs = null;
            using (var r = new JsonTextReader(new StringReader(json)))
                return Serializer.Deserialize(r, type);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
                return;
            if (objectToOverwrite.GetType().IsValueType)
                throw new ArgumentException("Cannot overwrite a value type");
            ObjectRefConverter.t_Refs = null;
            using (var r = new JsonTextReader(new StringReader(json)))
                Serializer.Populate(r, objectToOverwrite);
        }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
