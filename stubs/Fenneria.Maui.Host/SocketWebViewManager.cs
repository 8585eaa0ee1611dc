// Stand-in for the BlazorWebView's native web view: a WebViewManager whose IPC goes over a WebSocket.
using System.Net.WebSockets;
using System.Text;
using System.Threading.Channels;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Extensions.FileProviders;
using BlazorDispatcher = Microsoft.AspNetCore.Components.Dispatcher;

namespace Fenneria.Maui.Host;

/// <summary>The WebViewManager of one browser page (load, reload or tab).</summary>
sealed class SocketWebViewManager(
    WebSocket socket, IServiceProvider services, BlazorDispatcher dispatcher, Uri baseUri,
    IFileProvider files, string hostPage, JSComponentConfigurationStore jsComponents)
    : WebViewManager(services, dispatcher, baseUri, files, jsComponents, hostPage)
{
    private readonly Uri _source = baseUri;
    private readonly Channel<string> _outbox = Channel.CreateUnbounded<string>(new() { SingleReader = true });

    // The browser has already loaded the page itself.
    protected override void NavigateCore(Uri absoluteUri) { }

    // Called on the dispatcher; the socket allows one sender at a time, so queue.
    protected override void SendMessage(string message) => _outbox.Writer.TryWrite(message);

    public async Task RunAsync(CancellationToken ct)
    {
        var sending = Task.Run(async () =>
        {
            await foreach (var m in _outbox.Reader.ReadAllAsync(ct))
                await socket.SendAsync(Encoding.UTF8.GetBytes(m), WebSocketMessageType.Text, true, ct);
        }, ct);
        var buffer = new byte[64 * 1024];
        var message = new MemoryStream();
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                var r = await socket.ReceiveAsync(buffer, ct);
                if (r.MessageType == WebSocketMessageType.Close) break;
                message.Write(buffer, 0, r.Count);
                if (!r.EndOfMessage) continue;
                // MessageReceived drops messages whose source is not under the app's base URI.
                MessageReceived(_source, Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
                message.SetLength(0);
            }
        }
        catch (Exception e) when (e is OperationCanceledException or WebSocketException) { }
        _outbox.Writer.TryComplete();
        try { await sending; } catch (Exception e) when (e is OperationCanceledException or WebSocketException) { }
    }
}
