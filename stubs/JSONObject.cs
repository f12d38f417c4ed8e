// Stands in for the JSONObject library that the scripts keep their saved data in:
// a small JSON tree (objects, arrays, numbers, booleans, strings, null), written from its callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	public Type type = Type.NULL;
	public float n;
	public bool b;

	string str;
	List<string> keys;
	List<JSONObject> list;

	public JSONObject() { }

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.OBJECT || t == Type.ARRAY) {
			list = new List<JSONObject>();
			if (t == Type.OBJECT)
				keys = new List<string>();
		}
	}

	public JSONObject(string json) : this(json, -2, false, false) { }

	// maxDepth, storeExcessLevels and strict belong to the library; the stand-in ignores them.
	// Text that is not JSON gives a NULL object.
	public JSONObject(string json, int maxDepth, bool storeExcessLevels, bool strict)
	{
		if (string.IsNullOrEmpty(json))
			return;
		int pos = 0;
		try {
			JSONObject parsed = Parse(json, ref pos);
			SkipSpace(json, ref pos);
			if (pos != json.Length)
				throw new FormatException("text after the JSON value");
			CopyFrom(parsed);
		} catch (FormatException) {
			type = Type.NULL;
		}
	}

	public JSONObject this[string name] {
		get { return GetField(name); }
	}

	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT)
			return null;
		int i = keys.IndexOf(name);
		return i < 0 ? null : list[i];
	}

	public void AddField(string name, int value) { AddField(name, Number(value)); }
	public void AddField(string name, float value) { AddField(name, Number(value)); }
	public void AddField(string name, bool value) { AddField(name, Bool(value)); }

	public void AddField(string name, JSONObject value)
	{
		if (type != Type.OBJECT) {
			type = Type.OBJECT;
			keys = new List<string>();
			list = new List<JSONObject>();
		}
		keys.Add(name);
		list.Add(value ?? new JSONObject());
	}

	public void SetField(string name, int value) { SetField(name, Number(value)); }
	public void SetField(string name, float value) { SetField(name, Number(value)); }
	public void SetField(string name, bool value) { SetField(name, Bool(value)); }

	public void SetField(string name, JSONObject value)
	{
		int i = type == Type.OBJECT ? keys.IndexOf(name) : -1;
		if (i < 0)
			AddField(name, value);
		else
			list[i] = value ?? new JSONObject();
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		Print(sb);
		return sb.ToString();
	}

	static JSONObject Number(float value)
	{
		JSONObject o = new JSONObject(Type.NUMBER);
		o.n = value;
		return o;
	}

	static JSONObject Bool(bool value)
	{
		JSONObject o = new JSONObject(Type.BOOL);
		o.b = value;
		return o;
	}

	void CopyFrom(JSONObject o)
	{
		type = o.type; n = o.n; b = o.b; str = o.str; keys = o.keys; list = o.list;
	}

	void Print(StringBuilder sb)
	{
		switch (type) {
		case Type.NUMBER:
			if (float.IsNaN(n) || float.IsInfinity(n))
				sb.Append("null");
			else if (n == Math.Floor(n) && Math.Abs(n) < 1e15)
				sb.Append(((long)n).ToString(CultureInfo.InvariantCulture));
			else
				sb.Append(n.ToString("R", CultureInfo.InvariantCulture));
			break;
		case Type.BOOL:
			sb.Append(b ? "true" : "false");
			break;
		case Type.STRING:
			PrintString(sb, str);
			break;
		case Type.BAKED:
			sb.Append(str);
			break;
		case Type.OBJECT:
			sb.Append('{');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0)
					sb.Append(',');
				PrintString(sb, keys[i]);
				sb.Append(':');
				list[i].Print(sb);
			}
			sb.Append('}');
			break;
		case Type.ARRAY:
			sb.Append('[');
			for (int i = 0; i < list.Count; i++) {
				if (i > 0)
					sb.Append(',');
				list[i].Print(sb);
			}
			sb.Append(']');
			break;
		default:
			sb.Append("null");
			break;
		}
	}

	static void PrintString(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s ?? string.Empty) {
			switch (c) {
			case '"': sb.Append("\\\""); break;
			case '\\': sb.Append("\\\\"); break;
			case '\n': sb.Append("\\n"); break;
			case '\r': sb.Append("\\r"); break;
			case '\t': sb.Append("\\t"); break;
			default:
				if (c < ' ')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
				break;
			}
		}
		sb.Append('"');
	}

	static void SkipSpace(string s, ref int pos)
	{
		while (pos < s.Length && char.IsWhiteSpace(s[pos]))
			pos++;
	}

	static FormatException Bad(int pos)
	{
		return new FormatException("not JSON at " + pos);
	}

	static JSONObject Parse(string s, ref int pos)
	{
		SkipSpace(s, ref pos);
		if (pos >= s.Length)
			throw Bad(pos);
		char c = s[pos];
		if (c == '{') {
			JSONObject o = new JSONObject(Type.OBJECT);
			pos++;
			SkipSpace(s, ref pos);
			if (pos < s.Length && s[pos] == '}') {
				pos++;
				return o;
			}
			while (true) {
				SkipSpace(s, ref pos);
				if (pos >= s.Length || s[pos] != '"')
					throw Bad(pos);
				string key = ParseString(s, ref pos);
				SkipSpace(s, ref pos);
				if (pos >= s.Length || s[pos] != ':')
					throw Bad(pos);
				pos++;
				o.AddField(key, Parse(s, ref pos));
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == ',') {
					pos++;
					continue;
				}
				if (pos < s.Length && s[pos] == '}') {
					pos++;
					return o;
				}
				throw Bad(pos);
			}
		}
		if (c == '[') {
			JSONObject a = new JSONObject(Type.ARRAY);
			pos++;
			SkipSpace(s, ref pos);
			if (pos < s.Length && s[pos] == ']') {
				pos++;
				return a;
			}
			while (true) {
				a.list.Add(Parse(s, ref pos));
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == ',') {
					pos++;
					continue;
				}
				if (pos < s.Length && s[pos] == ']') {
					pos++;
					return a;
				}
				throw Bad(pos);
			}
		}
		if (c == '"') {
			JSONObject t = new JSONObject(Type.STRING);
			t.str = ParseString(s, ref pos);
			return t;
		}
		if (Word(s, ref pos, "true"))
			return Bool(true);
		if (Word(s, ref pos, "false"))
			return Bool(false);
		if (Word(s, ref pos, "null"))
			return new JSONObject();
		int start = pos;
		while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
			pos++;
		float value;
		if (pos == start || !float.TryParse(s.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			throw Bad(start);
		return Number(value);
	}

	static bool Word(string s, ref int pos, string word)
	{
		if (string.CompareOrdinal(s, pos, word, 0, word.Length) != 0)
			return false;
		pos += word.Length;
		return true;
	}

	static string ParseString(string s, ref int pos)
	{
		StringBuilder sb = new StringBuilder();
		pos++;
		while (pos < s.Length) {
			char c = s[pos++];
			if (c == '"')
				return sb.ToString();
			if (c != '\\') {
				sb.Append(c);
				continue;
			}
			if (pos >= s.Length)
				break;
			char e = s[pos++];
			switch (e) {
			case 'n': sb.Append('\n'); break;
			case 'r': sb.Append('\r'); break;
			case 't': sb.Append('\t'); break;
			case 'b': sb.Append('\b'); break;
			case 'f': sb.Append('\f'); break;
			case 'u':
				int code;
				if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
					throw Bad(pos);
				sb.Append((char)code);
				pos += 4;
				break;
			default: sb.Append(e); break;
			}
		}
		throw Bad(pos);
	}
}
