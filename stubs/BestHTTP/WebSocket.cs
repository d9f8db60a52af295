// Stands in for BestHTTP's WebSocket namespace (imported by the game, nothing in it used).
namespace BestHTTP.WebSocket
{
    internal class WebSocketNamespace
    {
    }
}
