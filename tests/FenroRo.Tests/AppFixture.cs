using System.Net;
using System.Net.Sockets;
using FenroRo.Backend;
using FenroRo.Device;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenroRo.Tests;

/// The server stand-in on a free port of 127.0.0.1 with the seed, one per test class.
public sealed class AppFixture : IAsyncLifetime
{
    WebApplication _server;
    public Data Data { get; private set; }
    public string Api { get; private set; }

    public async Task InitializeAsync()
    {
        Data = Data.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        _server = Server.Create(Data, "http://127.0.0.1:0");
        await _server.StartAsync();
        Api = _server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
    }

    /// Puts the seed's records back, so each test starts from the same data.
    public AppFixture Reseed()
    {
        var seed = Data.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        foreach (var list in typeof(Data).GetProperties().Where(p => p.CanWrite && p.PropertyType.IsGenericType))
            list.SetValue(Data, list.GetValue(seed));
        Data.MinAppVersion = seed.MinAppVersion;
        return this;
    }

    public async Task DisposeAsync() => await _server.DisposeAsync();

    /// A phone with its own preferences file (or the one given, to restart with a saved session).
    public Phone Phone(string prefs = null, string sms = null) =>
        new(Api, prefs ?? Path.Combine(Path.GetTempPath(), $"fenroro-test-{Guid.NewGuid():N}.json"), sms);

    /// An address on this machine where nothing listens: the server cannot be reached.
    public static Uri Unreachable()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return new Uri($"http://127.0.0.1:{port}");
    }

    public Phone LoggedIn(string user, string password, string sms = null)
    {
        var phone = Phone(sms: sms);
        phone.Execute($"type User Name = {user}");
        phone.Execute($"type Password = {password}");
        Assert.Contains("== TransactionsPage", phone.Execute("tap Login"));
        return phone;
    }
}
