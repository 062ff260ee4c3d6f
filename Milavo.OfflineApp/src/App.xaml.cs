/*
 * Builds a generic host with singleton OnlineService, LayoutViewModel and MainWindow, starts it,
 * creates OnlineService early, then shows the window bound to the view model. On exit, the page
 * and modal held in State are disposed before the host stops.
 */
using Milavo.OfflineApp.Services;
using Milavo.OfflineApp.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System.Windows;

namespace Milavo.OfflineApp;

public partial class App : Application
{
    private IHost? _host;


    protected override void OnStartup(StartupEventArgs e)
    {
        this._host = Host.CreateDefaultBuilder().ConfigureServices(services =>
        {
            services.AddSingleton<OnlineService>();

            services.AddSingleton<LayoutViewModel>();
            services.AddSingleton<MainWindow>(s => new MainWindow
            {
                DataContext = s.GetRequiredService<LayoutViewModel>()
            });

        }).Build();

        this._host.Start();

        // The result is discarded; resolving it only creates the singleton before the window
        // appears.
        this._host.Services.GetRequiredService<OnlineService>();

        this.MainWindow = this._host.Services.GetRequiredService<MainWindow>();
        this.MainWindow.Show();

        base.OnStartup(e);
    }

    protected override async void OnExit(ExitEventArgs e)
    {
        State.CurrPage?.Dispose();
        State.CurrModal?.Dispose();
        await this._host.StopAsync();
        this._host.Dispose();
        base.OnExit(e);
    }
}
