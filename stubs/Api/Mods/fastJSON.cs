// Stand-in for fastJSON, handed on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace fastJSON;

/// <summary>
/// fastJSON's ToObject applies these flags itself, while this stub passes only SerializeNullValues
/// on to Newtonsoft.Json and ignores UseOptimizedDatasetSchema and EnableAnonymousTypes.
/// </summary>
public sealed class JSONParameters
{
    public bool UseOptimizedDatasetSchema;
    public bool SerializeNullValues = true;
    public bool EnableAnonymousTypes;
}

public static class JSON
{
    public static string ToJSON(object obj) => JsonConvert.SerializeObject(obj);

    public static T ToObject<T>(string json, JSONParameters param) => JsonConvert.DeserializeObject<T>(json,
        new JsonSerializerSettings { NullValueHandling = param.SerializeNullValues ? NullValueHandling.Include : NullValueHandling.Ignore });

    /// <summary>Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, values plain values.</summary>
    public static object Parse(string json) => Plain(JToken.Parse(json));

    private static object Plain(JToken token) => token switch
    {
        JObject o => o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value)),
        JArray a => a.Select(Plain).ToList(),
        _ => ((JValue)token).Value,
    };
}
