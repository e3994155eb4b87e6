// Host helpers for composing scenes and prefabs in code (what Unity's editor and inspector do).
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class Build
{
	// A scene object under an optional parent.
	public static GameObject Object(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent);
		return go;
	}

	// AddComponent, then what Unity's serializer gives a script's serialized fields that the code leaves
	// null: "" for strings, empty arrays and lists, a fresh instance of a [Serializable] class or event.
	public static T Add<T>(GameObject go) where T : Component
	{
		T c = go.AddComponent<T>();
		if (typeof(T).Assembly != typeof(GameObject).Assembly)
			Defaults(c, 0);
		return c;
	}

	static void Defaults(object target, int depth)
	{
		for (Type t = target.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.GetValue(target) != null)
					continue;
				Type ft = f.FieldType;
				if (ft == typeof(string))
					f.SetValue(target, "");
				else if (ft.IsArray)
					f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
					f.SetValue(target, Activator.CreateInstance(ft));
				else if (ft.IsClass && !ft.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
					&& (ft.IsSerializable || ft.Namespace == "UnityEngine.Events") && depth < 7)
				{
					object value = ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
						? Activator.CreateInstance(ft, true) : RuntimeHelpers.GetUninitializedObject(ft);
					f.SetValue(target, value);
					Defaults(value, depth + 1);
				}
			}
		}
	}

	// Sets a field by name whatever its access, walking the base types, as the inspector does.
	public static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				if (value != null && f.FieldType.IsPrimitive && value.GetType() != f.FieldType)
					value = Convert.ChangeType(value, f.FieldType); // 5 for a float field, as typed in the inspector
				f.SetValue(target, value);
				return;
			}
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
	}
}
