/*
 * Starts two instances that share a lobby folder and a port, lets the host open a lobby and the
 * friend find it, join it and enter a name, and checks each side's screen.
 */
using Xunit;

// Hosting and joining through the lobbies of the Steam stand-in, shared by the instances
public class SteamTests
{
    [Fact]
    public void HostOpensALobbyThatAFriendFindsAndJoins()
    {
        string steam = Instance.NewFolder();
        // Both instances get the same free port and lobby folder, so they can reach each other.
        int port = Instance.FreePort();
        using Instance host = new Instance("Hanna", steamDir: steam, port: port), bob = new Instance("Bob", steamDir: steam, port: port);
        bob.Do("MainMenue.OpenLobbies");
        bob.ShowUntil("MainMenue.joinLoading \"No Friend Lobbies found...\"");

        // Only with a finished board
        host.Do("MainMenue.HostGame", "wait 0.2");
        // Without a finished board HostGame leaves the main menu on screen.
        Assert.Contains("MainMenue.versionTXT", host.Show());
        // The board is copied into the running host's folder, and the next HostGame finds it.
        TestBoards.CopyTo(host.DataPath, "Quiz");
        host.Do("MainMenue.HostGame");
        host.ShowUntil("SpielManager.boardItemHolder/0.boardNameTxt \"Quiz\"");

        // Reopening the window lists the lobby that now exists.
        bob.Do("MainMenue.CloseLobbyWindow", "MainMenue.OpenLobbies");
        bob.ShowUntil("MainMenue.lobbyContainer/0.nameText \"Hanna's Lobby\"");
        bob.Do("MainMenue.lobbyContainer/0.JoinLobby");
        bob.ShowUntil("SpielManager.nameInput");
        bob.Do("SpielManager.nameInput = Bob", "SpielManager.SubmitName");
        host.ShowUntil("SpielManager.playerLobbyItemHolder/0.nameText \"Bob\"");
    }
}
