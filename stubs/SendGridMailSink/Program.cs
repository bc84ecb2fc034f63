// Stand-in for the SendGrid mail service (v3 Web API), which is not reached here: takes POST /v3/mail/send as
// the SendGrid client sends it and writes each message as one text file into the folder `MailFolder`
// (start.sh passes it, and --urls).
using System.Text;
using System.Text.Json;

// Accepts with 202 any JSON object body, whatever fields it has or lacks, and never checks an
// Authorization header. SendGrid answers a request without a valid API key with 401, and one
// missing required fields such as personalizations or from with 400.
var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

var app = builder.Build();
var mailFolder = app.Configuration["MailFolder"]!;
Directory.CreateDirectory(mailFolder);

app.MapPost("/v3/mail/send", async (HttpRequest request, ILogger<Program> logger) =>
{
    JsonDocument body;
    try
    {
        body = await JsonDocument.ParseAsync(request.Body);
    }
    catch (JsonException)
    {
        return Results.BadRequest();
    }

    using (body)
    {
        var root = body.RootElement;
        if (root.ValueKind != JsonValueKind.Object)
            return Results.BadRequest();

        var to = new List<string>();
        string? subject = Text(root, "subject");
        if (root.TryGetProperty("personalizations", out var personalizations) && personalizations.ValueKind == JsonValueKind.Array)
        {
            foreach (var personalization in personalizations.EnumerateArray())
            {
                if (personalization.TryGetProperty("to", out var recipients) && recipients.ValueKind == JsonValueKind.Array)
                    to.AddRange(recipients.EnumerateArray().Select(Address));
                subject ??= Text(personalization, "subject");
            }
        }

        var text = new StringBuilder();
        text.AppendLine($"From: {(root.TryGetProperty("from", out var from) ? Address(from) : string.Empty)}");
        text.AppendLine($"To: {string.Join(", ", to)}");
        text.AppendLine($"Subject: {subject}");
        if (root.TryGetProperty("content", out var content) && content.ValueKind == JsonValueKind.Array)
        {
            foreach (var part in content.EnumerateArray())
            {
                text.AppendLine();
                text.AppendLine(Text(part, "value"));
            }
        }

        var file = Path.Combine(mailFolder, $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}-{Guid.NewGuid():N}.txt");
        await File.WriteAllTextAsync(file, text.ToString());
        logger.LogInformation("Wrote mail to {To} in {File}", string.Join(", ", to), file);
        return Results.StatusCode(StatusCodes.Status202Accepted);
    }
});

app.Run();

static string? Text(JsonElement element, string name) =>
    element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String
        ? value.GetString()
        : null;

static string Address(JsonElement element)
{
    var email = Text(element, "email") ?? string.Empty;
    return Text(element, "name") is { Length: > 0 } name ? $"{name} <{email}>" : email;
}
