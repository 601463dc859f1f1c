// Stand-in for Godot's C# API: Variant, StringName, NodePath, the Godot collections and Json.
using System;
using System.Collections;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Godot
{
	public readonly struct Variant : IEquatable<Variant>
	{
		public enum Type { Nil, Bool, Int, Float, String }

		public object Obj { get; }

		internal Variant(object obj) { Obj = obj; }

		public static implicit operator Variant(bool from) => new(from);
		public static implicit operator Variant(int from) => new(from);
		public static implicit operator Variant(double from) => new(from);
		public static implicit operator Variant(string from) => new(from);
		public static implicit operator Variant(Color from) => new(from);
		public static implicit operator Variant(GodotObject from) => new(from);
		public static implicit operator Variant(Collections.Dictionary from) => new(from);

		public string AsString() => Obj?.ToString() ?? "";
		public int AsInt32() => Convert.ToInt32(Obj);
		public Collections.Dictionary AsGodotDictionary() => Obj as Collections.Dictionary ?? new();

		/// <summary>The value as the given type, as Godot converts a Variant for a parameter or property.</summary>
		internal object To(System.Type type)
		{
			if (type == typeof(Variant)) return this;
			if (Obj == null || type.IsInstanceOfType(Obj)) return Obj;
			if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(Obj));
			return Convert.ChangeType(Obj, type);
		}

		public bool Equals(Variant other) => Equals(Obj, other.Obj);
		public override bool Equals(object obj) => obj is Variant other && Equals(other);
		public override int GetHashCode() => Obj?.GetHashCode() ?? 0;
		public override string ToString() => AsString();
	}

	public sealed class StringName
	{
		private readonly string name;

		public StringName(string name) { this.name = name ?? ""; }

		public static implicit operator StringName(string from) => new(from);
		public static implicit operator string(StringName from) => from?.name;
		public static bool operator ==(StringName left, StringName right) => left?.name == right?.name;
		public static bool operator !=(StringName left, StringName right) => !(left == right);

		public override bool Equals(object obj) => obj is StringName other && other.name == name;
		public override int GetHashCode() => name.GetHashCode();
		public override string ToString() => name;
	}

	public sealed class NodePath
	{
		private readonly string path;

		public NodePath(string path) { this.path = path; }

		public static implicit operator NodePath(string from) => new(from);
		public static implicit operator string(NodePath from) => from.path;
		public override string ToString() => path;
	}

	public partial class Json : RefCounted
	{
		public Variant Data { get; private set; }

		public static string Stringify(Variant data, string indent = "", bool sortKeys = true, bool fullPrecision = false)
		{
			// The indent and fullPrecision arguments are ignored in this stub, so the output is
			// always compact, unlike Godot, where a non-empty indent spreads the text over
			// indented lines.
			return ToNode(data.Obj, sortKeys)?.ToJsonString() ?? "null";
		}

		public Error Parse(string jsonText, bool keepText = false)
		{
			try
			{
				// keepText is ignored in this stub; in Godot it keeps the parsed text for
				// GetParsedText.
				Data = FromNode(JsonNode.Parse(jsonText));
				return Error.Ok;
			}
			catch (JsonException)
			{
				return Error.ParseError;
			}
		}

		private static JsonNode ToNode(object value, bool sortKeys)
		{
			if (value is Variant variant) return ToNode(variant.Obj, sortKeys);
			if (value is IDictionary dictionary)
			{
				var entries = dictionary.Keys.Cast<object>().Select(key => (Key: key.ToString(), Value: dictionary[key]));
				if (sortKeys) entries = entries.OrderBy(entry => entry.Key, StringComparer.Ordinal);
				var result = new JsonObject();
				foreach (var (key, item) in entries) result[key] = ToNode(item, sortKeys);
				return result;
			}
			return value == null ? null : JsonValue.Create(value);
		}

		// Numbers come back as floats, as in Godot.
		private static Variant FromNode(JsonNode node)
		{
			switch (node)
			{
				case JsonObject obj:
					var dictionary = new Collections.Dictionary();
					foreach (var (key, item) in obj) dictionary[key] = FromNode(item);
					return dictionary;
				case JsonValue value when value.TryGetValue(out double number):
					return number;
				case JsonValue value when value.TryGetValue(out bool flag):
					return flag;
				case JsonValue value:
					return value.ToString();
				// A JSON array ends here as a Nil Variant in this stub, as null does, unlike
				// Godot, which parses an array into an Array.
				default:
					return default;
			}
		}
	}
}

namespace Godot.Collections
{
	public class Dictionary : System.Collections.Generic.Dictionary<Variant, Variant> { }

	public class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue>
	{
		public static implicit operator Variant(Dictionary<TKey, TValue> from) => new(from);
	}

	public class Array<T> : System.Collections.Generic.List<T>
	{
		public Array() { }
		public Array(System.Collections.Generic.IEnumerable<T> items) : base(items) { }
	}
}
