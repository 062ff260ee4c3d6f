// Stand-in for the backend of the Milavo offline app, which cannot be had here. It answers the
// app from data.json (one family account, in the app's own JSON format) and keeps in memory what
// the app sends:
// - REST under /v1 (IRestApi): ping, sign-in, the account's data and trivia, the view, exam and
//   challenge logs; the sign-in is a stand-in that knows the data file's email and password only;
// - the SignalR hub /v1/video-hub (LogVideoEvent);
// - gRPC-web (the app's OfflineData contract): TrialData never finds a trial account, Report is kept;
// - the file store under /files: a blank picture, video (zipped) and PDF for each asset in the data,
//   and a stand-in installer.
// Start: dotnet run --project stubs/backend -- --urls http://127.0.0.1:5080 [--AppVersion 1.2.0.0]
using System.Buffers;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.IO.Pipelines;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Google.Protobuf.WellKnownTypes;
using Grpc.AspNetCore.Web;
using Grpc.Core;
using Microsoft.AspNetCore.Server.Kestrel.Core.Features;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.SignalR;
using Milavo.Common.Helpers;
using Milavo.Grpc.OfflineData;

namespace Milavo.Backend.Stub;

public static class Backend
{
    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// The app's version that ping announces; by default not newer than the app, so no update
    /// starts.
    /// </summary>
    public const string DefaultAppVersion = "1.0.0.0";

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSingleton<Received>();
        builder.Services.AddSignalR();
        builder.Services.AddGrpc();
        // The app's gRPC-web channel speaks HTTP/2 with prior knowledge on http://, where Kestrel
        // would take HTTP/1.1; such a connection is marked as having agreed on "h2", and its
        // requests keep their http scheme.
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            kestrel.AllowAlternateSchemes = true;
            kestrel.ConfigureEndpointDefaults(listen => listen.Use(next => async connection =>
            {
                if (await startsWithHttp2Preface(connection.Transport.Input))
                {
                    connection.Features.Set<ITlsConnectionFeature>(PriorKnowledgeHttp2.Instance);
                    connection.Features.Set<ITlsApplicationProtocolFeature>(PriorKnowledgeHttp2.Instance);
                }
                await next(connection);
            }));
        });
        var app = builder.Build();

        var file = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")))!;
        var account = file["account"]!;
        var accountUid = Guid.Parse((string)account["uid"]!);
        var assets = assetsOf(file["data"]!).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var filesFolder = Path.Combine(AppContext.BaseDirectory, "files");

        var api = app.MapGroup("/v1");
        api.MapGet("/ping/offline", () => app.Configuration["AppVersion"] ?? DefaultAppVersion);
        api.MapPost("/auth/offline-login", (JsonObject req) =>
        {
            if (((string?)req["trialUid"]).HasValue())
                return result(2, "גרסת הניסיון אינה זמינה");
            if (!string.Equals((string?)req["email"], (string?)file["email"], StringComparison.OrdinalIgnoreCase)
                || (string?)req["pwd"] != (string?)file["password"])
                return result(1, "שם המשתמש או הסיסמה שגויים");
            var token = JwtHelper.GenerateJwtToken(new List<Claim> { new(ClaimTypes.NameIdentifier, accountUid.ToString()) });
            return result(0, "", new JsonObject { ["a"] = account.DeepClone(), ["t"] = token.AccessToken });
        });
        api.MapPost("/offline-data", (JsonObject req) => ofAccount(req, file["data"]!));
        api.MapPost("/offline-data-trivia", (JsonObject req) => ofAccount(req, file["dataTrivia"]!));
        api.MapPost("/logs/view", (JsonObject req, Received received) => keep(received.ViewLogs, new("rest", req)));
        api.MapPost("/offline-exam", (JsonObject req, Received received) => isAccount(req) ? keep(received.Exams, req) : result(404, "Not Found"));
        api.MapPost("/offline-challenge/1", (JsonObject req, Received received) => keep(received.Challenges, req));
        api.MapHub<VideoHub>("/video-hub");

        app.UseGrpcWeb(new GrpcWebOptions { DefaultEnabled = true });
        app.MapGrpcService<OfflineDataService>();

        app.MapGet("/files/videos/{asset}/{name}", (string asset, string name) =>
        {
            if (!assets.Contains(asset))
                return Results.NotFound();
            return name switch
            {
                "001.jpg" => Results.File(Path.Combine(filesFolder, "blank.jpg"), "image/jpeg"),
                "main.pdf" => Results.File(Path.Combine(filesFolder, "blank.pdf"), "application/pdf"),
                "main.zip" => Results.File(zipped($"{asset}.mp4", Path.Combine(filesFolder, "blank.mp4")), "application/zip"),
                _ => Results.NotFound()
            };
        });
        app.MapGet("/files/Milavo.OfflineApp-{version}.msi", (string version) =>
            Results.File(Encoding.UTF8.GetBytes($"Stand-in installer of version {version}"), "application/octet-stream"));

        return app;

        JsonObject ofAccount(JsonObject req, JsonNode data) => isAccount(req) ? result(0, "", data) : result(404, "Not Found");

        bool isAccount(JsonObject req) => Guid.TryParse((string?)req["accountUid"], out var uid) && uid == accountUid;
    }

    private static JsonObject result(int code, string msg = "", JsonNode? data = null) =>
        new() { ["code"] = code, ["msg"] = msg, ["data"] = data?.DeepClone() };

    private static JsonObject keep<T>(ConcurrentQueue<T> store, T item)
    {
        store.Enqueue(item);
        return result(0);
    }

    /// <summary>
    /// Every "asset" in the data: the users' own videos and their courses' videos.
    /// </summary>
    private static IEnumerable<string> assetsOf(JsonNode? node) => node switch
    {
        JsonObject obj => obj.SelectMany(p => p.Key == "asset" ? new[] { (string)p.Value! } : assetsOf(p.Value)),
        JsonArray array => array.SelectMany(assetsOf),
        _ => []
    };

    /// <summary>
    /// Looks at the first bytes without taking them: HTTP/2 opens with "PRI * HTTP/2.0", which no
    /// HTTP/1.1 request does.
    /// </summary>
    private static async Task<bool> startsWithHttp2Preface(PipeReader input)
    {
        var read = await input.ReadAsync();
        while (read.Buffer.Length < 3 && !read.IsCompleted)
        {
            input.AdvanceTo(read.Buffer.Start, read.Buffer.End);
            read = await input.ReadAsync();
        }
        var isHttp2 = read.Buffer.Length >= 3 && read.Buffer.Slice(0, 3).ToArray().SequenceEqual("PRI"u8.ToArray());
        input.AdvanceTo(read.Buffer.Start);
        return isHttp2;
    }

    private sealed class PriorKnowledgeHttp2 : ITlsConnectionFeature, ITlsApplicationProtocolFeature
    {
        public static readonly PriorKnowledgeHttp2 Instance = new();
        public X509Certificate2? ClientCertificate { get; set; }
        public ReadOnlyMemory<byte> ApplicationProtocol => "h2"u8.ToArray();
        public Task<X509Certificate2?> GetClientCertificateAsync(CancellationToken cancellationToken) => Task.FromResult<X509Certificate2?>(null);
    }

    private static byte[] zipped(string entryName, string path)
    {
        using var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        using (var entry = zip.CreateEntry(entryName).Open())
        {
            entry.Write(File.ReadAllBytes(path));
        }
        return stream.ToArray();
    }
}

/// <summary>
/// What the app sent, in the order it came.
/// </summary>
public class Received
{
    public record ViewLog(string Via, JsonNode Payload);

    public ConcurrentQueue<ViewLog> ViewLogs { get; } = new();
    public ConcurrentQueue<JsonNode> Exams { get; } = new();
    public ConcurrentQueue<JsonNode> Challenges { get; } = new();
    public ConcurrentQueue<ReportRequest> Reports { get; } = new();
}

public class VideoHub(Received received) : Hub
{
    public void LogVideoEvent(JsonElement payload) => received.ViewLogs.Enqueue(new("hub", JsonNode.Parse(payload.GetRawText())!));
}

public class OfflineDataService(Received received) : OfflineData.OfflineDataBase
{
    /// <summary>
    /// No trial account answers here, so the trial stays behind its key.
    /// </summary>
    public override Task<LoginResponse> TrialData(TrialDataRequest request, ServerCallContext context) =>
        Task.FromResult(new LoginResponse { Unset = new Empty() });

    public override Task<Empty> Report(ReportRequest request, ServerCallContext context)
    {
        received.Reports.Enqueue(request);
        return Task.FromResult(new Empty());
    }
}
