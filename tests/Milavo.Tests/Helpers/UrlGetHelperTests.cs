/*
 * Tests UrlGetHelper against a real HttpListener on a free loopback port. Each test starts reply
 * before making the call, so the listener is already waiting for exactly one request, then awaits
 * it to check the method, path, headers, content type and body the helper sent. The cases cover
 * GET with default headers, JSON and multipart POST, form-encoded Exec, a non-success status, the
 * DI registration, and Cuttly without a key.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Milavo.Common.Helpers;

namespace Milavo.Tests.Helpers;

public class UrlGetHelperTests : IDisposable
{
    private record Received(string Method, string Path, WebHeaderCollection Headers, string ContentType, string Body);

    /// <summary>
    /// Its properties read and write as "name" and "count" in the JSON the tests send and expect.
    /// </summary>
    public class Item
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    private readonly HttpListener listener = new();
    private readonly string url;

    public UrlGetHelperTests()
    {
        // Port 0 lets the system pick a free port; the probe is stopped so the HttpListener can
        // bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        // HttpListener prefixes must end in "/", which the url keeps.
        listener.Prefixes.Add(url);
        listener.Start();
    }

    public void Dispose() => listener.Close();

    /// <summary>
    /// Answers the next request with the given status and body, and returns what it received.
    /// </summary>
    private async Task<Received> reply(int status, string body)
    {
        var ctx = await listener.GetContextAsync();
        var text = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
        var received = new Received(ctx.Request.HttpMethod, ctx.Request.Url.PathAndQuery, (WebHeaderCollection)ctx.Request.Headers, ctx.Request.ContentType, text);
        ctx.Response.StatusCode = status;
        await ctx.Response.OutputStream.WriteAsync(Encoding.UTF8.GetBytes(body));
        // Closing the response sends the status and body to the helper.
        ctx.Response.Close();
        return received;
    }

    [Fact]
    public async Task Get_SendsDefaultHeader_AndReadsTheBody()
    {
        var helper = new UrlGetHelper(url, new Dictionary<string, string> { ["X-App"] = "milavo" });
        // Not awaited here: the listener waits for the helper's request while the call below is
        // made.
        var server = reply(200, "{\"name\":\"dana\",\"count\":3}");

        var result = await helper.Get("items?id=1");

        var request = await server;
        Assert.Equal(("GET", "/items?id=1", "milavo"), (request.Method, request.Path, request.Headers["X-App"]));
        Assert.Equal(HttpStatusCode.OK, result.StatusCode);
        // RequestUrl holds the path relative to the base address, as it was passed in.
        Assert.Equal("/items?id=1", result.RequestUrl);
        var item = result.ContentAs<Item>();
        Assert.Equal(("dana", 3), (item.Name, item.Count));
    }

    [Fact]
    public async Task Post_SendsJsonBody_WithDefaultsLeftOut()
    {
        var server = reply(200, "");

        // Count is left at its default 0, so it is left out of the body, and Name is written as
        // "name".
        await new UrlGetHelper(url).Post("items", new Item { Name = "dana" });

        var request = await server;
        Assert.Equal("POST", request.Method);
        Assert.StartsWith("application/json", request.ContentType);
        Assert.Equal("{\"name\":\"dana\"}", request.Body);
    }

    [Fact]
    public async Task Post_WithFiles_SendsMultipartFormWithDataFieldsAndFiles()
    {
        var server = reply(200, "");

        await new UrlGetHelper(url).Post("upload", new Dictionary<string, string> { ["user"] = "dana" }, new Dictionary<string, byte[]> { ["report.txt"] = Encoding.UTF8.GetBytes("grade 3") });

        var request = await server;
        Assert.StartsWith("multipart/form-data", request.ContentType);
        Assert.Contains("name=user", request.Body);
        Assert.Contains("dana", request.Body);
        Assert.Contains("filename=report.txt", request.Body);
        Assert.Contains("grade 3", request.Body);
    }

    [Fact]
    public async Task Exec_WithDataAsParameters_SendsFormFields()
    {
        var server = reply(200, "");

        // The null note is left out, so only two fields are sent.
        await new UrlGetHelper(url).Exec(HttpMethod.Post, url + "form", new { user = "dana", grade = "3", note = (string)null }, dataAsParameters: true);

        var request = await server;
        Assert.Equal("application/x-www-form-urlencoded", request.ContentType);
        Assert.Equal("user=dana&grade=3", request.Body);
    }

    [Fact]
    public async Task NonSuccessStatus_ComesBackInResult_AndEmptyBodyReadsAsDefault()
    {
        var server = reply(404, "");

        var result = await new UrlGetHelper(url).Delete("items/7");

        await server;
        Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
        // A 404 does not throw, and an empty body reads as null.
        Assert.Null(result.ContentAs<Item>());
    }

    [Fact]
    public void AddUrlGetHelper_EveryResolveGivesTheOneConfiguredInstance()
    {
        var provider = new ServiceCollection()
            .AddUrlGetHelper(c =>
            {
                c.BaseAddress = url;
                c.DefaultHeaders = new Dictionary<string, string> { ["X-App"] = "milavo" };
            })
            .BuildServiceProvider();

        var first = provider.GetRequiredService<IUrlGetHelper>();

        // Every resolve gives the same instance, whose client carries the configured base address
        // and default header.
        Assert.Same(first, provider.GetRequiredService<IUrlGetHelper>());
        var client = ((UrlGetHelper)first).Client;
        Assert.Equal(new Uri(url), client.BaseAddress);
        Assert.Equal("milavo", client.DefaultRequestHeaders.GetValues("X-App").Single());
    }

    [Fact]
    public async Task CuttlyShortenAsync_WithoutKey_ReturnsTheUrl()
    {
        // With an empty key the URL comes back as given, its space not encoded.
        Assert.Equal("https://edulo.example/a b", await CuttlyHelper.ShortenAsync("", "https://edulo.example/a b"));
    }
}
