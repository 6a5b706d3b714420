/*
 * Wraps Steam matchmaking around the Mirror NetworkManager on the same object. Hosting creates a
 * public lobby, starts the Mirror host and writes the host's Steam ID and names as lobby data.
 * Joining, from a menu click or a Steam invite, enters the lobby and starts a client with that
 * address. Browsing requests a lobby list, then each lobby's data, and sends every data reply to
 * the MainMenue on the object tagged Manager.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Mirror;
using Steamworks;
using UnityEngine.Networking;

public class SteamLobby : MonoBehaviour
{
    public static SteamLobby Instance;
    public List<CSteamID> lobbyIDs = new List<CSteamID>();

    //Callbacks
    protected Callback<LobbyCreated_t> LobbyCreated;
    protected Callback<GameLobbyJoinRequested_t> JoinRequest;
    protected Callback<LobbyEnter_t> LobbyEntered;
    [HideInInspector] public ulong CurrentLobbyID;

    //Variablen
    const string HostAdressKey = "HostAddress";
    private NetworkManager manager;

    //LobbySearch
    protected Callback<LobbyMatchList_t> LobbyList;
    protected Callback<LobbyDataUpdate_t> LobbyDataUpdated;

    private void Start()
    {
        // Only the first instance becomes Instance, but later ones still register their own
        // callbacks.
        if (Instance == null)
        {
            Instance = this;
        }
        manager = GetComponent<NetworkManager>();

        LobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
        JoinRequest = Callback<GameLobbyJoinRequested_t>.Create(OnJoinRequest);
        LobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);

        LobbyList = Callback<LobbyMatchList_t>.Create(OnGetLobbyList);
        LobbyDataUpdated = Callback<LobbyDataUpdate_t>.Create(OnGetLobbyData);
    }

    //Lobby hosten
    public void HostLobby()
    {
        // The lobby's capacity equals Mirror's maxConnections, and the result arrives in
        // OnLobbyCreated.
        SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, manager.maxConnections);
    }

    private void OnLobbyCreated(LobbyCreated_t _callback)
    {
        if (_callback.m_eResult != EResult.k_EResultOK)
        {
            return;
        }

        Debug.Log("Lobby Created");
        manager.StartHost();

        // Clients later use this Steam ID string as Mirror's networkAddress. "name" is the label
        // shown in the lobby list, and "hostName" is what DisplayLobbies compares with friend
        // names.
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), HostAdressKey, SteamUser.GetSteamID().ToString());
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "name", SteamFriends.GetPersonaName() + "'s Lobby");

        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "hostName", SteamFriends.GetPersonaName());
    }

    private void OnJoinRequest(GameLobbyJoinRequested_t _callback)
    {
        Debug.Log("Request to join Lobby");
        JoinLobby(_callback.m_steamIDLobby);
    }

    //Der Lobby beitreten
    private void OnLobbyEntered(LobbyEnter_t _callback)
    {
        //CurrentLobbyID setzen
        CurrentLobbyID = _callback.m_ulSteamIDLobby;

        //Host oder Client
        if (NetworkServer.active)
        {
            // The host also receives this callback, but StartHost has already made the server
            // active, so only clients start a connection.
            return;
        }

        manager.networkAddress = SteamMatchmaking.GetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), HostAdressKey);
        manager.StartClient();
    }

    //Lobby beitreten
    public void JoinLobby(CSteamID lobbyID)
    {
        // The menu shows its loading screen before the join request is sent, and entry is reported
        // through OnLobbyEntered.
        GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>().JoinLobby();
        SteamMatchmaking.JoinLobby(lobbyID);
        
    }

    //Lobbies suchen
    public void GetLobbiesList()
    {
        //Liste leeren
        if (lobbyIDs.Count > 0)
        {
            lobbyIDs.Clear();
        }

        SteamMatchmaking.AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault);
        SteamMatchmaking.RequestLobbyList();
    }

    private void OnGetLobbyList(LobbyMatchList_t result)
    {
        //Lobby-Einträge löschen
        GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>().DestroyLobbies();
        // Each lobby's ID is stored and its data requested. Every reply returns through
        // OnGetLobbyData, so the panel is built one lobby at a time.
        for (ulong i = 0; i < result.m_nLobbiesMatching; i++)
        {
            CSteamID lobbyID = SteamMatchmaking.GetLobbyByIndex((int)i);
            lobbyIDs.Add(lobbyID);
            SteamMatchmaking.RequestLobbyData(lobbyID);
        }

        //Keine Lobbies: Meldung statt "Loading..."
        if (result.m_nLobbiesMatching == 0)
        {
            // With no lobbies there are no data replies, so DisplayLobbies is called directly with
            // a default reply to replace the loading text.
            GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>().DisplayLobbies(lobbyIDs, new LobbyDataUpdate_t());
        }
    }

    private void OnGetLobbyData(LobbyDataUpdate_t result)
    {
        // A data reply that arrives while the Manager object has no MainMenue is dropped.
        if(GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>() == null)
        {
            return;
        }

        GameObject.FindGameObjectWithTag("Manager").GetComponent<MainMenue>().DisplayLobbies(lobbyIDs, result);
    }
}
