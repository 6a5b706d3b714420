/*
 * Notifies SpielManager when a client disconnects, then runs Mirror's default server-side
 * disconnect handling.
 */
using Mirror;

public class MyNetworkManager : NetworkManager
{
    public override void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        SpielManager.Instance.ClientDisconnect();
        base.OnServerDisconnect(conn);
    }
}
