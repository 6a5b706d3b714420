/*
 * Runs a networked quiz-board game on Mirror. The server instance is the host that controls play,
 * and each client instance is a player screen. In the lobby the host lists finished boards from
 * persistent storage, players submit names, and the host starts the game; each peer then loads the
 * same board, questions and duels from its own disk by board name and builds its own grid. During
 * play, host button handlers change server state (buzzer locks, caller, points, lineup progress)
 * and push the visible result to players through ClientRpc calls, while players send buzzes, typed
 * answers, map clicks and team messages back through Commands. Player lists, points and answered
 * flags live in fields on every peer and are kept in step by these RPCs; points are indexed per
 * player, or per team when team mode pairs players two by two. A lobby id and player id saved in
 * PlayerPrefs at start let a client that dropped out during a game rejoin and rebuild its view
 * from the host's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One scene component serves both lobby and game, and isServer decides on each peer whether the
/// host or the player branch runs. ClientRpc methods here also run on the host, so most of them do
/// the shared updates first and then return early on the server.
/// </summary>
public class SpielManager : NetworkBehaviour, IManager
{
	/// <summary>
	/// Set in Awake by the first instance; later instances leave it unchanged.
	/// </summary>
	public static SpielManager Instance;
	Board board;
	/// <summary>
	/// Indexed by column, then row, so questions[2][0] is the top question of the third category.
	/// </summary>
	List<List<Question>> questions;
	List<Duel> duels;
	
	
	//Serverseitige Variablen
	/// <summary>
	/// Namen der Spieler
	/// </summary>
	List<string> playerNames = new List<string>();
	
	// Punkte in der gleichen Reihenfolge wie die Namen
	List<int> playerPunkte = new List<int>();
	/// <summary>
	/// playerCount counts clients that reached GetStartedCMD on the server, and playerReturn counts
	/// answers to the disconnect roll call, which are compared with it. myPlayerID stays -1 until
	/// the host assigns a slot, and lobbyId is drawn fresh for each started game.
	/// </summary>
	int playerCount, playerReturn, myPlayerID = -1, lobbyId;
	/// <summary>
	/// -1 means no first pick is pending in the two-click team swap.
	/// </summary>
	int curSelectedPlayer = -1;
	/// <summary>
	/// Roll-call flags per player index, set by ClientDisconnectCMD; an entry left false marks a
	/// player who did not answer.
	/// </summary>
	bool[] playerThere;
	/// <summary>
	/// True while a game runs; decides whether a vanished player is kept for rejoin or removed from
	/// the lobby.
	/// </summary>
	bool started;
	/// <summary>
	/// Player indices that dropped out during a running game, sent to connecting clients so that
	/// they can rejoin.
	/// </summary>
	List<int> disconnectedPlayers = new List<int>();
	
	
	//Lobby
	[Header("Panels")]
	[SerializeField] GameObject lobbyPanel;
	[SerializeField] GameObject hostPanel,playerPanel,nameInputPanel,loadingScreenPanel;
	
	[Header("Settings")]
	[SerializeField] GameObject settingsPanel;
	[SerializeField] SettingsScript settingsScript;
	
	[Header("Name-Input Panel")]
	[SerializeField] TMP_InputField nameInput;
	
	
	[Header("Lobby Panel")]
	[SerializeField] GameObject singlePlayer, teamPlayer;
	[SerializeField] GameObject playerLobbyItemPrefab;
	[SerializeField] Transform playerLobbyItemHolder;
	[SerializeField] GameObject hostLobbyUI;
	[SerializeField] TMP_Text playerLobbyText;
	[SerializeField] PlayerItemScript[] teamPlayers;
	
	[SerializeField] GameObject boardItemPrefab;
	[SerializeField] Transform boardItemHolder;
	
	[SerializeField] TMP_InputField[] jokerInputs;
	/// <summary>
	/// Starting count for each of the three joker kinds, read from the lobby inputs and sent to
	/// every peer at start.
	/// </summary>
	int[] joker = new int[3];
	
	/// <summary>
	/// When true, players are paired in order: player i belongs to team i / 2 and fills slot i % 2,
	/// so players 4 and 5 form team 2.
	/// </summary>
	bool team;
	
	
	//GameUI
	[Header("Game Panel")]
	[SerializeField] GameObject boardHeaderPrefab;
	[SerializeField] GameObject boardQuestionPrefab;
	[SerializeField] Color questionActiveColor, questionInactiveColor, questionGoldenColor;
	[SerializeField] AudioSource audioSource, soundSource;
	[SerializeField] AudioClip buzzerSound, correctSound, inCorrectSound;
	Question currQuestion;
	/// <summary>
	/// question counts questions shown so far and drives the doubling of the last ones; currCol and
	/// currRow address the question on screen now.
	/// </summary>
	int question, currCol, currRow;
	[SerializeField] GameObject markerPrefab;
	
	List<List<BoardButtonScript>> boardButtonScripts;
	/// <summary>
	/// One flag per cell of the current board, set when a question is ended; it greys the cell and
	/// stops later showings from being counted again.
	/// </summary>
	bool[,] questionAnswered;
	/// <summary>
	/// duelOver stops turn switching once the result is set; duelErsterDran true means the left
	/// duel player has the turn.
	/// </summary>
	bool duelOver, duelErsterDran;
	
	/// <summary>
	/// Colour per player, or per team in team mode, for map markers and row backgrounds; it is
	/// indexed by that number, so it needs an entry for each.
	/// </summary>
	[SerializeField] Color[] teamColors;
	
	
	//Spieler
	[Header("Player UI")]
	
	[SerializeField] GameObject boardPanel;
	[SerializeField] GameObject questionPanel, duelPanel;
	[SerializeField] Transform playerBoardHolder;
	[SerializeField] GameObject playerItemPrefab, teamItemPrefab;
	[SerializeField] Transform playerItemHolder;
	[SerializeField] Image playerQuestionBackground;
	[SerializeField] GameObject playerWinPanel;
	[SerializeField] TMP_Text winnerText, isWinnerText;
	[SerializeField] Image buzzer;
	[SerializeField] TMP_InputField inputField;
		//Fragen
	[SerializeField] TMP_Text categorieTxt, wertTxt;
	[SerializeField] RawImage questionImage;
	[SerializeField] TMP_Text frageTxt;
	[SerializeField] GameObject antwortObj;
	[SerializeField] TMP_Text antwortTXT;
	Texture2D questionTexture, answerTexture;
	AudioClip questionAudio, answerAudio;
	
	//Linenup
	[SerializeField] GameObject lineupPrefab;
	[SerializeField] Transform lineupHolder;
	
	//Joker
	[SerializeField] GameObject doubleImage;
	
	//Player Timer
	[SerializeField] TMP_Text playerTimerTxt;
	[SerializeField] Slider playerTimerSlider;
	
	//Marker
	[SerializeField] Transform playerMarkerHolder;
	[SerializeField] GameObject playerCorrectMarker;
	
	//Duel
	[SerializeField] TMP_Text duelQuestion;
	[SerializeField] GameObject duelAnswerPrefab;
	[SerializeField] Transform duelAnswerHolder;
	[SerializeField] TMP_Text duelPlayerLinksTxt, duelPlayerRechtsTxt;
	[SerializeField] Image duelPlayerLinks, duelPlayerRechts;
	[SerializeField] Color buzzerActive, buzzerDeactive, buzzerPressed;
	List<TMP_Text> duelAntwortListe = new List<TMP_Text>();
	
	//Map
	bool isMapQuestion;
	
	//Host
	[Header("HostUI")]
	
	[SerializeField] GameObject hostBoardPanel;
	[SerializeField] GameObject hostQuestionPanel, hostDuelPanel;
	
	[SerializeField] Transform hostBoardHolder;
	[SerializeField] GameObject playerHostItemPrefab, teamHostItemPrefab;
	[SerializeField] Transform playerHostItemHolder;
	[SerializeField] GameObject hostDoubleImage;
	[SerializeField] Image hostQuestionBackground;
	
	[SerializeField] TMP_Text selectedCallerTxt;
	
	[SerializeField] GameObject endBoardPanel, hostWinPanel;
	[SerializeField] TMP_Text winnerHostText, isWinnerHostText;
	
	[SerializeField] GameObject chooseAnotherBoardPanel;
	[SerializeField] Transform anotherBoardHolder;
	
	// questiondisplay
	[SerializeField] TMP_Text hostCategorieTxt, hostWertTxt;
	[SerializeField] TMP_Text hostFrageTxt;
	[SerializeField] TMP_Text hostAntwortTXT;
	[SerializeField] RawImage hostQuestionImage;
	[SerializeField] Transform hostLineupHolder;
	[SerializeField] Transform hostMarkerHolder;
	[SerializeField] GameObject hostCorrectMarker;
	
	[SerializeField] GameObject showQuestionPanelBtn;
	
	[SerializeField] GameObject allShowBtns;
	
	[SerializeField] GameObject showQuestionTextBtn;
	[SerializeField] GameObject showQuestionImageBtn;
	[SerializeField] GameObject showNewLineupBtn;
	[SerializeField] GameObject playQuestionSoundBtns;
	
	[SerializeField] GameObject showAnswerTextBtn;
	[SerializeField] GameObject showAnswerImageBtn;
	[SerializeField] GameObject playAnswerSoundBtns;
	
	[SerializeField] GameObject decideCorrectness;
	[SerializeField] GameObject closeQuestionBtn;
	[SerializeField] GameObject endQuestionBtn;
	[SerializeField] GameObject stopAudioBtn;
	[SerializeField] GameObject showCoordsButton;
	
	[SerializeField] TMP_Text hostTimerTxt;
	[SerializeField] Slider hostTimerSlider;
	[SerializeField] GameObject timerQuestionObject;
	
	[SerializeField] TMP_InputField timerQuestionInput, timerDuelInput;
	
	[SerializeField] TMP_InputField customQuestionAudio, customAnswerAudio;
	
	//Duel
	[SerializeField] GameObject hostDuelSettingsPanel, hostDuelPlayPanel;
	[SerializeField] Transform duelHolder;
	[SerializeField] GameObject duelItemPrefab;
	[SerializeField] Transform playerDuelHolder;
	[SerializeField] GameObject playerDuelItemPrefab;
	[SerializeField] Transform playerDuelSelectedHolder;
	[SerializeField] GameObject playerDuelSelectedItemPrefab;
	
	[SerializeField] TMP_InputField duelEinsatzInput;
	[SerializeField] TMP_Text duelNameTxt;
	
	[SerializeField] TMP_Text hostDuelQuestion;
	[SerializeField] GameObject hostDuelAnswerPrefab;
	[SerializeField] Transform hostDuelAnswerHolder;
	[SerializeField] TMP_Text hostDuelPlayerLinksTxt, hostDuelPlayerRechtsTxt;
	[SerializeField] Image hostDuelPlayerLinks,hostDuelPlayerRechts;
	
	[SerializeField] GameObject selectStarterButtonLinks, selectStarterButtonRechts, wrongAnswerDuelBtn, closeDuelBtn;
	
	/// <summary>
	/// Index of the player who picks the next question; it moves on by one, wrapping to 0, when a
	/// new question is shown.
	/// </summary>
	int caller;
	/// <summary>
	/// choosenDuel is -1 until the host picks a duel; buzzered holds the player ID whose buzz was
	/// accepted, for use by Correct and Incorrect.
	/// </summary>
	int choosenDuel, buzzered;
	/// <summary>
	/// Open while any unlocked player may buzz; the first accepted buzz closes it.
	/// </summary>
	bool buzzerFrei;
	/// <summary>
	/// Indexed by player ID; a locked player's buzz is ignored until a new question rebuilds the
	/// array.
	/// </summary>
	bool[] buzzerGesperrt;
	
	/// <summary>
	/// Holds at most two entries: the left player first, the right player second.
	/// </summary>
	List<int> choosenDuelPlayers;
	List<PlayerDuellItemScript> playerDuelSelected;
	
	//Lineup
	int currLineup;
	List<TMP_Text> lineups;
	
	//Coords
	float[] coordsX=new float[0], coordsY = new float[0];
	
	/// <summary>
	/// Positive stake of the running duel, moved from the loser to the winner.
	/// </summary>
	int duelEinsatz;

	private List<PlayerItemScript> playerItems = new List<PlayerItemScript>();
	private List<TeamItemScript> teamItems = new List<TeamItemScript>();
	
	
	/// <summary>
	/// Empty means no board is chosen yet, which blocks StartGame.
	/// </summary>
	string currBoardName="";

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		
	}

	// Start is called before the first frame update
	void Start()
	{
		playerLobbyText.text = "";
		
		started = false;
		// The host hides name entry and lists its boards. A client first asks the server whether a
		// game is already running, which may lead it into rejoin or out of the session, and then
		// offers name entry.
		if (isServer)
		{
			nameInputPanel.SetActive(false);
			hostLobbyUI.SetActive(true);
			LoadDirectories();
		}
		else
		{
			GetStartedCMD();
			hostLobbyUI.SetActive(false);
			nameInputPanel.SetActive(true);
		}
	}
	
	/// <summary>
	/// Starts true, so the first OpenSettingsPanel call hides the panel; each call flips it.
	/// </summary>
	bool setting=true;
	
	public void OpenSettingsPanel()
	{
		setting = !setting;
		settingsPanel.SetActive(setting);
	}
	
	public void CloseSettings()
	{
		// Volume is the product of two percentages, so master 80 and music 50 give 0.8 × 0.5 =
		// 0.4.
		audioSource.volume = settingsScript.settingsData.masterVolume / 100f * (settingsScript.settingsData.musicVolume / 100f);
		soundSource.volume = settingsScript.settingsData.masterVolume / 100f * (settingsScript.settingsData.soundVolume / 100f);
		
		loadingScreenPanel.SetActive(false);
		OpenSettingsPanel();
	}


	/// <summary>
	/// Opens a folder picker and passes the chosen path to LoadBoard in the callback.
	/// </summary>
	public void UploadBoard()
	{
		AnotherFileBrowser.Windows.BrowserProperties bp = new AnotherFileBrowser.Windows.BrowserProperties();
		bp.filter = "txt files (*.txt)|*.txt|All Files (*.*)|*.*";
		bp.filterIndex = 0;

		new AnotherFileBrowser.Windows.FileBrowser().OpenFolderBrowser(bp, path => {
			LoadBoard(path);
		});
	}

	private void LoadBoard(string _path)
	{
		// The loading overlay covers the import and is hidden again on both the early return and
		// the normal end.
		loadingScreenPanel.SetActive(true);
		Board loadedBoard = BoardSaver.LoadBoard(_path);
		// A null board ends the import before any list is filled or any file is written.
		if (loadedBoard == null)
		{
			loadingScreenPanel.SetActive(false);
			return;
		}
		List<Question> loadedQuestions = new List<Question>();
		List<Duel> loadedDuels = new List<Duel>();

		// Reads every cell by its key Q-column-row, for example Q-1-3 for column 1, row 3; the
		// board's category count and row count bound both loops.
		for (int i = 0; i < loadedBoard.categorieNames.Length; i++)
		{
			for (int j = 0; j < loadedBoard.rows; j++)
			{
				loadedQuestions.Add(BoardSaver.LoadQuestion("Q-" + i + "-" + j));
			}
		}

		// A board folder without a Duels subfolder imports with no duels. Sorting the paths fixes
		// the duel order, and each duel's index is its position in that order.
		string[] pathes = Directory.Exists(_path + "/Duels") ? Directory.GetFiles(_path + "/Duels") : new string[0];
		Array.Sort(pathes);
		for (int i = 0; i < pathes.Length; i++)
		{
			loadedDuels.Add(BoardSaver.LoadDuelFromPath(pathes[i]));
			loadedDuels[i].index = i;
		}

		// Once everything is read, the board, its questions and its duels are written back through
		// BoardSaver in the same order in which they were read.
		BoardSaver.SaveBoard(loadedBoard);
		for (int i = 0; i < loadedQuestions.Count; i++)
		{
			BoardSaver.SaveQuestion(loadedQuestions[i]);
		}

		for (int i = 0; i < pathes.Length; i++)
		{
			BoardSaver.SaveDuel(loadedDuels[i]);
		}

		// The host gets a new entry in its board list. A client only recolours the lobby label,
		// and only when the imported board has the name the host selected, so a missing board
		// turns from red to white.
		if (isServer)
		{
			BoardItemScript item = Instantiate(boardItemPrefab, boardItemHolder).GetComponent<BoardItemScript>();
			item.boardNameTxt.text = loadedBoard.boardName;
			item.background.color = Color.white;
		}
		else
		{
			
			if(playerLobbyText.text == loadedBoard.boardName) playerLobbyText.color = Color.white;
		}
		loadingScreenPanel.SetActive(false);
	}

	/// <summary>
	/// Runs on the server for each new client: it counts the client in playerCount and replies
	/// whether a game is running, along with the lobby id and the indices of dropped players.
	/// </summary>
	[Command(requiresAuthority = false)]
	void GetStartedCMD(NetworkConnectionToClient sender = null)
	{
		playerCount++;
		GetStartedTRPC(sender, started,lobbyId, disconnectedPlayers.ToArray());
	}

	[TargetRpc]
	void GetStartedTRPC(NetworkConnection target, bool _started, int _lobbyId, int[] _disconnectedPlayers)
	{
		// Before a game starts, the client simply stays in the lobby.
		if (_started == false) return;

		// A client can rejoin only if its saved lobby id matches the running game and its saved
		// player id is among the dropped ones; every other client is sent out.
		if (PlayerPrefs.GetInt("lobbyId") == _lobbyId)
		{
			for (int i = 0; i < _disconnectedPlayers.Length; i++)
			{
				if (_disconnectedPlayers[i] == PlayerPrefs.GetInt("myId"))
				{
					Rejoin(_disconnectedPlayers[i]);
					return;
				}
			}
		}

		Leave();
	}

	/// <summary>
	/// Stops the host or the client, depending on which side calls, through the NetworkManager
	/// found by tag.
	/// </summary>
	public void Leave()
	{
		if (isServer)
		{
			GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<MyNetworkManager>().StopHost();
		}
		else
		{
			GameObject.FindGameObjectWithTag("NetworkManager").GetComponent<MyNetworkManager>().StopClient();
		}
	}

	/// <summary>
	/// Fills the host's board list with every folder under Boards that loads and is marked
	/// finished; other folders are skipped.
	/// </summary>
	private void LoadDirectories()
	{
		// Durch alle Ordner im Boards Ordner gehen
		foreach (string dir in Directory.GetDirectories(Application.persistentDataPath + "/Boards"))
		{
			Board loadedBoard = BoardSaver.LoadBoard(dir);
			if (loadedBoard == null || loadedBoard.finished == false) continue;

			BoardItemScript item = Instantiate(boardItemPrefab, boardItemHolder).GetComponent<BoardItemScript>();
			item.boardNameTxt.text = loadedBoard.boardName;
			item.background.color = Color.white;
		}
	}

	/// <summary>
	/// Hides name entry and asks the server for a slot under the typed name.
	/// </summary>
	public void SubmitName()
	{
		nameInputPanel.SetActive(false);
		PlayerJoinCMD(nameInput.text);
	}


	/// <summary>
	/// Appends the name on the server and replies only to the sender with all names so far, the
	/// selected board and the team flag; the sender's slot is the last index.
	/// </summary>
	[Command(requiresAuthority = false)]
	void PlayerJoinCMD(string _name, NetworkConnectionToClient sender = null)
	{
		playerNames.Add(_name);
		PlayerJoinTRPC(sender, playerNames.ToArray(), currBoardName, team);
	}

	[TargetRpc]
	void PlayerJoinTRPC(NetworkConnection target, string[] _namen, string _currBoardName, bool _team)
	{
		// With three names the new player gets ID 2 and first builds the lobby rows for IDs 0 and
		// 1.
		myPlayerID = _namen.Length - 1;

		team = _team;
		singlePlayer.SetActive(!team);
		teamPlayer.SetActive(team);

		// Only earlier players are added here; this player's own row comes from PlayerJoinedRPC,
		// which every joined peer receives.
		for (int i = 0; i < myPlayerID; i++)
		{
			if (team)
			{
				teamPlayers[i].gameObject.SetActive(true);
				teamPlayers[i].nameText.text = _namen[i];
			}
			else
			{
				Instantiate(playerLobbyItemPrefab, playerLobbyItemHolder).GetComponent<PlayerItemScript>().nameText.text =
					_namen[i];
			}

			playerNames.Add(_namen[i]);
			playerPunkte.Add(0);
		}

		playerLobbyText.text = _currBoardName;

		// A red board label tells the player that the selected board does not exist in this
		// machine's Boards folder.
		if (Directory.Exists(Application.persistentDataPath + "/Boards/" + _currBoardName))
		{
			playerLobbyText.color = Color.white;
		}
		else
		{
			playerLobbyText.color = Color.red;
		}

		// Marks this client as joined, so that StartGameRPC does not send it back to scene 0.
		started = true;
		PlayerJoinedCMD(myPlayerID);
	}


	/// <summary>
	/// Broadcasts the full name list so that every peer adds the new row and a zero score.
	/// </summary>
	[Command(requiresAuthority = false)]
	void PlayerJoinedCMD(int _playerID)
	{
		PlayerJoinedRPC(playerNames.ToArray(), _playerID);
	}

	[ClientRpc]
	void PlayerJoinedRPC(string[] _playerNames, int _playerID)
	{
		// Clients that have not yet received their own slot ignore the broadcast; the host always
		// handles it.
		if (myPlayerID < 0 && isServer == false) return;

		if (!isServer)
		{
			// Clients replace their list with the server's copy, since the host already holds it.
			playerNames = new List<string>(_playerNames);
		}

		playerPunkte.Add(0);
		if (team)
		{
			teamPlayers[_playerID].gameObject.SetActive(true);
			teamPlayers[_playerID].nameText.text = playerNames[_playerID];
		}
		else
		{
			Instantiate(playerLobbyItemPrefab, playerLobbyItemHolder).GetComponent<PlayerItemScript>().nameText.text =
				_playerNames[_playerID];
		}
	}

	/// <summary>
	/// Host switch for team mode: sets the host flag and redraws the lobby on every peer.
	/// </summary>
	public void TeamToggle(bool _on)
	{
		team = _on;
		TeamToggleRPC(_on);
	}

	[ClientRpc]
	void TeamToggleRPC(bool _on)
	{
		team = _on;
		singlePlayer.SetActive(!_on);
		teamPlayer.SetActive(_on);
		if (_on)
		{
			for (int i = 0; i < playerNames.Count; i++)
			{
				teamPlayers[i].gameObject.SetActive(true);
				teamPlayers[i].nameText.text = playerNames[i];
			}

			// Hides the unused team slots from the player count up to slot index 5.
			for (int i = playerNames.Count; i < 6; i++)
			{
				teamPlayers[i].gameObject.SetActive(false);
			}
		}
		else
		{
			// Single mode rebuilds the list from scratch: every old row is destroyed, then one row
			// per name is created.
			for (int i = 0; i < playerLobbyItemHolder.childCount; i++)
			{
				Destroy(playerLobbyItemHolder.GetChild(i).gameObject);
			}

			for (int i = 0; i < playerNames.Count; i++)
			{
				Instantiate(playerLobbyItemPrefab, playerLobbyItemHolder).GetComponent<PlayerItemScript>().nameText.text =
					playerNames[i];
			}
		}
	}

	/// <summary>
	/// Two clicks swap two lobby slots. The first click is remembered, and the second sends the
	/// pair and clears the pick; clicking 1 and then 4 swaps players 1 and 4.
	/// </summary>
	public void SwitchClick(int _index)
	{
		if (curSelectedPlayer < 0)
		{
			curSelectedPlayer = _index;
		}
		else
		{
			SwitchRPC(curSelectedPlayer, _index);
			curSelectedPlayer = -1;
		}
	}

	[ClientRpc]
	void SwitchRPC(int _p1, int _p2)
	{
		string tempName = playerNames[_p1];
		playerNames[_p1] = playerNames[_p2];
		playerNames[_p2] = tempName;

		teamPlayers[_p1].nameText.text = playerNames[_p1];
		teamPlayers[_p2].nameText.text = playerNames[_p2];

		// Each peer updates its own ID if it was one of the swapped slots, so a player in slot 1
		// becomes 4 and vice versa.
		if (myPlayerID == _p1)
		{
			myPlayerID = _p2;
		}
		else if (myPlayerID == _p2)
		{
			myPlayerID = _p1;
		}
	}

	/// <summary>
	/// Routes a board click. In the lobby it selects the board for the next game; after
	/// AnotherBoard it switches the running game to that board.
	/// </summary>
	public void BoardClick(string name)
	{
		if (!anotherBoard)
		{
			currBoardName = name;
			BoardClickRPC(name);
		}
		else
		{
			AnotherBoardClick(name);
		}
	}

	[ClientRpc]
	void BoardClickRPC(string _name)
	{
		// The host already set currBoardName in BoardClick.
		if (isServer) return;

		playerLobbyText.text = _name;

		if (Directory.Exists(Application.persistentDataPath + "/Boards/" + _name))
		{
			playerLobbyText.color = Color.white;
		}
		else
		{
			playerLobbyText.color = Color.red;
		}
	}

	/// <summary>
	/// Needs a selected board and at least one joined player.
	/// </summary>
	public void StartGame()
	{
		if (string.IsNullOrEmpty(currBoardName) || playerNames.Count < 1) return;
		
		disconnectedPlayers = new List<int>();
		
		started = true;

		for (int i = 0; i < 3; i++)
		{
			// Each joker count is the absolute value of its input, so -2 becomes 2 and text that
			// is not a number becomes 0.
			joker[i] = int.TryParse(jokerInputs[i].text, out int anz) ? Mathf.Abs(anz) : 0;
		}

		// A fresh random lobby id lets reconnecting clients tell this game apart from earlier
		// ones; clients store it together with their player ID.
		lobbyId = UnityEngine.Random.Range(0, 1000000000);
		
		StartGameRPC(currBoardName, joker, lobbyId);
	}

	[ClientRpc]
	void StartGameRPC(string _currBoardName, int[] _joker, int _lobbyId)
	{
		// Saved before any check, so that a later reconnect can be matched against the data from
		// GetStartedTRPC.
		PlayerPrefs.SetInt("myId",myPlayerID);
		PlayerPrefs.SetInt("lobbyId",_lobbyId);
		
			
		lobbyPanel.SetActive(false);
		loadingScreenPanel.SetActive(true);
		// A peer without the board folder, or a client that never joined, reloads scene 0 instead
		// of entering the game.
		if (Directory.Exists(Application.persistentDataPath + "/Boards/" + _currBoardName) == false || started==false)
		{
			SceneManager.LoadScene(0);
			return;
		}


		board = BoardSaver.LoadBoard(Application.persistentDataPath + "/Boards/" + _currBoardName);


		questions = new List<List<Question>>();
		duels = new List<Duel>();
		for (int i = 0; i < board.categorieNames.Length; i++)
		{
			questions.Add(new List<Question>());
			for (int j = 0; j < board.rows; j++)
			{
				// Cells are loaded by key right after LoadBoard, in the same pattern as the
				// import.
				Question loadedQuestion = BoardSaver.LoadQuestion("Q-" + i + "-" + j);
				questions[i].Add(loadedQuestion);
			}
		}

		// Duel files are sorted by path so that every peer gives the same index to the same duel.
		string[] pathes = Directory.GetFiles(Application.persistentDataPath + "/Boards/" + _currBoardName + "/Duels");
		Array.Sort(pathes);

		for (int i = 0; i < pathes.Length; i++)
		{
			duels.Add(BoardSaver.LoadDuelFromPath(pathes[i]));
			duels[i].index = i;
		}


		// The host's counts replace the local array on every peer.
		joker = _joker;

		if (!isServer)
		{
			playerPanel.SetActive(true);
			SetUpPlayer();
		}
		else
		{
			hostPanel.SetActive(true);
			SetUpHost();
		}
	}


	IEnumerator EditLoadBoard(string _currBoardName, int[] _joker)
	{
		
		yield return new WaitForSeconds((myPlayerID) * 2);
	}

	/// <summary>
	/// Builds the host's board grid, score rows and duel lists for the loaded board, resets the
	/// counters, and then reports ready.
	/// </summary>
	private void SetUpHost()
	{
		int numCollum = board.categorieNames.Length;
		int numRows = board.rows;
		questionAnswered = new bool[numCollum, numRows];
		buzzerGesperrt = new bool[playerNames.Count];

		question = 0;
		caller = 0;

		hostDoubleImage.SetActive(false);
		hostWinPanel.SetActive(false);
		endBoardPanel.SetActive(false);

		// Cell and spacing sizes fill a 1300 by 700 area. With 5 categories and 5 rows, cells are
		// 1300/5.5 ≈ 236.4 by 700/6.5 ≈ 107.7 and spacing is 1300/44 ≈ 29.5 by 700/65 ≈ 10.8. Five
		// cells plus four gaps then give 1300, and six cells (header row included) plus five gaps
		// give 700. A single category gets zero horizontal spacing, so there is no division by
		// zero.
		hostBoardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1300 / (float)(numCollum + 0.5),
			700 / (float)(numRows + 1.5));
		hostBoardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(
			numCollum > 1 ? 1300 / ((numCollum + 0.5f) * (numCollum - 1) * 2f) : 0, 700 / ((numRows + 1.5f) * numRows * 2f));


		boardButtonScripts = new List<List<BoardButtonScript>>();

		for (int i = 0; i < hostBoardHolder.childCount; i++)
		{
			Destroy(hostBoardHolder.GetChild(i).gameObject);
		}

		// The duel and duel-player lists are cleared so that DuelClick refills them for the new
		// board.
		for (int i = 0; i < duelHolder.childCount; i++)
		{
			Destroy(duelHolder.GetChild(i).gameObject);
		}

		for (int i = 0; i < playerDuelHolder.childCount; i++)
		{
			Destroy(playerDuelHolder.GetChild(i).gameObject);
		}

		// Each column is a header followed by its rows, and the grid fills in that order; buttons
		// are kept by column and row so that answered cells can be recoloured later.
		for (int categorie = 0; categorie < numCollum; categorie++)
		{
			boardButtonScripts.Add(new List<BoardButtonScript>());
			HeaderButtonScript item = Instantiate(boardHeaderPrefab, hostBoardHolder).GetComponent<HeaderButtonScript>();
			item.background.color = Color.white;
			item.nameText.text = board.categorieNames[categorie];
			item.collum = categorie;
			for (int row = 0; row < numRows; row++)
			{
				BoardButtonScript b = Instantiate(boardQuestionPrefab, hostBoardHolder).GetComponent<BoardButtonScript>();
				boardButtonScripts[categorie].Add(b);
				b.background.color = questionActiveColor;
				b.wertTxt.text = questions[categorie][row].wert.ToString();
				b.collum = categorie;
				b.row = row;
			}
		}

		for (int i = 0; i < playerHostItemHolder.childCount; i++)
		{
			Destroy(playerHostItemHolder.GetChild(i).gameObject);
		}


		if (!team)
		{
			playerItems = new List<PlayerItemScript>();
		}
		else
		{
			teamItems = new List<TeamItemScript>();
		}

		// In team mode the loop moves on two players per pass, one in the header and one at the
		// end of the body, so 5 players make teams (0,1), (2,3) and (4), the last with an empty
		// second name.
		for (int i = 0; i < playerNames.Count; i++)
		{
			playerPunkte[i] = 0;
			if (!team)
			{
				PlayerItemScript p = Instantiate(playerHostItemPrefab, playerHostItemHolder).GetComponent<PlayerItemScript>();
				playerItems.Add(p);
				for (int j = 0; j < 3; j++)
				{
					// The host shows every joker count as text, including zero, so that it can
					// edit them later.
					p.hostJokerAnz[j].text = joker[j].ToString();
				}

				p.background.color = buzzerDeactive;
				p.playerIndex = i;
				p.nameText.text = playerNames[i];
				p.punkteInput.text = playerPunkte[i].ToString();
			}
			else
			{
				TeamItemScript p = Instantiate(teamHostItemPrefab, playerHostItemHolder).GetComponent<TeamItemScript>();
				teamItems.Add(p);
				for (int j = 0; j < 3; j++)
				{
					p.hostJokerAnz[j].text = joker[j].ToString();
				}

				p.backgrounds[0].color = buzzerDeactive;
				p.backgrounds[1].color = buzzerDeactive;

				p.teamIndex = i / 2;
				p.nameTexts[0].text = playerNames[i];
				if (playerNames.Count > i + 1)
				{
					p.nameTexts[1].text = playerNames[i + 1];
				}
				else
				{
					p.nameTexts[1].text = "";
				}

				p.hostPunkteInput.text = playerPunkte[i].ToString();
				i++;
			}
		}


		// The host also counts toward the ready total.
		SendReadyCMD();
	}

	/// <summary>
	/// Client version of SetUpHost on the player layout: a 1500 by 750 grid, score labels instead
	/// of inputs, and joker icons only where a count is above zero.
	/// </summary>
	private void SetUpPlayer()
	{
		int numCollum = board.categorieNames.Length;
		int numRows = board.rows;
		questionAnswered = new bool[numCollum, numRows];

		question = 0;

		doubleImage.SetActive(false);
		playerWinPanel.SetActive(false);

		playerBoardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1500 / (float)(numCollum + 0.5),
			750 / (float)(numRows + 1.5));
		playerBoardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(
			numCollum > 1 ? 1500 / ((numCollum + 0.5f) * (numCollum - 1) * 2f) : 0, 750 / ((numRows + 1.5f) * numRows * 2f));


		boardButtonScripts = new List<List<BoardButtonScript>>();

		for (int i = 0; i < playerBoardHolder.childCount; i++)
		{
			Destroy(playerBoardHolder.GetChild(i).gameObject);
		}

		for (int categorie = 0; categorie < numCollum; categorie++)
		{
			boardButtonScripts.Add(new List<BoardButtonScript>());
			HeaderButtonScript item = Instantiate(boardHeaderPrefab, playerBoardHolder).GetComponent<HeaderButtonScript>();
			item.background.color = Color.white;
			item.nameText.text = board.categorieNames[categorie];
			item.collum = categorie;
			for (int row = 0; row < numRows; row++)
			{
				BoardButtonScript b = Instantiate(boardQuestionPrefab, playerBoardHolder).GetComponent<BoardButtonScript>();
				boardButtonScripts[categorie].Add(b);
				b.background.color = questionActiveColor;
				b.wertTxt.text = questions[categorie][row].wert.ToString();
				b.collum = categorie;
				b.row = row;
			}
		}

		for (int i = 0; i < playerItemHolder.childCount; i++)
		{
			Destroy(playerItemHolder.GetChild(i).gameObject);
		}

		if (!team)
		{
			playerItems = new List<PlayerItemScript>();
		}
		else
		{
			teamItems = new List<TeamItemScript>();
		}

		for (int i = 0; i < playerNames.Count; i++)
		{
			playerPunkte[i] = 0;
			if (!team)
			{
				PlayerItemScript p = Instantiate(playerItemPrefab, playerItemHolder).GetComponent<PlayerItemScript>();
				playerItems.Add(p);
				for (int j = 0; j < 3; j++)
				{
					if (joker[j] > 0)
					{
						p.joker[j].SetActive(true);
						p.jokerAnz[j].text = joker[j] + "x";
					}
				}

				p.background.color = buzzerDeactive;
				p.playerIndex = i;
				p.nameText.text = playerNames[i];
				p.punkte.text = playerPunkte[i].ToString();
			}
			else
			{
				TeamItemScript p = Instantiate(teamItemPrefab, playerItemHolder).GetComponent<TeamItemScript>();
				teamItems.Add(p);
				for (int j = 0; j < 3; j++)
				{
					if (joker[j] > 0)
					{
						p.joker[j].SetActive(true);
						p.jokerAnz[j].text = joker[j] + "x";
					}
				}

				// Only the local player's own message input is shown in its team row: slot 0 for
				// an even ID, slot 1 for an odd one.
				if (myPlayerID == i)
				{
					p.msgInputs[0].gameObject.SetActive(true);
					p.myIndex = 0;
				}
				else if (myPlayerID == i + 1)
				{
					p.msgInputs[1].gameObject.SetActive(true);
					p.myIndex = 1;
				}

				p.backgrounds[0].color = buzzerDeactive;
				p.backgrounds[1].color = buzzerDeactive;

				p.teamIndex = i;
				p.nameTexts[0].text = playerNames[i];
				if (playerNames.Count > i + 1)
				{
					p.nameTexts[1].text = playerNames[i + 1];
				}
				else
				{
					p.nameTexts[1].text = "";
				}

				p.punkte.text = playerPunkte[i].ToString();
				i++;
			}
		}

		SendReadyCMD();
	}

	/// <summary>
	/// Counts ready reports from the host and from each player in the started game.
	/// </summary>
	int ready = 0;
	
	[Command(requiresAuthority=false)]
	void SendReadyCMD()
	{
		ready++;
		// Fires when the count exceeds the number of players, which covers the host plus every
		// player. With 3 players the fourth report hides all loading screens and resets the
		// counter.
		if (ready > playerNames.Count)
		{
			ready = 0;
			ReadyRPC();
		}
	}

	[ClientRpc]
	void ReadyRPC()
	{
		loadingScreenPanel.SetActive(false);
	}

	/// <summary>
	/// Server-side roll call after a client left: every client is asked for its player ID, and
	/// WaitForEvenPlayerCount acts once all remaining clients have answered.
	/// </summary>
	public void ClientDisconnect()
	{
		playerCount--;
		playerReturn = 0;
		playerThere = new bool[playerNames.Count];
		StartCoroutine(WaitForEvenPlayerCount());
		ClientDisconnectRPC();
	}

	[ClientRpc]
	void ClientDisconnectRPC()
	{
		if (isServer) return;

		// A client without an ID sends -1, which counts as an answer but marks no player.
		ClientDisconnectCMD(myPlayerID);
	}

	[Command(requiresAuthority = false)]
	void ClientDisconnectCMD(int _playerID)
	{
		if (_playerID > -1)
		{
			playerThere[_playerID] = true;
		}

		playerReturn++;
	}

	/// <summary>
	/// Waits until the number of answers matches the remaining client count; any player index that
	/// nobody reported is taken as gone. During a game it is only recorded for rejoin; in the lobby
	/// it is removed at once.
	/// </summary>
	IEnumerator WaitForEvenPlayerCount()
	{
		yield return new WaitUntil(() => playerCount == playerReturn);

		for (int i = 0; i < playerNames.Count; i++)
		{
			if (playerThere[i] == false)
			{
				if (started)
				{
					if (!disconnectedPlayers.Contains(i)) disconnectedPlayers.Add(i);
				}
				else
				{
					PlayerLeftedRPC(i);
				}
			}
		}
	}

	/// <summary>
	/// Removes a player on every peer and shifts the later indices down.
	/// </summary>
	[ClientRpc]
	void PlayerLeftedRPC(int _player)
	{
		if (!team)
		{
			Destroy(playerLobbyItemHolder.GetChild(_player).gameObject);
		}
		else
		{
			// Team slots move names up by one and the last slot is hidden: removing player 1 of 4
			// puts names 2 and 3 into slots 1 and 2 and hides slot 3.
			for (int i = _player; i < playerNames.Count - 1; i++)
			{
				teamPlayers[i].nameText.text = playerNames[i + 1];
			}

			teamPlayers[playerNames.Count - 1].gameObject.SetActive(false);
		}

		playerNames.RemoveAt(_player);
		playerPunkte.RemoveAt(_player);

		// During a game, players after the removed one move down an index, so a client with ID 3
		// becomes 2.
		if (started && myPlayerID > _player)
		{
			myPlayerID--;
		}
	}


	/// <summary>
	/// Restores the saved player ID and asks the host for the current game state while the loading
	/// screen is shown.
	/// </summary>
	private void Rejoin(int _playerId)
	{
		loadingScreenPanel.SetActive(true);
		
		myPlayerID = _playerId;

		GetInfoCMD(_playerId);
	}

	[Command(requiresAuthority = false)]
	void GetInfoCMD(int _playerId, NetworkConnectionToClient sender = null)
	{
		// The rejoining player leaves the dropped list, so a later connection claiming the same ID
		// no longer finds it there.
		disconnectedPlayers.Remove(_playerId);
		// Joker counts are read back from the host's editable texts, one row per player; in team
		// mode every member of team i / 2 gets that team's counts.
		int[][] sendJoker = new int[playerNames.Count][];

		for (int i = 0; i < playerNames.Count; i++)
		{
			sendJoker[i] = new int[3];
			for (int j = 0; j < 3; j++)
			{
				if (!team)
				{
					sendJoker[i][j] = int.Parse(playerItems[i].hostJokerAnz[j].text);
				}
				else
				{
					sendJoker[i][j] = int.Parse(teamItems[i / 2].hostJokerAnz[j].text);
				}
			}
		}

		// The 2D answered grid is copied into a jagged array, one row per category, for sending.
		bool[][] sendQuestionAnsweres = new bool[board.categorieNames.Length][];
		for (int i = 0; i < board.categorieNames.Length; i++)
		{
			sendQuestionAnsweres[i] = new bool[board.rows];
			for (int j = 0; j < board.rows; j++)
			{
				sendQuestionAnsweres[i][j] = questionAnswered[i, j];
			}
		}

		if (!team)
		{
			GiveInfoTRPC(sender, currBoardName, team, playerNames.ToArray(), playerPunkte.ToArray(), sendJoker, question, sendQuestionAnsweres,"","");
		}
		else
		{
			// In team mode the team's two chat messages are sent as well, slot 0 first.
			GiveInfoTRPC(sender, currBoardName, team, playerNames.ToArray(), playerPunkte.ToArray(), sendJoker,
				question, sendQuestionAnsweres, teamItems[_playerId / 2].msgs[0].text,
				teamItems[_playerId / 2].msgs[1].text);
		}
		
	}

	/// <summary>
	/// Rebuilds a rejoining client from the host's data (board, questions, duels, answered cells
	/// and scores) and then reports back.
	/// </summary>
	[TargetRpc]
	void GiveInfoTRPC(NetworkConnection target, string _boardName, bool _team, string[] _playerNames, int[] _playerPunkte, int[][] _jokerAnz, int _question, bool[][] _questionAnswered, string msg1, string msg2)
	{
		lobbyPanel.SetActive(false);
		playerPanel.SetActive(true);
		currBoardName = _boardName;
		team = _team;
		playerNames = new List<string>(_playerNames);
		playerPunkte = new List<int>(_playerPunkte);
		question = _question;
		board = BoardSaver.LoadBoard(Application.persistentDataPath + "/Boards/" + currBoardName);

		questions = new List<List<Question>>();
		duels = new List<Duel>();
		for (int i = 0; i < board.categorieNames.Length; i++)
		{
			questions.Add(new List<Question>());
			for (int j = 0; j < board.rows; j++)
			{
				Question loadedQuestion = BoardSaver.LoadQuestion("Q-" + i + "-" + j);
				questions[i].Add(loadedQuestion);
			}
		}

		string[] pathes = Directory.GetFiles(Application.persistentDataPath + "/Boards/" + currBoardName + "/Duels");
		Array.Sort(pathes);

		for (int i = 0; i < pathes.Length; i++)
		{
			duels.Add(BoardSaver.LoadDuelFromPath(pathes[i]));
			duels[i].index = i;
		}


		int numCollum = board.categorieNames.Length;
		int numRows = board.rows;
		questionAnswered = new bool[numCollum, numRows];

		// The doubled marker shows once question reaches the cell count minus doubleForLast. With
		// 25 cells and doubleForLast 5 that is 20, announcing that the next question, the 21st,
		// pays double under the > test in GivePoints.
		doubleImage.SetActive(question >= board.categorieNames.Length * board.rows - board.doubleForLast);

		playerBoardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1500 / (float)(numCollum + 0.5), 750 / (float)(numRows + 1.5));
		playerBoardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(numCollum > 1 ? 1500 / ((numCollum + 0.5f) * (numCollum - 1) * 2f) : 0, 750 / ((numRows + 1.5f) * numRows * 2f));


		boardButtonScripts = new List<List<BoardButtonScript>>();

		for (int categorie = 0; categorie < numCollum; categorie++)
		{
			boardButtonScripts.Add(new List<BoardButtonScript>());
			HeaderButtonScript item = Instantiate(boardHeaderPrefab, playerBoardHolder).GetComponent<HeaderButtonScript>();
			item.background.color = Color.white;
			item.nameText.text = board.categorieNames[categorie];
			item.collum = categorie;
			for (int row = 0; row < numRows; row++)
			{
				BoardButtonScript b = Instantiate(boardQuestionPrefab, playerBoardHolder).GetComponent<BoardButtonScript>();
				boardButtonScripts[categorie].Add(b);
				questionAnswered[categorie, row] = _questionAnswered[categorie][row];
				// Answered cells get the inactive colour, so the rebuilt grid matches the host.
				if (_questionAnswered[categorie][row])
				{
					b.background.color = questionInactiveColor;
				}
				else
				{
					b.background.color = questionActiveColor;
				}

				b.wertTxt.text = questions[categorie][row].wert.ToString();
				b.collum = categorie;
				b.row = row;
			}
		}
		
		if (!team)
		{
			playerItems = new List<PlayerItemScript>();
		}
		else
		{
			teamItems = new List<TeamItemScript>();
		}
		
		for (int i = 0; i < playerNames.Count; i++)
		{
			if (!team)
			{
				PlayerItemScript p = Instantiate(playerItemPrefab, playerItemHolder).GetComponent<PlayerItemScript>();
				playerItems.Add(p);
				for (int j = 0; j < 3; j++)
				{
					if (_jokerAnz[i][j] > 0)
					{
						p.joker[j].SetActive(true);
						p.jokerAnz[j].text = _jokerAnz[i][j] + "x";
					}
				}

				p.background.color = buzzerDeactive;
				p.playerIndex = i;
				p.nameText.text = playerNames[i];
				p.punkte.text = playerPunkte[i].ToString();
			}
			else
			{
				TeamItemScript p = Instantiate(teamItemPrefab, playerItemHolder).GetComponent<TeamItemScript>();
				teamItems.Add(p);
				for (int j = 0; j < 3; j++)
				{
					if (_jokerAnz[i][j] > 0)
					{
						p.joker[j].SetActive(true);
						p.jokerAnz[j].text = _jokerAnz[i][j] + "x";
					}
				}

				// The player's own input gets its saved message, and the other label shows the
				// teammate's message.
				if (myPlayerID == i)
				{
					p.msgInputs[0].gameObject.SetActive(true);
					p.msgInputs[0].text = msg1;
					p.msgs[1].text = msg2;
					p.myIndex = 0;
				}
				else if (myPlayerID == i + 1)
				{
					p.msgInputs[1].gameObject.SetActive(true);
					p.msgs[0].text = msg1;
					p.msgInputs[1].text = msg2;
					p.myIndex = 1;
				}


				p.backgrounds[0].color = buzzerDeactive;
				p.backgrounds[1].color = buzzerDeactive;

				p.teamIndex = i;
				p.nameTexts[0].text = playerNames[i];
				if (playerNames.Count > i + 1)
				{
					p.nameTexts[1].text = playerNames[i + 1];
				}
				else
				{
					p.nameTexts[1].text = "";
				}

				p.punkte.text = playerPunkte[i / 2].ToString();
				i++;
			}
		}

		// Tells the server that the rebuild is finished.
		RejoinLoadedCMD();
		
		
	}

	[Command(requiresAuthority = false)]
	void RejoinLoadedCMD(NetworkConnectionToClient sender = null)
	{
		StartCoroutine(WaitForRejoinOnBoard(sender));
	}

	/// <summary>
	/// Holds the rejoining client's loading screen until the host is back on the board view, so the
	/// client never lands inside a running question.
	/// </summary>
	IEnumerator WaitForRejoinOnBoard(NetworkConnection target)
	{
		yield return new WaitUntil(() => hostBoardPanel.activeSelf);
		
		RejoinTRPC(target);
	}

	[TargetRpc]
	void RejoinTRPC(NetworkConnection target)
	{
		loadingScreenPanel.SetActive(false);
	}
	
	/// <summary>
	/// Shows a random player's name on the host; it does not change caller.
	/// </summary>
	public void SelectRandomCaller()
	{
		int call = UnityEngine.Random.Range(0, playerNames.Count);
		selectedCallerTxt.text = playerNames[call];
	}
	
	public void OpenEndBoard()
	{
		endBoardPanel.SetActive(true);
	}
	
	public void BackToBoard()
	{
		endBoardPanel.SetActive(false);
	}
	
	
	/// <summary>
	/// Finds the highest score and joins tied names: scores 5, 8 and 8 for A, B and C give "B &amp;
	/// C" with ARE THE WINNERS. Starting at int.MinValue makes the first entry lead at once.
	/// </summary>
	public void ShowWinner()
	{
		hostWinPanel.SetActive(true);
		endBoardPanel.SetActive(false);

		int punkte = int.MinValue;
		string winningPlayerName = "Nobody";
		string isWinnerText = "IS THE WINNER";
		
		if (!team)
		{
			for (int i = 0; i < playerPunkte.Count; i++)
			{
				if (playerPunkte[i] > punkte)
				{
					winningPlayerName = playerNames[i];
					isWinnerText = "IS THE WINNER";
					punkte = playerPunkte[i];
				}
				else if (playerPunkte[i] == punkte)
				{
					winningPlayerName += " & " + playerNames[i];
					isWinnerText = "ARE THE WINNERS";
				}
			}
		}
		else
		{
			// Team mode reads one score per team row and names its members from player indices 2i
			// and 2i+1; a team with only one member is named alone.
			for (int i = 0; i < teamItems.Count; i++)
			{
				if (playerPunkte[i] > punkte)
				{
					if (playerNames.Count > i*2+1)
					{
						winningPlayerName = playerNames[i * 2]+" & "+playerNames[i * 2+1];
						isWinnerText = "ARE THE WINNERS";
					}
					else
					{
						winningPlayerName = playerNames[i * 2];
						isWinnerText = "IS THE WINNER";
					}

					punkte = playerPunkte[i];
				}
				else if (playerPunkte[i] == punkte)
				{
					if (playerNames.Count > i*2+1)
					{
						winningPlayerName += " & "+playerNames[i * 2]+" & "+playerNames[i * 2+1];
					}
					else
					{
						winningPlayerName += " & "+playerNames[i * 2];
					}
					
					isWinnerText = "ARE THE WINNERS";
				}
			}
		}


		winnerHostText.text = winningPlayerName;
		isWinnerHostText.text = isWinnerText;
		// Players receive the same texts that the host computed.
		ShowWinnerRPC(winningPlayerName, isWinnerText);
	}
	
	
	[ClientRpc]
	void ShowWinnerRPC(string _winnerTxt, string _isWinnerTxt)
	{
		if (isServer) return;

		playerWinPanel.SetActive(true);
		winnerText.text = _winnerTxt;
		isWinnerText.text = _isWinnerTxt;
	}

	/// <summary>
	/// Returns everyone to the lobby and resets game state; players who dropped out during the game
	/// are now removed for good.
	/// </summary>
	public void CloseBoard()
	{
		hostPanel.SetActive(false);
		
		started = false;
		ready = 0;

		curSelectedPlayer = -1;

		CloseBoardRPC();
		
		// Von hinten, damit die Indizes der anderen stimmen
		disconnectedPlayers.Sort();
		// For [1, 3], index 3 is removed first and then index 1.
		for (int i = disconnectedPlayers.Count - 1; i >= 0; i--)
		{
			PlayerLeftedRPC(disconnectedPlayers[i]);
		}
		disconnectedPlayers.Clear();
	}

	[ClientRpc]
	void CloseBoardRPC()
	{
		lobbyPanel.SetActive(true);
		if (isServer) return;

		playerPanel.SetActive(false);
	}

	public void BackToBoardFromWin()
	{
		hostWinPanel.SetActive(false);
		endBoardPanel.SetActive(false);
		BackToBoardFromWinRPC();
	}

	[ClientRpc]
	void BackToBoardFromWinRPC()
	{
		if (isServer) return;
		
		playerWinPanel.SetActive(false);
	}

	
	/// <summary>
	/// Lists finished boards in the in-game picker and sets anotherBoard, so that the next
	/// BoardClick replaces the running board instead of choosing a lobby board.
	/// </summary>
	public void AnotherBoard()
	{
		anotherBoard = true;
		
		for (int i = 0; i < anotherBoardHolder.childCount; i++)
		{
			Destroy(anotherBoardHolder.GetChild(i).gameObject);
		}

		// Durch alle Ordner im Boards Ordner gehen
		foreach (string dir in Directory.GetDirectories(Application.persistentDataPath + "/Boards"))
		{
			Board loadedBoard = BoardSaver.LoadBoard(dir);
			if (loadedBoard == null || loadedBoard.finished == false) continue;

			BoardItemScript item = Instantiate(boardItemPrefab, anotherBoardHolder).GetComponent<BoardItemScript>();
			item.boardNameTxt.text = loadedBoard.boardName;
			item.background.color = Color.white;
		}

		chooseAnotherBoardPanel.SetActive(true);
	}

	bool anotherBoard = false;
	
	void AnotherBoardClick(string _name)
	{
		anotherBoard = false;
		AnotherBoardRPC(_name);
	}
	
	/// <summary>
	/// Every peer loads the new board, resets the question count and the answered grid, and
	/// rebuilds its own grid; scores, jokers and score rows stay as they are.
	/// </summary>
	[ClientRpc]
	void AnotherBoardRPC(string _boardName)
	{
		if (Directory.Exists(Application.persistentDataPath + "/Boards/" + _boardName) == false)
		{
			// A peer without this board goes back to scene 0.
			SceneManager.LoadScene(0);
			return;
		}

		board = BoardSaver.LoadBoard(Application.persistentDataPath + "/Boards/" + _boardName);
		
		questions = new List<List<Question>>();
		duels = new List<Duel>();
		int numCollum = board.categorieNames.Length;
		int numRows = board.rows;
		for (int i = 0; i < numCollum; i++)
		{
			questions.Add(new List<Question>());
			for (int j = 0; j < numRows; j++)
			{
				Question loadedQuestion = BoardSaver.LoadQuestion("Q-" + i + "-" + j);
				questions[i].Add(loadedQuestion);
			}
		}

		string[] pathes = Directory.GetFiles(Application.persistentDataPath + "/Boards/" + _boardName + "/Duels");
		Array.Sort(pathes);

		for (int i = 0; i < pathes.Length; i++)
		{
			duels.Add(BoardSaver.LoadDuelFromPath(pathes[i]));
			duels[i].index = i;
		}
		
		question = 0;
		questionAnswered = new bool[numCollum, numRows];
		
		
		boardButtonScripts = new List<List<BoardButtonScript>>();
		
		if (isServer)
		{
			chooseAnotherBoardPanel.SetActive(false);
			endBoardPanel.SetActive(false);
			hostDoubleImage.SetActive(false);

			hostBoardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1300 / (float)(numCollum + 0.5),
				700 / (float)(numRows + 1.5));
			hostBoardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(
				numCollum > 1 ? 1300 / ((numCollum + 0.5f) * (numCollum - 1) * 2f) : 0, 700 / ((numRows + 1.5f) * numRows * 2f));
			
			for (int i = 0; i < hostBoardHolder.childCount; i++)
			{
				Destroy(hostBoardHolder.GetChild(i).gameObject);
			}

			for (int i = 0; i < duelHolder.childCount; i++)
			{
				Destroy(duelHolder.GetChild(i).gameObject);
			}

			for (int categorie = 0; categorie < numCollum; categorie++)
			{
				boardButtonScripts.Add(new List<BoardButtonScript>());
				HeaderButtonScript item =
					Instantiate(boardHeaderPrefab, hostBoardHolder).GetComponent<HeaderButtonScript>();
				item.background.color = Color.white;
				item.nameText.text = board.categorieNames[categorie];
				item.collum = categorie;
				for (int row = 0; row < numRows; row++)
				{
					BoardButtonScript b =
						Instantiate(boardQuestionPrefab, hostBoardHolder).GetComponent<BoardButtonScript>();
					boardButtonScripts[categorie].Add(b);
					b.background.color = questionActiveColor;
					b.wertTxt.text = questions[categorie][row].wert.ToString();
					b.collum = categorie;
					b.row = row;
				}
			}
			
			// The host stops after building its own grid; the rest builds the player grid.
			return;
		}
		doubleImage.SetActive(false);
		
		
		playerBoardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1500 / (float)(numCollum + 0.5),
			750 / (float)(numRows + 1.5));
		playerBoardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(
			numCollum > 1 ? 1500 / ((numCollum + 0.5f) * (numCollum - 1) * 2f) : 0, 750 / ((numRows + 1.5f) * numRows * 2f));
		
		for (int i = 0; i < playerBoardHolder.childCount; i++)
		{
			Destroy(playerBoardHolder.GetChild(i).gameObject);
		}
		
		for (int categorie = 0; categorie < numCollum; categorie++)
		{
			boardButtonScripts.Add(new List<BoardButtonScript>());
			HeaderButtonScript item = Instantiate(boardHeaderPrefab, playerBoardHolder).GetComponent<HeaderButtonScript>();
			item.background.color = Color.white;
			item.nameText.text = board.categorieNames[categorie];
			item.collum = categorie;
			for (int row = 0; row < numRows; row++)
			{
				BoardButtonScript b = Instantiate(boardQuestionPrefab, playerBoardHolder).GetComponent<BoardButtonScript>();
				boardButtonScripts[categorie].Add(b);
				b.background.color = questionActiveColor;
				b.wertTxt.text = questions[categorie][row].wert.ToString();
				b.collum = categorie;
				b.row = row;
			}
		}
	}

	public void BackFromAnotherBoard()
	{
		anotherBoard = false;
		chooseAnotherBoardPanel.SetActive(false);
	}

	/// <summary>
	/// Host edit of a joker count: the host shows the number, and clients show the icon only while
	/// the count is above zero.
	/// </summary>
	public void ChangeJoker(int _playerIndex, int _jokerIndex, int _anz)
	{
		if (!team)
		{
			playerItems[_playerIndex].hostJokerAnz[_jokerIndex].text = _anz.ToString();
		}
		else
		{
			// In team mode the index is a team row.
			teamItems[_playerIndex].hostJokerAnz[_jokerIndex].text = _anz.ToString();
		}

		JokerChangedRPC(_playerIndex, _jokerIndex, _anz);
	}

	[ClientRpc]
	void JokerChangedRPC(int _playerIndex, int _jokerIndex, int _anz)
	{
		if (isServer) return;

		if (!team)
		{
			playerItems[_playerIndex].joker[_jokerIndex].SetActive(_anz > 0);
			playerItems[_playerIndex].jokerAnz[_jokerIndex].text = _anz + "x";
		}
		else
		{
			teamItems[_playerIndex].joker[_jokerIndex].SetActive(_anz > 0);
			teamItems[_playerIndex].jokerAnz[_jokerIndex].text = _anz + "x";
		}
	}

	
	

	//Fragenzeug
	

	public void QuestionClick(int collum, int row)
	{
		// Only the host opens questions. This stages the question on the host with every reveal
		// hidden until ShowQuestionPanel sends it to players.
		if (!isServer) return;

		allShowBtns.SetActive(false);
		endQuestionBtn.SetActive(false);
		decideCorrectness.SetActive(false);
		timerQuestionObject.SetActive(false);
		
		closeQuestionBtn.SetActive(true);
		showQuestionPanelBtn.SetActive(true);

		currCol = collum;
		currRow = row;
		currQuestion = questions[collum][row];

		if (currQuestion.gold)
		{
			hostQuestionBackground.color = questionGoldenColor;
		}
		else
		{
			hostQuestionBackground.color = questionActiveColor;
		}
		
		
		hostCategorieTxt.text = board.categorieNames[collum];
		hostWertTxt.text = currQuestion.wert.ToString();

		if (string.IsNullOrEmpty(currQuestion.answer))
		{
			showAnswerTextBtn.SetActive(false);
		}
		else
		{
			showAnswerTextBtn.SetActive(true);
		}


		// A new question unlocks every buzzer and clears the lineup progress and any earlier typed
		// answers.
		buzzerGesperrt = new bool[playerNames.Count];
		currLineup = -1;
		buzzerFrei = true;

		lineups=new List<TMP_Text>();
		
		for (int i = 0; i < hostLineupHolder.childCount; i++)
		{
			Destroy(hostLineupHolder.GetChild(i).gameObject);
		}
		
		if (!team)
		{
			for (int i = 0; i < playerItems.Count; i++)
			{
				playerItems[i].schaetzAntwort.text = "";
			}
		}
		else
		{
			for (int i = 0; i < teamItems.Count; i++)
			{
				teamItems[i].schaetzAntwort.text = "";
			}
		}
		

		// Types 1 and 3 take written answers or map clicks instead of buzzes, so the buzzer stays
		// closed and the answer rows appear on the host.
		if (currQuestion.type == 1 || currQuestion.type == 3)
		{
			buzzerFrei = false;

			if (!team)
			{
				for (int i = 0; i < playerItems.Count; i++)
				{
					playerItems[i].schaetzBtns.SetActive(true);
				}
			}
			else
			{
				for (int i = 0; i < teamItems.Count; i++)
				{
					teamItems[i].schaetzBtns.SetActive(true);
				}
			}
		}


		// Type 2 lists every lineup entry on the host in red; ShowNextLineUp turns them black as
		// they are revealed.
		if (currQuestion.type == 2)
		{
			showNewLineupBtn.SetActive(true);
			for (int i = 0; i < currQuestion.lineup.Length; i++)
			{
				TMP_Text line = Instantiate(lineupPrefab, hostLineupHolder).GetComponent<TMP_Text>();
				line.text = currQuestion.lineup[i];
				line.color = Color.red;
				lineups.Add(line);
			}
		}
		else
		{
			showNewLineupBtn.SetActive(false);
		}


		for (int i = 0; i < hostMarkerHolder.childCount; i++)
		{
			Destroy(hostMarkerHolder.GetChild(i).gameObject);
		}

		// Type 3 places one marker per player, or per team, at the image centre in that row's
		// colour and clears the stored clicks.
		if (currQuestion.type == 3)
		{
			showCoordsButton.SetActive(true);
			
			if (!team)
			{
				coordsX = new float[playerItems.Count];
				coordsY = new float[playerItems.Count];
				for (int i = 0; i < playerItems.Count; i++)
				{
					GameObject marker = Instantiate(markerPrefab, hostMarkerHolder);
					marker.GetComponent<Image>().color = teamColors[i];
					marker.transform.localPosition = new Vector3(0f,0f);
					coordsX[i] = 0;
					coordsY[i] = 0;
				}
			}
			else
			{
				coordsX = new float[teamItems.Count];
				coordsY = new float[teamItems.Count];
				for (int i = 0; i < teamItems.Count; i++)
				{
					GameObject marker = Instantiate(markerPrefab, hostMarkerHolder);
					marker.GetComponent<Image>().color = teamColors[i];
					marker.transform.localPosition = new Vector3(0f,0f);
					coordsX[i] = 0;
					coordsY[i] = 0;
				}
			}
		}
		else
		{
			showCoordsButton.SetActive(false);
			hostCorrectMarker.SetActive(false);
		}
		



		hostFrageTxt.text = currQuestion.question;

		if (string.IsNullOrEmpty(currQuestion.question))
		{
			hostFrageTxt.gameObject.SetActive(false);
			showQuestionTextBtn.SetActive(false);
		}
		else
		{
			hostFrageTxt.gameObject.SetActive(true);
			showQuestionTextBtn.SetActive(true);
		}

		hostAntwortTXT.text = currQuestion.answer;
		
		stopAudioBtn.SetActive(false);

		// mediaSize entries 0 to 3 gate the question image, question audio, answer image and
		// answer audio; a size above zero turns on the matching control.
		if (currQuestion.mediaSize[0] > 0)
		{
			showQuestionImageBtn.SetActive(true);
			Destroy(questionTexture);
			questionTexture = new Texture2D(1, 1);
			questionTexture.LoadImage(currQuestion.image);
			// An image is fitted to 1000 wide when that keeps it at most 250 tall, otherwise to
			// 500 tall. A 2000×400 image becomes 1000×200, while 800×600 would be 750 tall at 1000
			// wide and so becomes about 666.7×500.
			float factor = 1000f / questionTexture.width;

			if (questionTexture.height * factor <= 250f)
			{
				hostQuestionImage.GetComponent<RectTransform>().sizeDelta =
					new Vector2(1000, questionTexture.height * factor);
			}
			else
			{
				hostQuestionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(
					questionTexture.width * (500f / questionTexture.height), 500);
			}

			hostQuestionImage.gameObject.SetActive(true);
			hostQuestionImage.texture = questionTexture;
		}
		else
		{
			showQuestionImageBtn.SetActive(false);
			hostQuestionImage.gameObject.SetActive(false);
		}


		if (currQuestion.mediaSize[1] > 0)
		{
			playQuestionSoundBtns.SetActive(true);
			questionAudio = WavUtility.ToAudioClip(currQuestion.audio);
			stopAudioBtn.SetActive(true);
		}
		else
		{
			playQuestionSoundBtns.SetActive(false);
		}


		if (currQuestion.mediaSize[2] > 0)
		{
			showAnswerImageBtn.SetActive(true);
			Destroy(answerTexture);
			answerTexture = new Texture2D(1, 1);
			answerTexture.LoadImage(currQuestion.answerImage);
		}
		else
		{
			showAnswerImageBtn.SetActive(false);
		}

		if (currQuestion.mediaSize[3] > 0)
		{
			playAnswerSoundBtns.SetActive(true);
			
			answerAudio = WavUtility.ToAudioClip(currQuestion.answerAudio);
			stopAudioBtn.SetActive(true);
		}
		else
		{
			playAnswerSoundBtns.SetActive(false);
		}

		// Turns the stored answer pixel into the image's local space: x times displayed width over
		// texture width, plus the rect's left edge. With a 1000 wide rect starting at -500 and a
		// 2000 wide texture, pixel 1000 lands at 0.
		if (currQuestion.type == 3)
		{
			hostCorrectMarker.SetActive(true);
			float xCoord = currQuestion.coords[0] * hostQuestionImage.rectTransform.rect.width / questionTexture.width +
			               hostQuestionImage.rectTransform.rect.x;
			float yCoord = currQuestion.coords[1] * hostQuestionImage.rectTransform.rect.height / questionTexture.height +
			               hostQuestionImage.rectTransform.rect.y;
			hostCorrectMarker.transform.localPosition = new Vector3(xCoord,yCoord);
		}
		
		

		hostBoardPanel.SetActive(false);
		hostQuestionPanel.SetActive(true);
	}


	/// <summary>
	/// Sends the staged question to players and opens the host's reveal controls.
	/// </summary>
	public void ShowQuestionPanel()
	{
		// Showing a cell that has not been ended yet counts it: question grows and the caller
		// moves on, wrapping after the last player, so with 3 players caller goes 0, 1, 2, 0.
		if (!questionAnswered[currCol, currRow])
		{
			question++;

			caller++; // Wechselt den caller
			if (caller >= playerNames.Count)
			{
				caller = 0;
			}

			selectedCallerTxt.text = playerNames[caller]; // Ändert den angezeigten caller
		}
		

		showQuestionPanelBtn.SetActive(false);
		allShowBtns.SetActive(true);
		endQuestionBtn.SetActive(true);
		timerQuestionObject.SetActive(true);
		closeQuestionBtn.SetActive(false);
		

		ShowQuestionPanelRPC(currCol, currRow);
	}

	[ClientRpc]
	void ShowQuestionPanelRPC(int _col, int _row)
	{
		// Also runs on the host: buzzer types light every row as open, type 3 colours each row in
		// its marker colour, and type 1 leaves the rows as they are.
		if (questions[_col][_row].type != 1 && questions[_col][_row].type != 3)
		{
			if (!team)
			{
				for (int i = 0; i < playerItems.Count; i++)
				{
					playerItems[i].background.color = buzzerActive;
				}
			}
			else
			{
				for (int i = 0; i < teamItems.Count; i++)
				{
					teamItems[i].backgrounds[0].color = buzzerActive;
					teamItems[i].backgrounds[1].color = buzzerActive;
				}
			}
		}
		else if (questions[_col][_row].type == 3)
		{
			for (int i = 0; i < playerMarkerHolder.childCount; i++)
			{
				Destroy(playerMarkerHolder.GetChild(i).gameObject);
			}

			if (!team)
			{
				for (int i = 0; i < playerItems.Count; i++)
				{
					playerItems[i].background.color = teamColors[i];
				}
			}
			else
			{
				for (int i = 0; i < teamItems.Count; i++)
				{
					teamItems[i].backgrounds[0].color = teamColors[i];
					teamItems[i].backgrounds[1].color = teamColors[i];
				}
			}
		}

		if (isServer) return;

		// Clients keep their own question count under the same rule, so that the doubled marker
		// matches the host.
		if (!questionAnswered[_col, _row])
		{
			question++;
		}

		frageTxt.gameObject.SetActive(false);
		questionImage.gameObject.SetActive(false);
		antwortObj.SetActive(false);

		currCol = _col;
		currRow = _row;
		currQuestion = questions[_col][_row];

		if (currQuestion.gold)
		{
			playerQuestionBackground.color = questionGoldenColor;
		}
		else
		{
			playerQuestionBackground.color = questionActiveColor;
		}

		categorieTxt.text = board.categorieNames[_col];
		wertTxt.text = currQuestion.wert.ToString();
		
		for (int i = 0; i < lineupHolder.childCount; i++)
		{
			Destroy(lineupHolder.GetChild(i).gameObject);
		}

		// Type 1 shows an empty text field, type 3 enables clicks on the image, and every other
		// type shows the buzzer.
		if (currQuestion.type == 1)
		{
			buzzer.gameObject.SetActive(false);
			inputField.gameObject.SetActive(true);
			inputField.text = "";
		}
		else if (currQuestion.type == 3)
		{
			buzzer.gameObject.SetActive(false);
			inputField.gameObject.SetActive(false);
			
			for (int i = 0; i < playerMarkerHolder.childCount; i++)
			{
				Destroy(playerMarkerHolder.GetChild(i).gameObject);
			}

			isMapQuestion = true;
		}
		else
		{
			buzzer.gameObject.SetActive(true);
			inputField.gameObject.SetActive(false);
			buzzer.color = buzzerActive;
		}
		

		boardPanel.SetActive(false);
		questionPanel.SetActive(true);
	}

	/// <summary>
	/// Called by the host's button or when the countdown runs out; marks the cell answered and
	/// closes the buzzer before telling players.
	/// </summary>
	public void EndQuestion()
	{
		questionAnswered[currCol, currRow] = true;
		buzzerFrei = false;

		if (currQuestion.type == 1)
		{
			EndSchaetzRPC();
		}
		else if (currQuestion.type == 3)
		{
			EndMapRPC();
		}

		endQuestionBtn.SetActive(false);
		closeQuestionBtn.SetActive(true);
		EndQuestionRPC();
	}

	[ClientRpc]
	void EndSchaetzRPC()
	{
		if (isServer) return;
		
		// Each client puts its own typed text into its own row; in team mode that row is
		// myPlayerID / 2.
		if (!team)
		{
			playerItems[myPlayerID].schaetzBtns.SetActive(true);
			playerItems[myPlayerID].schaetzAntwort.text = inputField.text;
		}
		else
		{
			teamItems[myPlayerID/2].schaetzBtns.SetActive(true);
			teamItems[myPlayerID/2].schaetzAntwort.text = inputField.text;
		}
		
		inputField.gameObject.SetActive(false);
	}
	
	[ClientRpc]
	void EndMapRPC()
	{
		if (isServer) return;
		
		isMapQuestion = false;
	}

	[ClientRpc]
	void EndQuestionRPC()
	{
		questionAnswered[currCol, currRow] = true;


		// Map rows keep their marker colours; all other rows go back to the inactive colour.
		if (currQuestion.type != 3)
		{
			if (!team)
			{
				for (int i = 0; i < playerItems.Count; i++)
				{
					playerItems[i].background.color = buzzerDeactive;
				}
			}
			else
			{
				for (int i = 0; i < teamItems.Count; i++)
				{
					teamItems[i].backgrounds[0].color = buzzerDeactive;
					teamItems[i].backgrounds[1].color = buzzerDeactive;
				}
			}
		}

		if (isServer) return;

		buzzer.color = buzzerDeactive;
	}

	
	/// <summary>
	/// Returns the host to the board, with the doubled marker under the same threshold as
	/// GiveInfoTRPC.
	/// </summary>
	public void CloseQuestion()
	{
		hostQuestionPanel.SetActive(false);
		hostCorrectMarker.SetActive(false);
		hostBoardPanel.SetActive(true);
		hostDoubleImage.SetActive(question >= board.categorieNames.Length * board.rows - board.doubleForLast);
		hostTimerSlider.gameObject.SetActive(false);

		CloseQuestionRPC();
	}

	[ClientRpc]
	void CloseQuestionRPC()
	{
		audioSource.Stop();
		// An ended question greys out its cell on every peer; closing without ending leaves the
		// cell in the active colour.
		if (questionAnswered[currCol, currRow])
		{
			boardButtonScripts[currCol][currRow].background.color = questionInactiveColor;
		}

		if (!team)
		{
			for (int i = 0; i < playerItems.Count; i++)
			{
				playerItems[i].schaetzBtns.SetActive(false);
				playerItems[i].background.color = buzzerDeactive;
			}
		}
		else
		{
			for (int i = 0; i < teamItems.Count; i++)
			{
				teamItems[i].schaetzBtns.SetActive(false);
				teamItems[i].backgrounds[0].color = buzzerDeactive;
				teamItems[i].backgrounds[1].color = buzzerDeactive;
			}
		}

		// Stops every coroutine on this component on each peer, including a running countdown and
		// timed audio.
		StopAllCoroutines();

		if (isServer) return;

		for (int i = 0; i < playerMarkerHolder.childCount; i++)
		{
			Destroy(playerMarkerHolder.GetChild(i).gameObject);
		}


		playerTimerSlider.gameObject.SetActive(false);
		playerCorrectMarker.SetActive(false);
		doubleImage.SetActive(question >= board.categorieNames.Length * board.rows - board.doubleForLast);
		questionPanel.SetActive(false);
		boardPanel.SetActive(true);
	}

	/// <summary>
	/// Player button; the server decides whether the press counts.
	/// </summary>
	public void Buzzer()
	{
		BuzzerCMD(myPlayerID);
	}

	[Command(requiresAuthority = false)]
	void BuzzerCMD(int _playerID)
	{
		// Only the first press made while the buzzer is open, by an unlocked player, counts. It
		// closes the buzzer, so every later press is dropped until Incorrect or KeinAbzug reopens
		// it.
		if (!buzzerFrei || buzzerGesperrt[_playerID]) return;

		buzzerFrei = false;

		// Any shown image and any playing audio stop for everyone as soon as someone buzzes.
		HideImage();
		StopAudio();

		BuzzerRPC(_playerID);
		buzzered = _playerID;
		decideCorrectness.SetActive(true);
	}

	[ClientRpc]
	void BuzzerRPC(int _playerID)
	{
		PlayBuzzerSound();

		if (!team)
		{
			for (int i = 0; i < playerItems.Count; i++)
			{
				playerItems[i].background.color = buzzerDeactive;
			}

			playerItems[_playerID].background.color = buzzerPressed;
		}
		else
		{
			for (int i = 0; i < teamItems.Count; i++)
			{
				teamItems[i].backgrounds[0].color = buzzerDeactive;
				teamItems[i].backgrounds[1].color = buzzerDeactive;
			}

			// For example, player 3 lights team 1, slot 1.
			int teamIndex = _playerID / 2;
			teamItems[teamIndex].backgrounds[_playerID % 2].color = buzzerPressed;
		}

		if (isServer) return;


		if (_playerID == myPlayerID)
		{
			buzzer.color = buzzerPressed;
		}
		else
		{
			buzzer.color = buzzerDeactive;
		}
	}


	void PlayBuzzerSound()
	{
		soundSource.PlayOneShot(buzzerSound);
	}


	/// <summary>
	/// Host toggle of one player's buzzer lock; ignored for types 1 and 3, which do not use the
	/// buzzer.
	/// </summary>
	public void LockBuzzer(int _playerID)
	{
		if (currQuestion.type == 1 || currQuestion.type == 3) return;

		buzzerGesperrt[_playerID] = !buzzerGesperrt[_playerID];

		// The current open state is sent along, so each row redraws correctly whether or not the
		// buzzer is open right now.
		LockBuzzerRPC(_playerID, buzzerGesperrt[_playerID], buzzerFrei);
	}

	[ClientRpc]
	void LockBuzzerRPC(int _playerID, bool _locked, bool _buzzerFrei)
	{
		if (!team)
		{
			// A row shows as open only when the buzzer is open and this player is unlocked.
			if (_buzzerFrei && !_locked)
			{
				playerItems[_playerID].background.color = buzzerActive;
			}
			else
			{
				playerItems[_playerID].background.color = buzzerDeactive;
			}
		}
		else
		{
			int teamIndex = _playerID / 2;
			if (_buzzerFrei && !_locked)
			{
				teamItems[teamIndex].backgrounds[_playerID % 2].color = buzzerActive;
			}
			else
			{
				teamItems[teamIndex].backgrounds[_playerID % 2].color = buzzerDeactive;
			}
		}

		if (myPlayerID != _playerID || isServer) return;

		if (_buzzerFrei && !_locked)
		{
			buzzer.color = buzzerActive;
		}
		else
		{
			buzzer.color = buzzerDeactive;
		}
	}

	/// <summary>
	/// Sent on each edit of the estimate field so that the host sees the typed answer as it
	/// changes.
	/// </summary>
	public void ChangeTextFieldInput()
	{
		ChangeTextFieldInputCMD(myPlayerID, inputField.text);
	}

	[Command(requiresAuthority = false)]
	void ChangeTextFieldInputCMD(int _playerID, string _input)
	{
		if (!team)
		{
			playerItems[_playerID].schaetzAntwort.text = _input;
		}
		else
		{
			int teamIndex = _playerID / 2;
			// Turns the sender's ID into its teammate's ID (even +1, odd -1), so typing as player
			// 4 updates player 5's field and the team shares one answer.
			if (_playerID % 2 == 0)
			{
				_playerID++;
			}
			else
			{
				_playerID--;
			}

			teamItems[teamIndex].schaetzAntwort.text = _input;

			ChangeTextFieldInputRPC(_playerID, _input);
		}
	}

	[ClientRpc]
	void ChangeTextFieldInputRPC(int _playerId, string _input)
	{
		if (isServer || myPlayerID != _playerId) return;

		inputField.text = _input;
	}

	public void PressImage()
	{
		// Clicks count only while a map question is open on this client.
		if (!isMapQuestion) return;
		
		Vector2 localCursor;
		// Converts the mouse position into the image's local space; a null camera is the form used
		// for screen-space overlay canvases.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(questionImage.rectTransform, 
			Mouse.current.position.ReadValue(), null, out localCursor);

		if (!team)
		{
			// Single players send their player ID and teams their team index; the host keeps one
			// marker per such index.
			PressedImageCMD(myPlayerID, localCursor.x, localCursor.y);
		}
		else
		{
			PressedImageCMD(myPlayerID/2, localCursor.x, localCursor.y);
		}

		// This client keeps a single marker and moves it on each new click.
		if (playerMarkerHolder.childCount > 0)
		{
			playerMarkerHolder.GetChild(0).localPosition = new Vector3(localCursor.x, localCursor.y);
		}
		else
		{
			GameObject marker = Instantiate(markerPrefab, playerMarkerHolder);
			marker.transform.localPosition = new Vector3(localCursor.x, localCursor.y);
			
			if (!team)
			{
				marker.GetComponent<Image>().color = teamColors[myPlayerID];
			}
			else
			{
				marker.GetComponent<Image>().color = teamColors[myPlayerID/2];
			}
		}
	}

	/// <summary>
	/// Moves the sender's marker on the host, stores the click, and shows its distance to the
	/// answer in texture pixels.
	/// </summary>
	[Command(requiresAuthority = false)]
	void PressedImageCMD(int _playerIndex, float _x, float _y)
	{
		hostMarkerHolder.GetChild(_playerIndex).localPosition = new Vector3(_x, _y);

		coordsX[_playerIndex] = _x;
		coordsY[_playerIndex] = _y;

		// Reverses the display mapping: local x minus the rect's left edge, scaled by texture
		// width over rect width. With rect x -500, width 1000 and a 2000 wide texture, local 0
		// becomes pixel 1000.
		int imageX = (int)((_x - hostQuestionImage.rectTransform.rect.x) * questionTexture.width / hostQuestionImage.rectTransform.rect.width);
		int imageY = (int)((_y - hostQuestionImage.rectTransform.rect.y) * questionTexture.height / hostQuestionImage.rectTransform.rect.height);

		

		if (!team)
		{
			// Straight-line distance in pixels: a click at (1000, 400) against an answer at (1003,
			// 404) shows 5.
			playerItems[_playerIndex].schaetzAntwort.text =
				Mathf.Sqrt(Mathf.Pow(Mathf.Abs(imageX - currQuestion.coords[0]), 2) +
				           Mathf.Pow(Mathf.Abs(imageY - currQuestion.coords[1]), 2)).ToString();
		}
		else
		{
			teamItems[_playerIndex].schaetzAntwort.text =
				Mathf.Sqrt(Mathf.Pow(Mathf.Abs(imageX - currQuestion.coords[0]), 2) +
				           Mathf.Pow(Mathf.Abs(imageY - currQuestion.coords[1]), 2)).ToString();

			// Teammates receive the click, so both of them see the team marker.
			PressedImageRPC(_playerIndex, _x, _y);
		}
	}
	
	[ClientRpc]
	void PressedImageRPC(int _teamIndex, float _x, float _y)
	{
		// Only members of that team move their marker, the clicking player included.
		if (myPlayerID / 2 != _teamIndex) return;
		if (playerMarkerHolder.childCount > 0)
		{
			playerMarkerHolder.GetChild(0).localPosition = new Vector3(_x, _y);
		}
		else
		{
			GameObject marker = Instantiate(markerPrefab, playerMarkerHolder);
			marker.transform.localPosition = new Vector3(_x, _y);
			marker.GetComponent<Image>().color = teamColors[_teamIndex];
		}
	}

	/// <summary>
	/// Team chat: each edit is stored on the host under the sender's slot and copied to the
	/// teammate.
	/// </summary>
	public void ChangeMsgInput(string _msg)
	{
		ChangeMsgInputCMD(myPlayerID, _msg);
	}

	[Command(requiresAuthority = false)]
	void ChangeMsgInputCMD(int _playerID, string _msg)
	{
		teamItems[_playerID / 2].msgs[_playerID % 2].text = _msg;

		int other;

		if (_playerID % 2 == 0)
		{
			other = _playerID + 1;
		}
		else
		{
			other = _playerID - 1;
		}

		// The RPC carries the teammate's ID, to address it, and the sender's slot, to fill: when
		// player 4 writes, player 5 sees the text in slot 0.
		ChangeMsgInputRPC(other, _playerID%2, _msg);
	}

	[ClientRpc]
	void ChangeMsgInputRPC(int _playerID, int _other, string _msg)
	{
		if ( isServer || _playerID != myPlayerID) return;
		
		teamItems[_playerID / 2].msgs[_other].text = _msg;
	}

	public void ShowQuestionTxt()
	{
		showQuestionTextBtn.SetActive(false);
		ShowQuestionTxtRPC();
	}

	[ClientRpc]
	void ShowQuestionTxtRPC()
	{
		if (isServer) return;

		frageTxt.gameObject.SetActive(true);
		frageTxt.text = currQuestion.question;
	}
	

	/// <summary>
	/// Reveals entries in order starting from -1: with 3 entries, the calls show 0, 1 and 2, and
	/// the button hides once index 2 is reached.
	/// </summary>
	public void ShowNextLineUp()
	{
		currLineup++;
		if (currLineup == currQuestion.lineup.Length - 1)
		{
			showNewLineupBtn.SetActive(false);
		}

		lineups[currLineup].color = Color.black;
		
		ShowNextLineUpRPC(currLineup);
	}

	[ClientRpc]
	void ShowNextLineUpRPC(int _currLineup)
	{
		TMP_Text line = Instantiate(lineupPrefab, lineupHolder).GetComponent<TMP_Text>();
		// Players only ever see revealed lines, added one at a time.
		line.text = currQuestion.lineup[_currLineup];
	}

	public void ShowAnswerTxt()
	{
		showAnswerTextBtn.SetActive(false);
		ShowAnswerTxtRPC();
	}

	[ClientRpc]
	void ShowAnswerTxtRPC()
	{
		if (isServer) return;

		antwortObj.SetActive(true);
		antwortTXT.text = currQuestion.answer;
	}
	
	/// <summary>
	/// Shows players the correct map point; the host already sees it from QuestionClick.
	/// </summary>
	public void ShowAnswerMarker()
	{
		showCoordsButton.SetActive(false);
		ShowAnswerMarkerRPC();
	}

	[ClientRpc]
	void ShowAnswerMarkerRPC()
	{
		if (isServer) return;

		playerCorrectMarker.SetActive(true);
		// The same pixel-to-local mapping the host used, applied to the player's image rect.
		float xCoord = currQuestion.coords[0] * questionImage.rectTransform.rect.width / questionTexture.width +
		               questionImage.rectTransform.rect.x;
		float yCoord = currQuestion.coords[1] * questionImage.rectTransform.rect.height / questionTexture.height +
		               questionImage.rectTransform.rect.y;
		playerCorrectMarker.transform.localPosition = new Vector3(xCoord,yCoord);
	}


	/// <summary>
	/// Loads the question image fresh, shows it on the host, and swaps which show button is
	/// available, so the host can switch to the answer image.
	/// </summary>
	public void ShowQuestionImage()
	{
		Destroy(questionTexture);
		questionTexture = new Texture2D(1, 1);
		questionTexture.LoadImage(currQuestion.image);


		hostQuestionImage.gameObject.SetActive(true);
		hostQuestionImage.texture = questionTexture;

		float factor = 1000f / questionTexture.width;

		if (questionTexture.height * factor <= 250f)
		{
			hostQuestionImage.GetComponent<RectTransform>().sizeDelta =
				new Vector2(1000, questionTexture.height * factor);
		}
		else
		{
			hostQuestionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(
				questionTexture.width * (500f / questionTexture.height), 500);
		}

		showQuestionImageBtn.SetActive(false);
		if (currQuestion.mediaSize[2] > 0)
		{
			showAnswerImageBtn.SetActive(true);
		}

		ShowQuestionImageRPC();
	}

	[ClientRpc]
	void ShowQuestionImageRPC()
	{
		if (isServer) return;

		// Each client decodes the image from its own loaded question data; only the call itself
		// crosses the network.
		Destroy(questionTexture);
		questionTexture = new Texture2D(1, 1);
		questionTexture.LoadImage(currQuestion.image);

		questionImage.gameObject.SetActive(true);
		questionImage.texture = questionTexture;

		float factor = 1000f / questionTexture.width;

		if (questionTexture.height * factor <= 250f)
		{
			questionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, questionTexture.height * factor);
		}
		else
		{
			questionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(
				questionTexture.width * (500f / questionTexture.height), 500);
		}
	}

	public void ShowAnswerImage()
	{
		Destroy(answerTexture);
		answerTexture = new Texture2D(1, 1);
		answerTexture.LoadImage(currQuestion.answerImage);


		hostQuestionImage.gameObject.SetActive(true);
		hostQuestionImage.texture = answerTexture;

		float factor = 1000f / answerTexture.width;

		if (answerTexture.height * factor <= 250f)
		{
			hostQuestionImage.GetComponent<RectTransform>().sizeDelta =
				new Vector2(1000, answerTexture.height * factor);
		}
		else
		{
			hostQuestionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(
				answerTexture.width * (500f / answerTexture.height), 500);
		}

		showAnswerImageBtn.SetActive(false);
		if (currQuestion.mediaSize[0] > 0)
		{
			showQuestionImageBtn.SetActive(true);
		}

		ShowAnswerImageRPC();
	}

	[ClientRpc]
	void ShowAnswerImageRPC()
	{
		if (isServer) return;
		
		Destroy(answerTexture);
		answerTexture = new Texture2D(1, 1);
		answerTexture.LoadImage(currQuestion.answerImage);

		questionImage.gameObject.SetActive(true);
		questionImage.texture = answerTexture;

		float factor = 1000f / answerTexture.width;

		if (answerTexture.height * factor <= 250f)
		{
			questionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, answerTexture.height * factor);
		}
		else
		{
			questionImage.GetComponent<RectTransform>().sizeDelta = new Vector2(
				answerTexture.width * (500f / answerTexture.height), 500);
		}
	}


	/// <summary>
	/// Re-enables the show buttons for whichever images exist, then hides the image for players;
	/// the host's own image stays visible.
	/// </summary>
	public void HideImage()
	{
		if (currQuestion.mediaSize[0] > 0)
		{
			showQuestionImageBtn.SetActive(true);
		}
		if (currQuestion.mediaSize[2] > 0)
		{
			showAnswerImageBtn.SetActive(true);
		}
		HideImageRPC();
	}

	[ClientRpc]
	public void HideImageRPC()
	{
		if (isServer) return;

		questionImage.gameObject.SetActive(false);
	}

	public void PlayQuestionSound(float _length)
	{
		PlayQuestionSoundRPC(_length);
	}

	/// <summary>
	/// float.Parse throws on text that is not a number, and then nothing is sent.
	/// </summary>
	public void PlayCustomQuestionSound()
	{
		PlayQuestionSoundRPC(float.Parse(customQuestionAudio.text));
	}

	[ClientRpc]
	void PlayQuestionSoundRPC(float _length)
	{
		audioSource.Stop();

		questionAudio = WavUtility.ToAudioClip(currQuestion.audio);


		// Lengths below 1 play the whole clip; otherwise the clip stops after that many seconds,
		// so 5 cuts it at 5 s.
		if (_length < 1f)
		{
			audioSource.PlayOneShot(questionAudio);
		}
		else
		{
			StartCoroutine(PlayAudioFor(true, _length));
		}
	}


	public void PlayAnswerSound(float _length)
	{
		PlayAnswerSoundRPC(_length);
	}

	public void PlayCustomAnswerSound()
	{
		PlayAnswerSoundRPC(float.Parse(customAnswerAudio.text));
	}

	[ClientRpc]
	void PlayAnswerSoundRPC(float _length)
	{
		audioSource.Stop();

		answerAudio = WavUtility.ToAudioClip(currQuestion.answerAudio);


		if (_length < 1f)
		{
			audioSource.PlayOneShot(answerAudio);
		}
		else
		{
			StartCoroutine(PlayAudioFor(false, _length));
		}
	}

	/// <summary>
	/// Plays the chosen clip and stops the audio source after the wait; StopAllCoroutines in
	/// CloseQuestionRPC cancels a pending stop.
	/// </summary>
	IEnumerator PlayAudioFor(bool _question, float _length)
	{
		if (_question)
		{
			audioSource.PlayOneShot(questionAudio);
		}
		else
		{
			audioSource.PlayOneShot(answerAudio);
		}

		yield return new WaitForSeconds(_length);

		audioSource.Stop();
	}


	public void StopAudio()
	{
		StopAudioRPC();
	}

	[ClientRpc]
	void StopAudioRPC()
	{
		audioSource.Stop();
	}

	/// <summary>
	/// Shows one answer to players: type 1 sends the text from the host's row, and other types send
	/// the stored map click. The index is a player ID or a team index, matching how the rows and
	/// coordinates were filled.
	/// </summary>
	public void RevealPlayerAnswer(int _playerId)
	{
		if (currQuestion.type == 1)
		{
			if (!team)
			{
				RevealPlayerAnswerRPC(_playerId, playerItems[_playerId].schaetzAntwort.text, 0, 0);
			}
			else
			{
				RevealPlayerAnswerRPC(_playerId, teamItems[_playerId].schaetzAntwort.text, 0, 0);
			}
		}
		else
		{
			RevealPlayerAnswerRPC(_playerId, "", coordsX[_playerId], coordsY[_playerId]);
		}
	}

	[ClientRpc]
	void RevealPlayerAnswerRPC(int _playerId, string _antwort, float _x, float _y)
	{
		if (currQuestion.type == 1)
		{
			if (!team)
			{
				playerItems[_playerId].schaetzBtns.SetActive(true);
				playerItems[_playerId].schaetzAntwort.text = _antwort;
			}
			else
			{
				teamItems[_playerId].schaetzBtns.SetActive(true);
				teamItems[_playerId].schaetzAntwort.text = _antwort;
			}
		}
		else
		{
			// Revealed map markers stack up, one per revealed index, each in that index's colour.
			GameObject marker = Instantiate(markerPrefab, playerMarkerHolder);
			marker.transform.localPosition = new Vector3(_x, _y);
			marker.GetComponent<Image>().color = teamColors[_playerId];
		}
	}

	
	/// <summary>
	/// Opens the duel setup with no duel or players chosen; the duel and player lists are only
	/// built while their holders are empty.
	/// </summary>
	public void DuelClick()
	{
		choosenDuel = -1;
		choosenDuelPlayers = new List<int>();
		playerDuelSelected = new List<PlayerDuellItemScript>();

		if (duelHolder.childCount < 1)
		{
			for (int i = 0; i < duels.Count; i++)
			{
				DuelItemScript item = Instantiate(duelItemPrefab, duelHolder).GetComponent<DuelItemScript>();
				// A duel is labelled by the category and value of the cell it points at.
				item.duellName.text = board.categorieNames[duels[i].collum] + ": " + questions[duels[i].collum][duels[i].row].wert;
				item.duellIndex = i;
			}
		}

		if (playerDuelHolder.childCount < 1)
		{
			for (int i = 0; i < playerNames.Count; i++)
			{
				PlayerDuellItemScript item = Instantiate(playerDuelItemPrefab, playerDuelHolder).GetComponent<PlayerDuellItemScript>();
				item.playerName.text = playerNames[i];
				item.playerIndex = i;
			}
		}

		for (int i = 0; i < playerDuelSelectedHolder.childCount; i++)
		{
			Destroy(playerDuelSelectedHolder.GetChild(i).gameObject);
		}


		hostDuelPlayPanel.SetActive(false);
		hostDuelSettingsPanel.SetActive(true);
		hostBoardPanel.SetActive(false);
		hostDuelPanel.SetActive(true);
	}
	
	public void SelectDuel(int _duel)
	{
		choosenDuel = _duel;
		duelNameTxt.text = board.categorieNames[duels[_duel].collum] + ": " + questions[duels[_duel].collum][duels[_duel].row].wert;
	}
	
	/// <summary>
	/// Keeps the last two distinct picks: choosing A, B and then C leaves B and C, and picking
	/// someone already chosen does nothing.
	/// </summary>
	public void SelectDuelPlayer(int _player)
	{
		if (choosenDuelPlayers.Contains(_player)) return;
		if (choosenDuelPlayers.Count > 1)
		{
			Destroy(playerDuelSelected[0].gameObject);
			playerDuelSelected.RemoveAt(0);
			choosenDuelPlayers.RemoveAt(0);
		}
		choosenDuelPlayers.Add(_player);
		PlayerDuellItemScript item = Instantiate(playerDuelSelectedItemPrefab, playerDuelSelectedHolder).GetComponent<PlayerDuellItemScript>();
		item.playerName.text = playerNames[_player];
		playerDuelSelected.Add(item);
	}

	public void StartDuel()
	{
		// Needs a duel and two players; the stake is the absolute value of the input, and zero
		// cancels the start.
		if (choosenDuel < 0 || choosenDuelPlayers.Count < 2) return;
		
		// int.Parse throws on text that is not a whole number, which ends the call before any UI
		// change.
		duelEinsatz = Mathf.Abs(int.Parse(duelEinsatzInput.text));

		if (duelEinsatz == 0) return;

		for (int i = 0; i < hostDuelAnswerHolder.childCount; i++)
		{
			Destroy(hostDuelAnswerHolder.GetChild(i).gameObject);
		}

		hostDuelQuestion.text = duels[choosenDuel].question;
		for (int i = 0; i < duels[choosenDuel].phrases.Length; i++)
		{
			DuelAntwortItemScript item = Instantiate(hostDuelAnswerPrefab, hostDuelAnswerHolder).GetComponent<DuelAntwortItemScript>();
			item.antwortText.text = duels[choosenDuel].phrases[i];
			item.antwortIndex = i;
		}

		hostDuelPlayerRechts.color = buzzerDeactive;
		hostDuelPlayerLinks.color = buzzerDeactive;

		hostDuelPlayerLinksTxt.text = playerNames[choosenDuelPlayers[0]];
		hostDuelPlayerRechtsTxt.text = playerNames[choosenDuelPlayers[1]];

		selectStarterButtonLinks.SetActive(true);
		selectStarterButtonRechts.SetActive(true);

		wrongAnswerDuelBtn.SetActive(true);
		closeDuelBtn.SetActive(false);

		hostDuelSettingsPanel.SetActive(false);
		hostDuelPlayPanel.SetActive(true);

		// Players receive the duel index and both player IDs; the answers start blank and fill in
		// as the host reveals them.
		StartDuelRPC(choosenDuel, choosenDuelPlayers[0], choosenDuelPlayers[1]);
	}

	[ClientRpc]
	void StartDuelRPC(int _duel, int _player1, int _player2)
	{
		duelOver = false;

		if (isServer) return;

		duelPlayerLinks.color = buzzerDeactive;
		duelPlayerRechts.color = buzzerDeactive;

		duelPlayerLinksTxt.text = playerNames[_player1];
		duelPlayerRechtsTxt.text = playerNames[_player2];

		for (int i = 0; i < duelAntwortListe.Count; i++)
		{
			Destroy(duelAntwortListe[i].gameObject);
		}

		choosenDuel = _duel;
		duelAntwortListe = new List<TMP_Text>();
		duelQuestion.text = duels[_duel].question;
		for (int i = 0; i < duels[_duel].phrases.Length; i++)
		{
			// Empty text slots, one per answer, filled in by RevealAnswerRPC.
			duelAntwortListe.Add(Instantiate(duelAnswerPrefab, duelAnswerHolder).GetComponent<TMP_Text>());
		}

		duelPanel.SetActive(true);
	}

	/// <summary>
	/// Sets who answers first; the starter buttons hide, so the choice is made once per duel.
	/// </summary>
	public void SelectStarter(bool _links)
	{
		duelErsterDran = _links;

		if (duelErsterDran)
		{
			hostDuelPlayerLinks.color = buzzerPressed;
			hostDuelPlayerRechts.color = buzzerDeactive;
		}
		else
		{
			hostDuelPlayerLinks.color = buzzerDeactive;
			hostDuelPlayerRechts.color = buzzerPressed;
		}

		selectStarterButtonLinks.SetActive(false);
		selectStarterButtonRechts.SetActive(false);


		SelectStarterRPC(_links);
	}

	[ClientRpc]
	void SelectStarterRPC(bool _links)
	{
		if (isServer) return;

		duelErsterDran = _links;

		if (duelErsterDran)
		{
			duelPlayerLinks.color = buzzerPressed;
			duelPlayerRechts.color = buzzerDeactive;
		}
		else
		{
			duelPlayerLinks.color = buzzerDeactive;
			duelPlayerRechts.color = buzzerPressed;
		}
	}

	/// <summary>
	/// Each correct answer passes the turn to the other side until the duel is decided; after that,
	/// reveals only uncover text.
	/// </summary>
	public void RevealAnswer(int _index)
	{
		if (!duelOver)
		{
			duelErsterDran = !duelErsterDran;

			if (duelErsterDran)
			{
				hostDuelPlayerLinks.color = buzzerPressed;
				hostDuelPlayerRechts.color = buzzerDeactive;
			}
			else
			{
				hostDuelPlayerLinks.color = buzzerDeactive;
				hostDuelPlayerRechts.color = buzzerPressed;
			}
		}


		RevealAnswerRPC(_index);
	}

	[ClientRpc]
	void RevealAnswerRPC(int _index)
	{
		if (!duelOver)
		{
			PlayCorrectSound();
		}

		if (isServer) return;

		if (!duelOver)
		{
			duelErsterDran = !duelErsterDran;

			if (duelErsterDran)
			{
				duelPlayerLinks.color = buzzerPressed;
				duelPlayerRechts.color = buzzerDeactive;
			}
			else
			{
				duelPlayerLinks.color = buzzerDeactive;
				duelPlayerRechts.color = buzzerPressed;
			}
		}

		duelAntwortListe[_index].text = duels[choosenDuel].phrases[_index];
	}

	/// <summary>
	/// The side whose turn it is loses: if the right player errs, the left player gains the stake
	/// and the right one loses it. With stake 100 and scores 300 and 200, they become 400 and 100.
	/// In team mode the change applies to the two players' teams.
	/// </summary>
	public void WrongAnswerDuel()
	{
		int index1 = choosenDuelPlayers[0];
		int index2 = choosenDuelPlayers[1];

		if (team)
		{
			index1 = index1 / 2;
			index2 = index2 / 2;
		}

		if (!duelErsterDran)
		{
			hostDuelPlayerLinks.color = buzzerPressed;
			hostDuelPlayerRechts.color = buzzerDeactive;

			PunkteChangedRPC(index1, playerPunkte[index1] + duelEinsatz, 0);
			PunkteChangedRPC(index2, playerPunkte[index2] - duelEinsatz, 0);
		}
		else
		{
			hostDuelPlayerLinks.color = buzzerDeactive;
			hostDuelPlayerRechts.color = buzzerPressed;

			PunkteChangedRPC(index1, playerPunkte[index1] - duelEinsatz, 0);
			PunkteChangedRPC(index2, playerPunkte[index2] + duelEinsatz, 0);
		}

		wrongAnswerDuelBtn.SetActive(false);
		closeDuelBtn.SetActive(true);
		WrongAnswerDuelRPC();
	}

	[ClientRpc]
	void WrongAnswerDuelRPC()
	{
		PlayIncorrectSound();
		duelOver = true;

		if (isServer) return;

		if (!duelErsterDran)
		{
			duelPlayerLinks.color = buzzerPressed;
			duelPlayerRechts.color = buzzerDeactive;
		}
		else
		{
			duelPlayerLinks.color = buzzerDeactive;
			duelPlayerRechts.color = buzzerPressed;
		}
	}

	/// <summary>
	/// Both sides gain half the stake with integer division, so a stake of 25 gives each side 12.
	/// </summary>
	public void DrawDuel()
	{
		hostDuelPlayerLinks.color = buzzerPressed;
		hostDuelPlayerRechts.color = buzzerPressed;

		int index1 = choosenDuelPlayers[0];
		int index2 = choosenDuelPlayers[1];

		if (team)
		{
			index1 = index1 / 2;
			index2 = index2 / 2;
		}

		PunkteChangedRPC(index1, playerPunkte[index1] + duelEinsatz / 2, 0);
		PunkteChangedRPC(index2, playerPunkte[index2] + duelEinsatz / 2, 0);
		wrongAnswerDuelBtn.SetActive(false);
		closeDuelBtn.SetActive(true);
		DrawDuelRPC();
	}

	[ClientRpc]
	void DrawDuelRPC()
	{
		duelOver = true;

		if (isServer) return;

		duelPlayerLinks.color = buzzerPressed;
		duelPlayerRechts.color = buzzerPressed;
	}

	public void CloseDuel()
	{
		CloseDuelRPC();
		hostDuelPanel.SetActive(false);
		hostBoardPanel.SetActive(true);
	}

	[ClientRpc]
	void CloseDuelRPC()
	{
		duelPanel.SetActive(false);
		boardPanel.SetActive(true);
	}
	
	/// <summary>
	/// Manual award of the current value, doubled once question exceeds the cell count minus
	/// doubleForLast; with 25 cells and doubleForLast 5, questions 21 to 25 pay double.
	/// </summary>
	public void GivePoints(int _playerId)
	{
		if (question > board.categorieNames.Length * board.rows - board.doubleForLast)
		{
			PunkteChangedRPC(_playerId, playerPunkte[_playerId] + currQuestion.wert * 2,1);
		}
		else
		{
			PunkteChangedRPC(_playerId, playerPunkte[_playerId] + currQuestion.wert,1);
		}
	}

	/// <summary>
	/// Host edits of a score are sent as an absolute value, with no sound.
	/// </summary>
	public void PunkteChanged(int _playerIndex, int _punkte)
	{
		PunkteChangedRPC(_playerIndex, _punkte,0);
	}

	/// <summary>
	/// Sets a score to an absolute value on every peer: a positive _plus plays the correct sound, a
	/// negative one the incorrect sound, and zero plays none. The index is a player ID, or a team
	/// index in team mode.
	/// </summary>
	[ClientRpc]
	public void PunkteChangedRPC(int _playerIndex, int _punkte, int _plus)
	{
		if (_plus > 0)
		{
			PlayCorrectSound();
		}

		if (_plus < 0)
		{
			PlayIncorrectSound();
		}
		
		// The stored score is updated here, so the next award builds on the new value.
		playerPunkte[_playerIndex] = _punkte;
		if (!team)
		{
			if (isServer)
			{
				playerItems[_playerIndex].punkteInput.text = _punkte.ToString();
			}
			else
			{
				playerItems[_playerIndex].punkte.text = _punkte.ToString();
			}
		}
		else
		{
			if (isServer)
			{
				teamItems[_playerIndex].hostPunkteInput.text = _punkte.ToString();
			}
			else
			{
				teamItems[_playerIndex].punkte.text = _punkte.ToString();
			}
		}
	}

	void PlayCorrectSound()
	{
		soundSource.PlayOneShot(correctSound);
	}

	void PlayIncorrectSound()
	{
		soundSource.PlayOneShot(inCorrectSound);
	}

	/// <summary>
	/// Awards the buzzing player, or their team at buzzered / 2, the question value, doubled under
	/// the same rule as GivePoints, and shows the answer to players.
	/// </summary>
	public void Correct()
	{
		decideCorrectness.SetActive(false);
		
		if (question > board.categorieNames.Length * board.rows - board.doubleForLast)
		{
			if (!team)
			{
				PunkteChangedRPC(buzzered, playerPunkte[buzzered] + currQuestion.wert*2,1);
			}
			else
			{
				PunkteChangedRPC(buzzered/2, playerPunkte[buzzered/2] + currQuestion.wert*2,1);
			}
		}
		else
		{
			if (!team)
			{
				PunkteChangedRPC(buzzered, playerPunkte[buzzered] + currQuestion.wert,1);
			}
			else
			{
				PunkteChangedRPC(buzzered/2, playerPunkte[buzzered/2] + currQuestion.wert,1);
			}
		}

		ShowAnswerTxtRPC();
		CorrectRPC();
	}

	[ClientRpc]
	void CorrectRPC()
	{
		PlayCorrectSound();

		if (!team)
		{
			for (int i = 0; i < playerItems.Count; i++)
			{
				playerItems[i].background.color = buzzerDeactive;
			}
		}
		else
		{
			for (int i = 0; i < teamItems.Count; i++)
			{
				teamItems[i].backgrounds[0].color = buzzerDeactive;
				teamItems[i].backgrounds[1].color = buzzerDeactive;
			}
		}

		if (isServer) return;

		buzzer.color = buzzerDeactive;
	}

	/// <summary>
	/// Locks the wrong player's buzzer, subtracts the value times strafeMultiplier truncated to int
	/// (doubled late in the board), and reopens the buzzer for the others. A value of 300 with
	/// multiplier 0.5 costs 150, or 300 when doubled.
	/// </summary>
	public void Incorrect()
	{
		decideCorrectness.SetActive(false);
		buzzerGesperrt[buzzered] = true;
		
		if (question > board.categorieNames.Length * board.rows - board.doubleForLast)
		{
			if (!team)
			{
				PunkteChangedRPC(buzzered, playerPunkte[buzzered] - (int)(currQuestion.wert * board.strafeMultiplier*2),-1);
			}
			else
			{
				PunkteChangedRPC(buzzered / 2, playerPunkte[buzzered / 2] - (int)(currQuestion.wert * board.strafeMultiplier*2),-1);
			}
		}
		else
		{
			if (!team)
			{
				PunkteChangedRPC(buzzered, playerPunkte[buzzered] - (int)(currQuestion.wert * board.strafeMultiplier),-1);
			}
			else
			{
				PunkteChangedRPC(buzzered / 2, playerPunkte[buzzered / 2] - (int)(currQuestion.wert * board.strafeMultiplier),-1);
			}
		}

		buzzerFrei = true;

		IncorrectRPC(buzzerGesperrt);
	}

	/// <summary>
	/// Redraws each row from the lock array: locked players dark, all others open.
	/// </summary>
	[ClientRpc]
	void IncorrectRPC(bool[] _buzzerGesperrt)
	{
		if (!team)
		{
			for (int i = 0; i < playerNames.Count; i++)
			{
				if (_buzzerGesperrt[i])
				{
					playerItems[i].background.color = buzzerDeactive;
				}
				else
				{
					playerItems[i].background.color = buzzerActive;
				}
			}
		}
		else
		{
			for (int i = 0; i < playerNames.Count; i++)
			{
				if (_buzzerGesperrt[i])
				{
					teamItems[i/2].backgrounds[i % 2].color = buzzerDeactive;
				}
				else
				{
					teamItems[i/2].backgrounds[i % 2].color = buzzerActive;
				}
			}
		}


		if (isServer) return;
		
		if (_buzzerGesperrt[myPlayerID])
		{
			buzzer.color = buzzerDeactive;
		}
		else
		{
			buzzer.color = buzzerActive;
		}
	}

	/// <summary>
	/// Reopens the buzzer without a penalty or a lock, so the same player may buzz again.
	/// </summary>
	public void KeinAbzug()
	{
		decideCorrectness.SetActive(false);
		buzzerFrei = true;

		IncorrectRPC(buzzerGesperrt);
	}


	/// <summary>
	/// Runs the countdown on the host, which ends the question when it reaches zero.
	/// </summary>
	public void StartTimer(float _time)
	{
		StartCoroutine(TimerHost(_time));
	}

	public void StartTimerCustom(bool _question)
	{
		if (_question)
		{
			// Custom durations come from the text inputs; float.Parse throws on text that is not a
			// number.
			StartCoroutine(TimerHost(float.Parse(timerQuestionInput.text)));
		}
		else
		{
			StartCoroutine(TimerHost(float.Parse(timerDuelInput.text)));
		}
	}

	/// <summary>
	/// Counts down by the fixed time step on each physics step, and the label rounds up, so 2.3
	/// seconds shows 3. Clients run their own display countdown, started by StartTimerRPC.
	/// </summary>
	IEnumerator TimerHost(float _time)
	{
		StartTimerRPC(_time);

		hostTimerSlider.gameObject.SetActive(true);
		hostTimerSlider.maxValue = _time;
		while (_time > 0f)
		{
			hostTimerSlider.value = _time;
			hostTimerTxt.text = Mathf.Ceil(_time).ToString();
			yield return new WaitForFixedUpdate();

			_time -= Time.fixedDeltaTime;
		}

		hostTimerSlider.gameObject.SetActive(false);

		// When the host countdown ends, the question ends just as it does with the host's button.
		TimerOver();
	}

	void TimerOver()
	{
		EndQuestion();
	}

	[ClientRpc]
	void StartTimerRPC(float _time)
	{
		if (isServer) return;

		StartCoroutine(TimerPlayer(_time));
	}

	/// <summary>
	/// Display only: the client countdown ends nothing.
	/// </summary>
	IEnumerator TimerPlayer(float _time)
	{
		playerTimerSlider.gameObject.SetActive(true);
		playerTimerSlider.maxValue = _time;
		while (_time > 0f)
		{
			playerTimerSlider.value = _time;
			playerTimerTxt.text = Mathf.Ceil(_time).ToString();
			yield return new WaitForFixedUpdate();

			_time -= Time.fixedDeltaTime;
		}

		playerTimerSlider.gameObject.SetActive(false);
	}

	public void CategorieClick(int collum)
	{	
	}
}
