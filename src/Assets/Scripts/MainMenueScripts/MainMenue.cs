/*
 * Runs the main menu. It makes sure a Boards folder exists, then hosts through the SteamLobby on
 * the object tagged NetworkManager, and it fills the join panel with lobbies. Browsing is a round
 * trip: OpenLobbies clears the panel and asks SteamLobby for a list, and SteamLobby's callbacks
 * then call DestroyLobbies and, once per lobby data reply, DisplayLobbies. UploadBoard imports a
 * picked folder through LoadBoard and BoardSaver.
 */
using System.Collections.Generic;
using System.IO;
using AnotherFileBrowser.Windows;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MainMenue : MonoBehaviour, IManager
{
    //Haupt
    [SerializeField] private GameObject loadingScreen;
    [SerializeField] private GameObject joinPanel;
    [SerializeField] private GameObject settingsScreen;
    [SerializeField] private TMP_Text versionTXT;


    //Beitreten
    List<LobbyItemScript> lobbieEntries = new List<LobbyItemScript>();
    [SerializeField] private TMP_Text joinLoading;
    [SerializeField] private GameObject lobbyItemPrefab;
    [SerializeField] private Transform lobbyContainer;
    [SerializeField] private GameObject networkManagerPrefab;

    protected Callback<LobbyDataUpdate_t> LobbyDataUpdated;

    /// <summary>
    /// HostGame lists this folder with Directory.GetDirectories, which throws if it is missing, so
    /// it is created before any button is used.
    /// </summary>
    private void Awake()
    {
        //existiert Boards Ordner?
        if (!Directory.Exists(Application.persistentDataPath + "/Boards"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/Boards");
        }

        //Version
        versionTXT.text = "Version: " + Application.version;
    }

    public void OpenCreateScene()
    {
        SceneManager.LoadScene(2);
    }


    //Spiel als Host hosten
    public void HostGame()
    {
        // Hosting needs at least one board folder that loads and is marked finished. Folders whose
        // board loads as null are ignored, and with no finished board the method returns without
        // feedback.
        bool anyBoard = false;

        //Es muss mindestens ein abgeschlossendes Board geben
        foreach (string directory in Directory.GetDirectories(Application.persistentDataPath + "/Boards"))
        {
            Board loadedBoard = BoardSaver.LoadBoard(directory);
            if (loadedBoard != null)
            {
                if (loadedBoard.finished == true)
                {
                    anyBoard = true;
                }
            }
        }
        if (anyBoard == false)
        {
            return;
        }

        // If no object has the NetworkManager tag, the lookup throws, the catch hides the loading
        // screen again, and hosting stops. On success the screen stays up while Steam creates the
        // lobby.
        loadingScreen.SetActive(true);
        try
        {
            GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<SteamLobby>().HostLobby();
        }
        catch
        {
            loadingScreen.SetActive(false);
        }
    }

    //Steam Lobbies suchen
    public void OpenLobbies()
    {
        joinPanel.SetActive(true);
        // Destroy is deferred to the end of the frame, so childCount does not shrink inside this
        // loop and every old item is removed.
        for (int i = 0; i < lobbyContainer.childCount; i++)
        {
            Destroy(lobbyContainer.GetChild(i).gameObject);
        }
        joinLoading.text = "Loading...";
        GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<SteamLobby>().GetLobbiesList();
    }

    //Steam-Lobbies darstellen
    public void DisplayLobbies(List<CSteamID> lobbyIDs, LobbyDataUpdate_t result)
    {
        joinLoading.text = "";

        // This runs once per lobby data reply and handles only the lobby whose ID matches that
        // reply. Three lobbies found means three calls, and each call adds at most one item.
        for (int i = 0; i < lobbyIDs.Count; i++)
        {
            if (lobbyIDs[i].m_SteamID == result.m_ulSteamIDLobby)
            {
                //Name vom Lobby-Ersteller
                string hostName = SteamMatchmaking.GetLobbyData(lobbyIDs[i], "hostName");

                if (string.IsNullOrEmpty(hostName))
                {
                    continue;
                }

                //Ist der Host bei Freund
                bool isFriend = false;

                var friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll);

                for (int j = 0; j < friendCount; j++)
                {
                    // The host counts as a friend when a friend's current persona name equals the
                    // stored hostName string. The match is by display name, not by Steam ID.
                    if (SteamFriends.GetFriendPersonaName(SteamFriends.GetFriendByIndex(j, EFriendFlags.k_EFriendFlagAll)) == hostName)
                    {
                        isFriend = true;
                    }
                }

                //Ist Host bei Freund -> Lasse Lobby zu
                if (isFriend)
                {
                    LobbyItemScript joinableLobby = Instantiate(lobbyItemPrefab, lobbyContainer).GetComponent<LobbyItemScript>();
                    lobbieEntries.Add(joinableLobby);
                    //JoinButton vom Item für OnClick Methode einstellen
                    joinableLobby.lobbyID = lobbyIDs[i];
                    joinableLobby.nameText.text = SteamMatchmaking.GetLobbyData(lobbyIDs[i], "name");

                }
            }
        }

        //Gibts es Lobbys von Freunden
        if (lobbyContainer.childCount < 1)
        {
            // This is also reached when SteamLobby finds no lobbies and calls this method directly
            // with an empty list.
            joinLoading.text = "No Friend Lobbies found...";
        }
    }

    //Steam-Lobbies aufräumen
    public void DestroyLobbies()
    {
        for (int i = 0; i < lobbieEntries.Count; i++)
        {
            //Schon von OpenLobbies zerstört
            if (lobbieEntries[i] != null)
            {
                // Unity's overloaded null check treats items already destroyed by OpenLobbies as
                // null, so they are skipped.
                Destroy(lobbieEntries[i].gameObject);
            }
        }
        lobbieEntries.Clear();
    }

    public void CloseLobbyWindow()
    {
        joinPanel.SetActive(false);
    }

    //Einer Lobby beitreten
    public void JoinLobby()
    {
        // This only shows the loading screen. SteamLobby.JoinLobby calls it just before asking
        // Steam to join.
        loadingScreen.SetActive(true);
    }

    //Eigene Runden hochladen
    public void UploadBoard()
    {
        BrowserProperties windowProperties = new BrowserProperties();
        windowProperties.filter = "txt files (*.txt)|*.txt|All Files (*.*)|*.*";
        windowProperties.filterIndex = 0;

        new FileBrowser().OpenFolderBrowser(windowProperties, path => {
            LoadBoard(path);
        });
    }

    private void LoadBoard(string _path)
    {
        loadingScreen.SetActive(true);
        Board loadedBoard = BoardSaver.LoadBoard(_path);

        if (loadedBoard == null)
        {
            loadingScreen.SetActive(false);
            return;
        }

        // All questions and duels are read into these lists before anything is written back
        // through BoardSaver.
        List<Question> loadedQuestions = new List<Question>();
        List<Duel> loadedDuels = new List<Duel>();

        //Fragen holen
        for (int i = 0; i < loadedBoard.categorieNames.Length; i++)
        {
            for (int j = 0; j < loadedBoard.rows; j++)
            {
                // There is one question per category and row, keyed "Q-column-row". With 5
                // categories and 4 rows this gives 20 questions, from Q-0-0 to Q-4-3.
                loadedQuestions.Add(BoardSaver.LoadQuestion("Q-" + i.ToString() + "-" + j.ToString()));
            }
        }

        //Duels holen
        string[] paths = Directory.Exists(_path + "/Duels") ? Directory.GetFiles(_path + "/Duels") : new string[0];
        // A missing Duels folder gives an empty array. Sorting makes each duel's index follow the
        // alphabetical order of its file path, so a.txt gets 0 and b.txt gets 1.
        System.Array.Sort(paths);
        for (int i = 0; i < paths.Length; i++)
        {
            loadedDuels.Add(BoardSaver.LoadDuelFromPath(paths[i]));
            loadedDuels[i].index = i;
        }

        //Board speichern
        BoardSaver.SaveBoard(loadedBoard);

        //Fragen speichern
        for (int i = 0; i < loadedQuestions.Count; i++)
        {
            BoardSaver.SaveQuestion(loadedQuestions[i]);
        }

        //Duels speichern
        for (int i = 0; i < paths.Length; i++)
        {
            BoardSaver.SaveDuel(loadedDuels[i]);
        }
        loadingScreen.SetActive(false);
    }

    //Einstellungen öffnen
    public void OpenSettings()
    {
        // This toggles the panel, so one button both opens and closes it, and CloseSettings reuses
        // the same toggle.
        settingsScreen.SetActive(!settingsScreen.activeSelf);
    }

    public void CloseSettings()
    {
        OpenSettings();
    }

    public void QuestionClick(int collum, int row)
    {

    }

    public void CategorieClick(int collum)
    {

    }

    public void BoardClick(string name)
    {

    }
}
