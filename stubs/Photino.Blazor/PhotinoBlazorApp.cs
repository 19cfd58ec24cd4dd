// Stand-in for Photino.Blazor's app builder and app (Photino.Native needs glibc 2.38, which these
// machines lack). It drives the same Blazor WebView machinery, WebViewManager, and lets a browser
// tab play the webview: Run serves the host page and assets on 127.0.0.1 and carries the webview's
// messages over a WebSocket.
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;
using Photino.NET;

namespace Photino.Blazor
{
    public class PhotinoBlazorAppBuilder
    {
        public IServiceCollection Services { get; } = new ServiceCollection();

        public RootComponentList RootComponents { get; } = new();

        public static PhotinoBlazorAppBuilder CreateDefault(string[]? args = null)
        {
            var builder = new PhotinoBlazorAppBuilder();
            builder.Services.AddBlazorWebView();
            return builder;
        }

        public PhotinoBlazorApp Build() => new(Services.BuildServiceProvider(), RootComponents);
    }

    public class RootComponentList
    {
        internal List<(Type Type, string Selector)> Components { get; } = new();

        public void Add<TComponent>(string selector) where TComponent : IComponent => Components.Add((typeof(TComponent), selector));
    }

    public class PhotinoBlazorApp
    {
        /// <summary>The port of the page that stands in for the window; the default is 5080.</summary>
        public const string PortVariable = "PHOTINO_STANDIN_PORT";

        private readonly RootComponentList rootComponents;

        internal PhotinoBlazorApp(IServiceProvider services, RootComponentList rootComponents)
        {
            Services = services;
            this.rootComponents = rootComponents;
        }

        public IServiceProvider Services { get; }

        public PhotinoWindow MainWindow { get; } = new();

        /// <summary>Serves the app until the process ends.</summary>
        public void Run()
        {
            string port = Environment.GetEnvironmentVariable(PortVariable) ?? "5080";
            var baseUri = new Uri($"http://127.0.0.1:{port}/");
            var files = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "wwwroot"));
            var manager = new BrowserTabWebViewManager(Services, baseUri, files);
            foreach (var (type, selector) in rootComponents.Components)
                _ = manager.AddRootComponentAsync(type, selector, ParameterView.Empty);
            manager.Navigate("/");

            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls(baseUri.ToString());
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var web = builder.Build();
            web.UseWebSockets();
            web.Run(async context =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                {
                    await manager.Respond(context);
                    return;
                }
                using WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
                await manager.Attach(socket, context.RequestAborted);
            });

            Console.WriteLine($"{MainWindow.Title}: open {baseUri} in a browser.");
            web.Run();
        }
    }

    /// <summary>
    /// The webview of one browser tab: the latest tab to connect receives the messages.
    /// </summary>
    internal sealed class BrowserTabWebViewManager : WebViewManager
    {
        // What a webview host injects into the page: the pipe that blazor.webview.js talks through.
        private const string ExternalScript = """
            <script>
              (function () {
                var socket = new WebSocket('ws://' + location.host + '/_webview'), queue = [], handlers = [];
                socket.onopen = function () { queue.forEach(function (m) { socket.send(m); }); queue = []; };
                socket.onmessage = function (e) { handlers.forEach(function (h) { h(e.data); }); };
                socket.onclose = function () { document.title = 'Disconnected: ' + document.title; };
                window.external = {
                  sendMessage: function (m) { if (socket.readyState === 1) socket.send(m); else queue.push(m); },
                  receiveMessage: function (h) { handlers.push(h); }
                };
              })();
            </script>
            """;

        private readonly Uri baseUri;
        private readonly Channel<string> outgoing = Channel.CreateUnbounded<string>();
        private CancellationTokenSource? attached;

        public BrowserTabWebViewManager(IServiceProvider services, Uri baseUri, IFileProvider files)
            : base(services, Dispatcher.CreateDefault(), baseUri, files, new JSComponentConfigurationStore(), "index.html")
        {
            this.baseUri = baseUri;
        }

        protected override void NavigateCore(Uri absoluteUri) => Console.WriteLine($"Navigate to {absoluteUri}");

        // Called on the renderer's dispatcher, which must not wait on the socket: the message is
        // queued, and the tab's own loop sends it. With no tab open, it is dropped, as a webview
        // between two pages drops it.
        protected override void SendMessage(string message)
        {
            if (Volatile.Read(ref attached) != null)
                outgoing.Writer.TryWrite(message);
        }

        /// <summary>Carries the messages of a tab until it closes or another tab attaches.</summary>
        public async Task Attach(WebSocket webSocket, CancellationToken aborted)
        {
            var tab = CancellationTokenSource.CreateLinkedTokenSource(aborted);
            Interlocked.Exchange(ref attached, tab)?.Cancel();
            while (outgoing.Reader.TryRead(out _))
            {
            }
            Task sending = Task.Run(async () =>
            {
                await foreach (string message in outgoing.Reader.ReadAllAsync(tab.Token))
                    await webSocket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, tab.Token);
            });

            var buffer = new byte[64 * 1024];
            var message = new MemoryStream();
            try
            {
                while (!sending.IsCompleted)
                {
                    WebSocketReceiveResult result = await webSocket.ReceiveAsync(buffer, tab.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    message.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                        continue;
                    MessageReceived(baseUri, Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                }
            }
            catch (Exception exception) when (exception is WebSocketException or OperationCanceledException)
            {
            }
            Interlocked.CompareExchange(ref attached, null, tab);
            tab.Cancel();
            await sending.ContinueWith(_ => { });
        }

        public async Task Respond(HttpContext context)
        {
            string uri = new Uri(baseUri, context.Request.Path + context.Request.QueryString).ToString();
            if (!TryGetResponseContent(uri, true, out int status, out _, out Stream content, out IDictionary<string, string> headers))
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }

            context.Response.StatusCode = status;
            foreach (var (name, value) in headers)
            {
                if (!name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                    context.Response.Headers[name] = value;
            }

            await using (content)
            {
                if (!context.Response.ContentType?.StartsWith("text/html") ?? true)
                {
                    await content.CopyToAsync(context.Response.Body);
                    return;
                }

                string page = await new StreamReader(content).ReadToEndAsync();
                int firstScript = page.IndexOf("<script", StringComparison.OrdinalIgnoreCase);
                await context.Response.WriteAsync(firstScript < 0 ? page : page.Insert(firstScript, ExternalScript));
            }
        }
    }
}

namespace Photino.NET
{
    /// <summary>
    /// Stand-in for Photino's native window: a browser tab has no size, icon, dev-tools or log
    /// settings, so those calls only chain; the title names the served page.
    /// </summary>
    public class PhotinoWindow
    {
        public string Title { get; private set; } = string.Empty;

        public PhotinoWindow SetSize(int width, int height) => this;

        public PhotinoWindow SetDevToolsEnabled(bool devToolsEnabled) => this;

        public PhotinoWindow SetLogVerbosity(int verbosity) => this;

        public PhotinoWindow SetIconFile(string iconFile) => this;

        public PhotinoWindow SetTitle(string title)
        {
            Title = title;
            return this;
        }

        /// <summary>A native dialog in Photino; here the title and text go to standard error.</summary>
        public void ShowMessage(string title, string text) => Console.Error.WriteLine($"{title}: {text}");
    }
}
