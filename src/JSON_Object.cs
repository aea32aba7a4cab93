using System.Text.Json;

/// <summary>
/// One JSON object read by key: a string value comes back as it is, any other value as its raw
/// JSON, so a nested object can be read with a new JSON_Object.
/// </summary>
public class JSON_Object
{
    JsonElement root;

    public JSON_Object(string json)
    {
        root = JsonDocument.Parse(json).RootElement;
    }

    public string getString(string key)
    {
        if (!root.TryGetProperty(key, out JsonElement value) || value.ValueKind == JsonValueKind.Null)
        {
            return null;
        }
        return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
    }
}
