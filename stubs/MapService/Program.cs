// Stand-in for Tencent's map district service (GET /ws/district/v1/getchildren), serving the areas of districts.json.
using System.Text.Json.Nodes;

WebApplication app = WebApplication.Create(args);
string serviceKey = app.Configuration["key"] ?? "YOUR_MAP_SERVICE_KEY";
int limit = int.Parse(app.Configuration["limit"] ?? "5");
JsonArray provinces = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "districts.json"))).AsArray();
Queue<DateTime> served = new();

JsonNode Find(JsonArray areas, string id)
{
    foreach (JsonNode area in areas)
    {
        if ((string)area["id"] == id) return area;
        JsonNode found = area["children"] is JsonArray children ? Find(children, id) : null;
        if (found != null) return found;
    }
    return null;
}

app.MapGet("/ws/district/v1/getchildren", (string key, string id) =>
{
    if (key != serviceKey) return Results.Json(new { status = 311, message = "key格式错误" });
    lock (served)
    {
        while (served.Count > 0 && DateTime.UtcNow - served.Peek() >= TimeSpan.FromSeconds(1)) served.Dequeue();
        if (served.Count >= limit) return Results.Json(new { status = 120, message = "此key每秒请求量已达到上限" });
        served.Enqueue(DateTime.UtcNow);
    }
    JsonArray areas = id == null ? provinces : Find(provinces, id)?["children"]?.AsArray();
    if (areas == null || areas.Count == 0) return Results.Json(new { status = 363, message = "id无效或没有下级行政区划" });
    JsonArray result = new();
    foreach (JsonNode area in areas)
    {
        JsonObject copy = area.DeepClone().AsObject();
        copy.Remove("children");
        result.Add(copy);
    }
    // The data version here is a fixed string, whereas the real service reports the version of its
    // current data.
    return Results.Json(new { status = 0, message = "query ok", data_version = "20260801", result = new[] { result } });
});

app.Run();
