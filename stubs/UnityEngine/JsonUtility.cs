// Stand-in for Unity's JsonUtility, on Newtonsoft.Json with Unity's rules: fields only (public or
// [SerializeField], of serializable types, of [Serializable] classes), lists and arrays, enums as
// numbers; no properties, dictionaries, delegates or statics. Objects are made with their public
// parameterless constructor where they have one, else without running a constructor.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityRules : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Base class fields first, each class's in declaration order; no Object references.
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    List<MemberInfo> own = new List<MemberInfo>();
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (Cloner.IsSerialized(f) && !RefersToObject(f.FieldType)) own.Add(f);
                    members.InsertRange(0, own);
                }
                return members;
            }

            static bool RefersToObject(Type t)
            {
                if (t.IsArray) t = t.GetElementType();
                else if (t.IsGenericType) t = t.GetGenericArguments()[0];
                return typeof(Object).IsAssignableFrom(t);
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                ConstructorInfo ctor = objectType.GetConstructor(Type.EmptyTypes);
                if (ctor != null) c.DefaultCreator = () => ctor.Invoke(null);
                else c.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                c.DefaultCreatorNonPublic = false;
                c.OverrideCreator = null;
                c.CreatorParameters.Clear();
                return c;
            }
        }

        /// <summary>
        /// Null fields are written as JSON null here, while Unity's serializer has no null for
        /// fields of serializable classes and writes such a field as an object of default values.
        /// </summary>
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityRules(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Include,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, Formatting.None, s_Settings);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            return JsonConvert.DeserializeObject<T>(json, s_Settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, s_Settings);
        }
    }
}
