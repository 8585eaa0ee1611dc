// Stand-in for the BlazorWebView's native bridge: window.external as blazor.webview.js expects it, over a WebSocket.
(() => {
  const ws = new WebSocket(`${location.protocol === 'https:' ? 'wss' : 'ws'}://${location.host}/_bwv`);
  const pending = [], callbacks = [];
  ws.onopen = () => pending.splice(0).forEach(m => ws.send(m));
  ws.onmessage = e => callbacks.forEach(cb => cb(e.data));
  ws.onclose = () => console.warn('blazor bridge closed');
  window.external = {
    sendMessage: m => ws.readyState === WebSocket.OPEN ? ws.send(m) : pending.push(m),
    receiveMessage: cb => callbacks.push(cb),
  };
  // MAUI's hosts call Blazor.start() themselves when the page says autostart="false".
  document.addEventListener('DOMContentLoaded', () => {
    const s = document.querySelector('script[src*="blazor.webview.js"]');
    if (s && s.getAttribute('autostart') === 'false') Blazor.start();
  });
})();
