// Stand-in for UnityEngine.PlayerPrefs and JsonUtility (Unity engine), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	// Kept in a JSON file ({"key": {"int": 1}}, {"float": 1.5} or {"string": "s"}), written on every change.
	public static class PlayerPrefs
	{
		static string path;
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) Open(Environment.GetEnvironmentVariable("GAME_PREFS") ?? "playerprefs.json");
				return values;
			}
		}

		internal static void Open(string file)
		{
			path = file;
			values = new Dictionary<string, object>();
			string json = File.Exists(file) ? File.ReadAllText(file) : "";
			if (json.Trim().Length == 0) return;
			foreach (var (key, node) in JsonNode.Parse(json).AsObject())
				foreach (var (kind, v) in node.AsObject())
					values[key] = kind == "int" ? v.GetValue<int>() : kind == "float" ? v.GetValue<float>() : (object)v.GetValue<string>();
		}

		public static void Save()
		{
			var root = new Dictionary<string, Dictionary<string, object>>();
			foreach (var (key, v) in Values)
				root[key] = new Dictionary<string, object> { [v is int ? "int" : v is float ? "float" : "string"] = v };
			File.WriteAllText(path, JsonSerializer.Serialize(root, new JsonSerializerOptions { WriteIndented = true }));
		}

		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	// Public fields and [SerializeField] private ones; no properties; enums as numbers.
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions
		{
			IncludeFields = true,
			NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Fields } }
		};

		static readonly JsonSerializerOptions pretty = new JsonSerializerOptions(options) { WriteIndented = true };

		/// <summary>
		/// The fields of any type are written here, nested ones included; Unity's JsonUtility
		/// writes a field of a custom class or struct type only when that type is marked
		/// [Serializable].
		/// </summary>
		static void Fields(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			for (int i = info.Properties.Count - 1; i >= 0; i--)
				if (!(info.Properties[i].AttributeProvider is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute)))
					info.Properties.RemoveAt(i);
			for (Type k = info.Type; k != null && k != typeof(object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsDefined(typeof(SerializeField)))
					{
						JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
						p.Get = f.GetValue;
						p.Set = f.SetValue;
						info.Properties.Add(p);
					}
		}

		public static string ToJson(object obj, bool prettyPrint = false) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}
}
