// Host asset loader: does what Unity's asset database does for the game's ScriptableObjects.
// Each Assets/<TypeName>/<AssetName>.json is one asset; its fields follow Unity's serialization rules,
// and a name in an Object-typed field is resolved to an asset, a prefab or a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Assets
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	static readonly Dictionary<string, List<ScriptableObject>> _byName = new Dictionary<string, List<ScriptableObject>>();
	static readonly List<KeyValuePair<ScriptableObject, string>> _files = new List<KeyValuePair<ScriptableObject, string>>();
	static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();

	// Makes one ScriptableObject per JSON file: type from the folder, name from the file name.
	public static void Create(string dir)
	{
		Assembly game = typeof(Game).Assembly;
		foreach (string file in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories))
		{
			string typeName = Path.GetFileName(Path.GetDirectoryName(file));
			Type type = game.GetType(typeName);
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
			{
				Debug.LogWarning("Assets: no ScriptableObject type " + typeName + " for " + file);
				continue;
			}
			ScriptableObject asset = ScriptableObject.CreateInstance(type);
			asset.name = Path.GetFileNameWithoutExtension(file);
			if (!_byName.TryGetValue(asset.name, out var list))
				_byName[asset.name] = list = new List<ScriptableObject>();
			list.Add(asset);
			_files.Add(new KeyValuePair<ScriptableObject, string>(asset, file));
		}
	}

	// Sets every asset's fields from its file (after the prefabs exist, so prefab names resolve).
	public static void Fill()
	{
		foreach (var pair in _files)
		{
			JObject json = JObject.Parse(File.ReadAllText(pair.Value));
			Populate(pair.Key, json, pair.Key.name, 0);
		}
	}

	public static T Get<T>(string name) where T : Object
	{
		if (name != null && _byName.TryGetValue(name, out var list))
			foreach (ScriptableObject asset in list)
				if (asset is T found)
					return found;
		Debug.LogWarning("Assets: no " + typeof(T).Name + " named " + name);
		return null;
	}

	// Unity serializes public or [SerializeField] fields that are not static, readonly or [NonSerialized].
	static bool IsSerialized(FieldInfo f)
	{
		if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
			return false;
		if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
			return false;
		Type t = f.FieldType;
		if (t.IsArray)
			t = t.GetElementType();
		else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			t = t.GetGenericArguments()[0];
		if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			return true;
		if (t.IsValueType && t.Assembly != typeof(Game).Assembly)
			return true; // engine structs (Vector3, Color, ...)
		return t.IsSerializable && !t.IsGenericType && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t);
	}

	static IEnumerable<FieldInfo> SerializedFields(Type type)
	{
		var chain = new List<Type>();
		for (Type t = type; t != null && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			chain.Insert(0, t);
		foreach (Type t in chain)
			foreach (FieldInfo f in t.GetFields(Fields))
				if (IsSerialized(f))
					yield return f;
	}

	// Sets the fields named in json, then gives the rest Unity's non-null defaults.
	static void Populate(object target, JObject json, string where, int depth)
	{
		var given = new HashSet<string>();
		foreach (FieldInfo f in SerializedFields(target.GetType()))
		{
			if (json != null && json.TryGetValue(f.Name, out JToken token))
			{
				given.Add(f.Name);
				f.SetValue(target, Convert(token, f.FieldType, where + "." + f.Name, depth + 1));
			}
			else if (f.GetValue(target) == null)
				f.SetValue(target, Default(f.FieldType, depth + 1));
		}
		if (json != null)
			foreach (var property in json.Properties())
				if (!given.Contains(property.Name))
					Debug.LogWarning("Assets: " + where + " has no serialized field " + property.Name);
	}

	// What Unity holds for a field missing from the data: "" for strings, empty lists and arrays,
	// a default instance for [Serializable] classes, null for Object references.
	static object Default(Type type, int depth)
	{
		if (type == typeof(string))
			return "";
		if (type.IsArray)
			return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			return Activator.CreateInstance(type);
		if (type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.IsSerializable && depth < 8)
			return New(type, null, "", depth);
		return null;
	}

	static object New(Type type, JObject json, string where, int depth)
	{
		object value = type.GetConstructor(Type.EmptyTypes) != null || type.IsValueType
			? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
		if (type.Assembly == typeof(Game).Assembly)
			Populate(value, json, where, depth);
		else if (json != null) // engine structs (Vector3, Color, ...): every field by name
			foreach (var property in json.Properties())
			{
				FieldInfo f = type.GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				PropertyInfo p = f == null ? type.GetProperty(property.Name) : null;
				if (f != null)
					f.SetValue(value, Convert(property.Value, f.FieldType, where + "." + property.Name, depth + 1));
				else if (p != null && p.CanWrite)
					p.SetValue(value, Convert(property.Value, p.PropertyType, where + "." + property.Name, depth + 1));
				else
					Debug.LogWarning("Assets: " + where + " has no field " + property.Name);
			}
		return value;
	}

	static object Convert(JToken token, Type type, string where, int depth)
	{
		if (token.Type == JTokenType.Null)
			return type.IsValueType ? Activator.CreateInstance(type) : Default(type, depth);
		if (typeof(Object).IsAssignableFrom(type))
			return Resolve((string)token, type, where);
		if (type.IsEnum)
			return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, (long)token);
		if (type == typeof(Color) && token.Type == JTokenType.String)
			return Hex((string)token, where);
		if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
		{
			Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			JArray items = token as JArray ?? new JArray(token);
			IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < items.Count; i++)
			{
				object item = Convert(items[i], element, where + "[" + i + "]", depth);
				if (type.IsArray)
					list[i] = item;
				else
					list.Add(item);
			}
			return list;
		}
		if (token is JObject obj)
			return New(type, obj, where, depth);
		return token.ToObject(type);
	}

	// "#rrggbb" or "#rrggbbaa".
	static Color Hex(string text, string where)
	{
		string hex = text.TrimStart('#');
		if (hex.Length != 6 && hex.Length != 8)
		{
			Debug.LogWarning("Assets: " + where + " is not a colour: " + text);
			return new Color(1f, 1f, 1f, 1f);
		}
		float Part(int i) => System.Convert.ToInt32(hex.Substring(i * 2, 2), 16) / 255f;
		return new Color(Part(0), Part(1), Part(2), hex.Length == 8 ? Part(3) : 1f);
	}

	// A name in an Object field: an asset of that name, else a prefab (or its component of the
	// field's type), else a blank placeholder art/sound object of that name.
	static Object Resolve(string name, Type type, string where)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		if (_byName.TryGetValue(name, out var assets))
			foreach (ScriptableObject asset in assets)
				if (type.IsInstanceOfType(asset))
					return asset;
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			GameObject prefab = Prefabs.Get(name);
			Object found = prefab == null ? null : type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
			if (found == null)
				Debug.LogWarning("Assets: " + where + ": no prefab " + name + (prefab == null ? "" : " with " + type.Name));
			return found;
		}
		if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
		{
			Debug.LogWarning("Assets: " + where + ": no " + type.Name + " named " + name);
			return null;
		}
		string key = type.FullName + "/" + name;
		if (!_placeholders.TryGetValue(key, out Object placeholder))
		{
			placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			_placeholders[key] = placeholder;
		}
		return placeholder;
	}
}
