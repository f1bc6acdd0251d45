// Stand-in for the conference backend: serves the sessions and tweets from its data folder and takes feedback forms.
// dotnet run --project stubs/backend -- --urls http://127.0.0.1:5080 [--data DIR]
using System.Text.Json.Nodes;

namespace DRABETRO.Backend;

public static class Backend
{
    public static WebApplication Create(string[] args)
    {
        var data = args.SkipWhile(a => a != "--data").Skip(1).FirstOrDefault() ?? Path.Combine(AppContext.BaseDirectory, "data");
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();
        string Read(string file) => File.ReadAllText(Path.Combine(data, file));

        app.MapGet("/sessions", () => Results.Text(Read("sessions.json"), "application/json"));
        app.MapGet("/twitter", () => Results.Text(Read("tweets.json"), "application/json"));
        app.MapPost("/feedback", async (HttpRequest request) =>
        {
            JsonNode form;
            List<int> stars;
            List<long> rated;
            try
            {
                form = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                var sessions = form["sessions"]?.AsArray() ?? new JsonArray();
                stars = sessions.Select(s => (int)s["stars"]).Append((int)form["catering"]).Append((int)form["organisation"]).ToList();
                rated = sessions.Select(s => (long)s["session"]["id"]).ToList();
            }
            catch (Exception e) when (e is System.Text.Json.JsonException || e is InvalidOperationException || e is NullReferenceException)
            {
                return Results.BadRequest("not a feedback form");
            }
            var known = JsonNode.Parse(Read("sessions.json")).AsArray().Select(s => (long)s["id"]).ToHashSet();
            if (stars.Any(s => s < 0 || s > 5))
                return Results.BadRequest("ratings go from 0 to 5");
            if (rated.Any(id => !known.Contains(id)))
                return Results.BadRequest("unknown session");

            var voucher = "DRB-" + Guid.NewGuid().ToString("N")[..8].ToUpperInvariant();
            Directory.CreateDirectory(Path.Combine(data, "feedback"));
            await File.WriteAllTextAsync(Path.Combine(data, "feedback", voucher + ".json"), form.ToJsonString());
            return Results.Text(voucher);
        });
        return app;
    }

    public static void Main(string[] args) => Create(args).Run();
}
