/*
 * Runs the backend stub app in-process on the loopback port TestSetup picked for the run, so the
 * offline app's REST client and hub reach it, and stops and disposes it when the test disposes
 * this object. Received gives what the stub recorded, taken from the app's own services.
 */
extern alias backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Backend = backend::Milavo.Backend.Stub.Backend;
using Received = backend::Milavo.Backend.Stub.Received;

namespace Milavo.Tests;

/// <summary>
/// The backend stand-in (stubs/backend), up on the run's API address until disposed.
/// </summary>
internal sealed class BackendStub : IAsyncDisposable
{
    public const string Email = "family@edulo.example";
    public const string Password = "milavo-2026";
    public static readonly Guid AccountUid = Guid.Parse("6f1c2a4e-8b3d-4c5e-9a7f-0d2e4b6c8a10");

    private readonly WebApplication app;

    private BackendStub(WebApplication app) => this.app = app;

    public Received Received => app.Services.GetRequiredService<Received>();

    public static async Task<BackendStub> StartAsync(string appVersion = Backend.DefaultAppVersion)
    {
        // The app version is passed as command-line configuration, and the log level is raised to
        // Warning to keep test output short.
        var app = Backend.Build(["--urls", $"http://127.0.0.1:{TestSetup.ApiPort}", "--AppVersion", appVersion, "--Logging:LogLevel:Default", "Warning"]);
        await app.StartAsync();
        return new BackendStub(app);
    }

    public async ValueTask DisposeAsync()
    {
        await app.StopAsync();
        await app.DisposeAsync();
    }
}
