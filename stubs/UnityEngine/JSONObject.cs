// Stand-in for JSONObject, the Defective Studios JSON asset (global namespace): the members the
// scripts use. It parses for real (System.Text.Json reads the text); text that is not JSON
// gives a null object, as the asset does.
using System.Collections.Generic;
using System.Text.Json;

public class JSONObject
{
    JsonValueKind kind;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;

    public JSONObject(string str)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(str)) Read(doc.RootElement);
        }
        catch (JsonException) { kind = JsonValueKind.Null; }
    }

    JSONObject(JsonElement e) { Read(e); }

    void Read(JsonElement e)
    {
        kind = e.ValueKind;
        if (kind == JsonValueKind.String) str = e.GetString();
        else if (kind == JsonValueKind.Array)
        {
            list = new List<JSONObject>();
            foreach (JsonElement item in e.EnumerateArray()) list.Add(new JSONObject(item));
        }
        else if (kind == JsonValueKind.Object)
        {
            list = new List<JSONObject>();
            keys = new List<string>();
            foreach (JsonProperty p in e.EnumerateObject()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
        }
    }

    public bool IsNull { get { return kind == JsonValueKind.Null; } }
    public bool IsArray { get { return kind == JsonValueKind.Array; } }

    // The field of that name of an object; null when there is none.
    public JSONObject this[string key]
    {
        get
        {
            int i = keys == null ? -1 : keys.IndexOf(key);
            return i < 0 ? null : list[i];
        }
    }
}
