using UnityEngine;
using TMPro;
using Steamworks;

public class LobbyItemScript : MonoBehaviour
{
    public CSteamID lobbyID;
    public TMP_Text nameText;

    //In die Lobby beitreten die geklickt wurde
    public void JoinLobby()
    {
        SteamLobby.Instance.JoinLobby(lobbyID);
    }
}
