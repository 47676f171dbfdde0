// Stand-in for JSONObject (Defective Studios JSON library, global namespace): a small JSON tree over System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    private enum Kind
    {
        Null,
        String,
        Number,
        Bool,
        Object,
        Array
    }

    private Kind kind;
    /// <summary>
    /// The library exposes keys, n and b as public fields; this stub hides them, so callers can
    /// reach values only through GetField.
    /// </summary>
    private List<string> keys;
    private bool isInteger;
    private long i;
    private double n;
    private bool b;

    // Values of an object (in key order) or items of an array; null for null, string, number and bool.
    public List<JSONObject> list;
    public string str;

    public JSONObject()
    {
    }

    public JSONObject(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return;
        }
        try
        {
            JsonDocumentOptions options = new JsonDocumentOptions
            {
                AllowTrailingCommas = true,
                CommentHandling = JsonCommentHandling.Skip
            };
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                CopyFrom(FromElement(doc.RootElement));
            }
        }
        catch (JsonException)
        {
            // Unreadable text gives a null object, as the original library does not throw either.
        }
    }

    private void CopyFrom(JSONObject other)
    {
        kind = other.kind;
        keys = other.keys;
        list = other.list;
        str = other.str;
        isInteger = other.isInteger;
        i = other.i;
        n = other.n;
        b = other.b;
    }

    private static JSONObject FromElement(JsonElement e)
    {
        JSONObject o = new JSONObject();
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                o.kind = Kind.Object;
                o.keys = new List<string>();
                o.list = new List<JSONObject>();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    o.keys.Add(p.Name);
                    o.list.Add(FromElement(p.Value));
                }
                break;
            case JsonValueKind.Array:
                o.kind = Kind.Array;
                o.list = new List<JSONObject>();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    o.list.Add(FromElement(item));
                }
                break;
            case JsonValueKind.String:
                o.kind = Kind.String;
                o.str = e.GetString();
                break;
            case JsonValueKind.Number:
                o.kind = Kind.Number;
                if (e.TryGetInt64(out long l))
                {
                    o.isInteger = true;
                    o.i = l;
                    o.n = l;
                }
                else
                {
                    o.n = e.GetDouble();
                    o.i = (long)o.n;
                }
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                o.kind = Kind.Bool;
                o.b = e.GetBoolean();
                break;
        }
        return o;
    }

    private static JSONObject Integer(long value)
    {
        return new JSONObject { kind = Kind.Number, isInteger = true, i = value, n = value };
    }

    private void MakeObject()
    {
        if (kind == Kind.Object)
        {
            return;
        }
        kind = Kind.Object;
        keys = new List<string>();
        list = new List<JSONObject>();
        str = null;
    }

    public void AddField(string name, JSONObject obj)
    {
        MakeObject();
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    public void AddField(string name, string val)
    {
        AddField(name, val == null ? new JSONObject() : new JSONObject { kind = Kind.String, str = val });
    }

    public void AddField(string name, bool val)
    {
        AddField(name, new JSONObject { kind = Kind.Bool, b = val });
    }

    public void AddField(string name, int val)
    {
        AddField(name, Integer(val));
    }

    public void AddField(string name, long val)
    {
        AddField(name, Integer(val));
    }

    public void Add(JSONObject obj)
    {
        if (obj == null)
        {
            return;
        }
        if (kind != Kind.Array)
        {
            kind = Kind.Array;
            keys = null;
            list = new List<JSONObject>();
            str = null;
        }
        list.Add(obj);
    }

    public bool HasField(string name)
    {
        return kind == Kind.Object && keys.Contains(name);
    }

    public JSONObject GetField(string name)
    {
        if (kind != Kind.Object)
        {
            return null;
        }
        int index = keys.IndexOf(name);
        return index < 0 ? null : list[index];
    }

    public bool GetField(out string field, string name, string fallback)
    {
        JSONObject o = GetField(name);
        if (o != null && o.kind == Kind.String)
        {
            field = o.str;
            return true;
        }
        field = fallback;
        return false;
    }

    public bool GetField(out bool field, string name, bool fallback)
    {
        JSONObject o = GetField(name);
        if (o != null && o.kind == Kind.Bool)
        {
            field = o.b;
            return true;
        }
        field = fallback;
        return false;
    }

    public bool GetField(out int field, string name, int fallback)
    {
        JSONObject o = GetField(name);
        if (o != null && o.kind == Kind.Number)
        {
            field = o.isInteger ? (int)o.i : (int)o.n;
            return true;
        }
        field = fallback;
        return false;
    }

    public bool GetField(out long field, string name, long fallback)
    {
        JSONObject o = GetField(name);
        if (o != null && o.kind == Kind.Number)
        {
            field = o.isInteger ? o.i : (long)o.n;
            return true;
        }
        field = fallback;
        return false;
    }

    public override string ToString()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private void Write(Utf8JsonWriter writer)
    {
        switch (kind)
        {
            case Kind.Object:
                writer.WriteStartObject();
                for (int k = 0; k < list.Count; k++)
                {
                    writer.WritePropertyName(keys[k]);
                    list[k].Write(writer);
                }
                writer.WriteEndObject();
                break;
            case Kind.Array:
                writer.WriteStartArray();
                foreach (JSONObject item in list)
                {
                    item.Write(writer);
                }
                writer.WriteEndArray();
                break;
            case Kind.String:
                writer.WriteStringValue(str);
                break;
            case Kind.Number:
                if (isInteger)
                {
                    writer.WriteNumberValue(i);
                }
                else if (double.IsFinite(n))
                {
                    writer.WriteNumberValue(n);
                }
                else
                {
                    writer.WriteNullValue();
                }
                break;
            case Kind.Bool:
                writer.WriteBooleanValue(b);
                break;
            default:
                writer.WriteNullValue();
                break;
        }
    }
}
