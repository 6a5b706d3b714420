/*
 * Drives the board editor scene: it lists saved boards, creates, imports and deletes them, and
 * lets the user edit each question and the board's duels. Boards, questions and duels are read and
 * written through BoardSaver under the persistent data path's Boards folder. Choosing or creating
 * a board fills shared state: the board, a column-by-row grid of questions and a matching grid of
 * buttons. The question and duel panels then act on that state through the current column and row,
 * or through the current duel. Panels are switched by toggling GameObjects, and most public
 * methods are UI callbacks that expect the right panel to be open.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.InputSystem;
using TMPro;
using AnotherFileBrowser.Windows;
using AnotherFileBrowser.Middleware;
using System.IO;

public class CreateScript : MonoBehaviour, IManager {
  /// <summary>
  /// Set once in Awake by the first instance, so other scripts can call back into the editor.
  /// </summary>
  public static CreateScript Instance;

  private Board board;
  /// <summary>
  /// One header per column, indexed by column, so a category rename can update its label directly.
  /// </summary>
  private List<HeaderButtonScript> headerButtonScripts = new List<HeaderButtonScript>();
  /// <summary>
  /// Indexed [column][row], the same shape as questions, so a saved question can recolor and
  /// relabel its own button.
  /// </summary>
  private List<List<BoardButtonScript>> boardButtonScripts = new List<List<BoardButtonScript>>();
  /// <summary>
  /// The loaded or new board's questions as [column][row]; every editing panel reads and writes
  /// through this grid.
  /// </summary>
  private List<List<Question>> questions;

  /// <summary>
  /// Red marks unfinished questions and boards, green marks ready ones, in both the board list and
  /// the grid.
  /// </summary>
  private Color red = new Color(0.8f, 0.2f, 0.2f);
  private Color green = new Color(0.15f, 0.6f, 0.15f);

  [Header("Panels")]
  [SerializeField]
  private GameObject startPanel;
  [SerializeField]
  private GameObject boardPanel;
  [SerializeField]
  private GameObject standardSettingsPanel;
  [SerializeField]
  private GameObject questionEditPanel;
  [SerializeField]
  private GameObject duelPanel;
  [SerializeField]
  private GameObject categorieNamePanel;
  [SerializeField]
  private GameObject settingsPanel;
  [SerializeField]
  private SettingsScript settingsScript;
  [SerializeField]
  private GameObject loadingScreen;

  [Header("StartPanel")]
  [SerializeField]
  private GameObject boardItemPref;
  [SerializeField]
  private Transform boardItemHolder;
  [SerializeField]
  private GameObject boardDelete;
  [SerializeField]
  private TMP_Text boardDeleteTxt;
  /// <summary>
  /// Held between DeleteBoard and DeleteBoardYes while the confirm dialog is shown.
  /// </summary>
  private string deleteBoardName;
  /// <summary>
  /// Position of the board's item in boardItemHolder, used to find and destroy that item after
  /// confirmation.
  /// </summary>
  private int deleteBoardIndex;

  [Header("Board Panel")]
  [SerializeField]
  private Transform boardHolder;
  [SerializeField]
  private GameObject headerPrefab;
  [SerializeField]
  private GameObject questionPrefab;

  [Header("Standard Settings Panel")]
  [SerializeField]
  private GameObject createUI;
  [SerializeField]
  private TMP_InputField nameInput, collumsInput, rowsInput, strafeMultiplierInput, doubleForLastInput;
  [SerializeField]
  private TMP_InputField[] jokerInputs;
  /// <summary>
  /// True only while the settings panel is creating a board; SaveBoard uses it to choose between
  /// create and update.
  /// </summary>
  private bool newBoard;

  [Header("Question Edit Panel")]
  [SerializeField]
  private GameObject normalQuestion;
  [SerializeField]
  private GameObject lineupQuestion;
  [SerializeField]
  private GameObject pickLocation, pickLocationPanel;
  [SerializeField]
  private RawImage pickLocationImage;
  [SerializeField]
  private GameObject marker;
  [SerializeField]
  private TMP_Text categorieText;
  [SerializeField]
  private TMP_InputField wertInput;
  [SerializeField]
  private TMP_Dropdown typeDropdown;
  [SerializeField]
  private TMP_InputField frageInput;
  [SerializeField]
  private RawImage frageImageDisplay;
  [SerializeField]
  private GameObject frageSoundButton;
  [SerializeField]
  private GameObject lineupPrefab;
  [SerializeField]
  private Transform lineupHolder;
  [SerializeField]
  private TMP_InputField antwortInput;
  [SerializeField]
  private RawImage antwortImageDisplay;
  [SerializeField]
  private GameObject antwortSoundButton;
  [SerializeField]
  private Toggle goldToggle;
  /// <summary>
  /// Column and row of the question being edited; CategorieClick also uses currCollum for the
  /// column being renamed.
  /// </summary>
  private int currCollum;
  private int currRow;
  /// <summary>
  /// Written only by ChangeQuestionType; SaveQuestionEdit copies it into the question.
  /// </summary>
  private int type;
  private Texture2D questionImage, answerImage;
  private AudioClip questionSound, answerSound;
  /// <summary>
  /// Image-pixel position picked for a type 3 question, or null when none is set.
  /// </summary>
  private int[] coords;
  /// <summary>
  /// Kept in the same order as lineupHolder's children, and each item's lineupIndex equals its
  /// position.
  /// </summary>
  private List<LineUpItemScript> lineupItems = new List<LineUpItemScript>();
  /// <summary>
  /// Index of the lineup item chosen to move; EinfuegenLineUp reads it when the target is picked.
  /// </summary>
  private int switchLineUp;

  [Header("Duel Panel")]
  [SerializeField]
  private TMP_Dropdown duelCollumDropdown;
  [SerializeField]
  private TMP_Dropdown duelRowDropdown;
  [SerializeField]
  private TMP_InputField duelQuestionInput;
  [SerializeField]
  private Transform duelHolder;
  [SerializeField]
  private GameObject duelPrefab;
  [SerializeField]
  private Transform duelAnswerHolder;
  [SerializeField]
  private GameObject duelAnswerPrefab;
  [SerializeField]
  private GameObject deleteDuelObj;
  /// <summary>
  /// Duel shown in the duel panel, or null when none is open; its index is its position in the
  /// sorted Duels file list.
  /// </summary>
  private Duel currDuel;
  /// <summary>
  /// Index chosen for deletion, held until DeleteDuelYes confirms.
  /// </summary>
  private int deleteDuel;
  /// <summary>
  /// Index of the duel answer chosen to move, read by EinfuegenDuelAnswer.
  /// </summary>
  private int switchAntwort;

  [Header("Categorie Name Panel")]
  [SerializeField]
  private TMP_InputField categorieNameInput;


  /// <summary>
  /// Only the first instance registers itself; a later one leaves Instance unchanged.
  /// </summary>
  void Awake() {
    if (Instance == null)
      Instance = this;
  }

  /// <summary>
  /// 1x1 placeholder textures give OpenQuestionEdit something to load image bytes into, since
  /// Texture2D.LoadImage resizes the texture to the loaded image.
  /// </summary>
  void Start() {
    questionImage = new Texture2D(1, 1);
    answerImage = new Texture2D(1, 1);
    LoadDirectories();
  }

  /// <summary>
  /// Adds one list item per board folder that BoardSaver can load. Folders that fail to load are
  /// skipped without taking an index, so boardIndex matches the item's position among the new
  /// children.
  /// </summary>
  private void LoadDirectories() {
    string[] directorys = Directory.GetDirectories($"{Application.persistentDataPath}/Boards");

    int index = 0;
    for (int i = 0; i < directorys.Length; i++) {
      Board board = BoardSaver.LoadBoard(directorys[i]);
      if (board != null) {
        BoardItemScript boardItem = Instantiate(boardItemPref, boardItemHolder).GetComponent<BoardItemScript>();
        boardItem.boardNameTxt.text = board.boardName;
        boardItem.boardIndex = index;
        index += 1;
        if (board.finished)
          boardItem.background.color = green;
        else
          boardItem.background.color = red;
      }
    }
  }

  /// <summary>
  /// Scene 0 in the build settings is loaded, leaving this editor scene.
  /// </summary>
  public void BackToMain() {
    SceneManager.LoadScene(0);
  }

  #region Start Panel

  /// <summary>
  /// Rebuilds the board list so color and name changes made while editing show up. Destroy takes
  /// effect at the end of the frame, and LoadDirectories counts its indices from zero on its own,
  /// so the new items still get 0, 1, 2 once the old ones are gone.
  /// </summary>
  public void BackToMenue() {
    for (int i = 0; i < boardItemHolder.childCount; i++) {
      Destroy(boardItemHolder.GetChild(i).gameObject);
    }

    LoadDirectories();

    boardPanel.SetActive(false);
    startPanel.SetActive(true);
  }

  /// <summary>
  /// Toggles the settings panel and reapplies the volume each time, so closing after changes uses
  /// the new values. The volume is the master percentage times the music percentage, each divided
  /// by 100.
  /// </summary>
  public void OpenSettings() {
    settingsPanel.SetActive(!settingsPanel.activeSelf);
    GetComponent<AudioSource>().volume = settingsScript.settingsData.masterVolume / 100 * (settingsScript.settingsData.musicVolume / 100);
  }

  /// <summary>
  /// Closing is the same toggle as opening, so the panel hides and the volume is refreshed.
  /// </summary>
  public void CloseSettings() {
    OpenSettings();
  }

  /// <summary>
  /// Lets the user pick a board folder and imports it through LoadBoard.
  /// </summary>
  public void UploadBoard() {
    BrowserProperties bp = new BrowserProperties();
    bp.filter = "txt files (*.txt)|*.txt|All Files (*.*)|*.*";
    bp.filterIndex = 0;

    new FileBrowser().OpenFolderBrowser(bp, path => {
      LoadBoard(path);
    });

  }

  /// <summary>
  /// Imports a board: it reads the board, its questions by the same Q-column-row keys that
  /// ChooseBoard uses, and any duel files, then writes each into local storage with BoardSaver's
  /// save methods. If the board can't be loaded it hides the loading screen and returns without
  /// adding anything.
  /// </summary>
  private void LoadBoard(string _path) {
    loadingScreen.SetActive(true);

    Board board = BoardSaver.LoadBoard(_path);
    if (board == null) {
      loadingScreen.SetActive(false);
      return;
    }

    List<Question> questions = new List<Question>();
    List<Duel> duels = new List<Duel>();

    for (int collum = 0; collum < board.categorieNames.Length; collum++) {
      for (int row = 0; row < board.rows; row++) {
        questions.Add(BoardSaver.LoadQuestion($"Q-{collum}-{row}"));
      }
    }

    // A board without a Duels folder gets no duels. The sort gives duel indices the same order
    // that OpenDuelPanel and DeleteDuelYes use.
    string[] paths = Directory.Exists($"{_path}/Duels") ? Directory.GetFiles($"{_path}/Duels") : new string[0];
    System.Array.Sort(paths);
    for (int i = 0; i < paths.Length; i++) {
      duels.Add(BoardSaver.LoadDuelFromPath(paths[i]));
      duels[i].index = i;
    }

    BoardSaver.SaveBoard(board);
    for (int i = 0; i < questions.Count; i++) {
      BoardSaver.SaveQuestion(questions[i]);
    }

    for (int i = 0; i < paths.Length; i++) {
      BoardSaver.SaveDuel(duels[i]);
    }

    BoardItemScript boardItem = Instantiate(boardItemPref, boardItemHolder).GetComponent<BoardItemScript>();
    boardItem.boardNameTxt.text = board.boardName;
    // The new item is the last child, so childCount - 1 is its position; with three boards listed
    // it becomes index 3.
    boardItem.boardIndex = boardItemHolder.childCount - 1;
    if (board.finished)
      boardItem.background.color = green;
    else
      boardItem.background.color = red;

    loadingScreen.SetActive(false);
  }

  /// <summary>
  /// Called from a list item. It stores the name and index and shows the confirmation; nothing is
  /// deleted until DeleteBoardYes runs.
  /// </summary>
  public void DeleteBoard(string _name, int _boardIndex) {
    deleteBoardName = _name;
    deleteBoardIndex = _boardIndex;
    boardDeleteTxt.text = $"Do you really want to Delete \"{deleteBoardName}\"?";
    boardDelete.SetActive(true);
  }

  public void DeleteBoardNo() {
    boardDelete.SetActive(false);
  }

  /// <summary>
  /// Removes the board folder recursively along with its list item. Because Destroy is deferred,
  /// GetChild(i) still returns the pre-deletion children, so every later item moves down one index:
  /// deleting index 1 of four turns items 2 and 3 into 1 and 2.
  /// </summary>
  public void DeleteBoardYes() {
    Directory.Delete($"{Application.persistentDataPath}/Boards/{deleteBoardName}", true);
    Destroy(boardItemHolder.GetChild(deleteBoardIndex).gameObject);

    for (int i = deleteBoardIndex + 1; i < boardItemHolder.childCount; i++) {
      boardItemHolder.GetChild(i).GetComponent<BoardItemScript>().boardIndex = i - 1;
    }

    boardDelete.SetActive(false);
  }

  public void BoardClick(string name) {
    ChooseBoard(name);
  }

  /// <summary>
  /// Loads the named board and rebuilds the whole grid: column headers, a question button per cell,
  /// and the questions grid.
  /// </summary>
  public void ChooseBoard(string _boardName) {
    loadingScreen.SetActive(true);

    //Board
    board = BoardSaver.LoadBoard($"{Application.persistentDataPath}/Boards/{_boardName}");
    int collums = board.categorieNames.Length;
    int rows = board.rows;
    // Sizes cells to the panel: with 5 columns and 5 rows a cell is 1650/5.5 = 300 by 950/6.5 ≈
    // 146. Horizontal spacing is 1650/(5.5*4*2) = 37.5 and is 0 for a single column, which avoids
    // dividing by zero.
    boardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1650 / (collums + 0.5f), 950 / (rows + 1.5f));
    boardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(collums > 1 ? 1650 / ((collums + 0.5f) * (collums - 1) * 2) : 0, 950 / ((rows + 1.5f) * rows * 2));

    questions = new List<List<Question>>();

    // Buttons from a previously opened board are destroyed, and the lists are replaced so stale
    // references aren't kept.
    for (int i = 0; i < headerButtonScripts.Count; i++) {
      Destroy(headerButtonScripts[i].gameObject);
    }
    headerButtonScripts = new List<HeaderButtonScript>();

    for (int x = 0; x < boardButtonScripts.Count; x++) {
      for (int y = 0; y < boardButtonScripts[x].Count; y++) {
        Destroy(boardButtonScripts[x][y].gameObject);
      }
    }
    boardButtonScripts = new List<List<BoardButtonScript>>();

    // Children are added column by column: a header followed by that column's rows.
    for (int collum = 0; collum < collums; collum++) {
      questions.Add(new List<Question>());
      boardButtonScripts.Add(new List<BoardButtonScript>());

      HeaderButtonScript header = Instantiate(headerPrefab, boardHolder).GetComponent<HeaderButtonScript>();
      headerButtonScripts.Add(header);
      header.nameText.text = board.categorieNames[collum];
      header.collum = collum;

      for (int row = 0; row < rows; row++) {
        // Loaded by the key Q-column-row, which must match how SaveQuestion stores each cell.
        Question question = BoardSaver.LoadQuestion($"Q-{collum}-{row}");
        questions[collum].Add(question);

        BoardButtonScript button = Instantiate(questionPrefab, boardHolder).GetComponent<BoardButtonScript>();
        boardButtonScripts[collum].Add(button);
        if (question.ready)
          button.background.color = green;
        else
          button.background.color = red;

        button.wertTxt.text = question.wert.ToString();
        button.collum = collum;
        button.row = row;
      }
    }

    startPanel.SetActive(false);
    boardPanel.SetActive(true);
    loadingScreen.SetActive(false);
  }

  /// <summary>
  /// Opens the settings panel in create mode with defaults: a 5 by 5 board, multiplier 0.5 and 5
  /// for doubleForLast.
  /// </summary>
  public void NewBoard() {
    startPanel.SetActive(false);

    standardSettingsPanel.SetActive(true);
    createUI.SetActive(true);
    nameInput.text = "";
    collumsInput.text = "5";
    rowsInput.text = "5";
    // 0.5f.ToString() follows the current culture's decimal separator, the same format float.Parse
    // reads back in SaveBoard.
    strafeMultiplierInput.text = 0.5f.ToString();
    doubleForLastInput.text = "5";
    newBoard = true;
  }
  #endregion

  #region Board Panel

  /// <summary>
  /// Opens the same settings panel in edit mode. createUI is hidden, so only the multiplier and
  /// doubleForLast can be changed.
  /// </summary>
  public void OpenStandardSettings() {
    boardPanel.SetActive(false);
    standardSettingsPanel.SetActive(true);
    strafeMultiplierInput.text = board.strafeMultiplier.ToString();
    doubleForLastInput.text = board.doubleForLast.ToString();

    createUI.SetActive(false);
  }
  #endregion

  #region StandardSettingsPanel

  /// <summary>
  /// In edit mode it only updates the two settings and saves. In create mode it builds, saves and
  /// shows a new board. The numeric fields go through int.Parse and float.Parse, which throw on
  /// text that isn't a number.
  /// </summary>
  public void SaveBoard() {
    if (!newBoard) {
      board.strafeMultiplier = float.Parse(strafeMultiplierInput.text);
      board.doubleForLast = int.Parse(doubleForLastInput.text);

      BoardSaver.SaveBoard(board);
      standardSettingsPanel.SetActive(false);
      boardPanel.SetActive(true);

      return;
    }

    // Creation silently does nothing if there would be fewer than one column or row, or if a board
    // folder with that name already exists.
    if (int.Parse(collumsInput.text) < 1 || int.Parse(rowsInput.text) < 1 || Directory.Exists($"{Application.persistentDataPath}/Boards/{nameInput.text}"))
      return;

    board = new Board();

    board.boardName = nameInput.text;
    board.categorieNames = new string[int.Parse(collumsInput.text)];
    for (int i = 0; i < board.categorieNames.Length; i++) {
      board.categorieNames[i] = "Empty Category";
    }
    board.rows = int.Parse(rowsInput.text);
    // One ready flag per cell at index column * rows + row, all false at first.
    board.ready = new bool[board.categorieNames.Length * board.rows];
    board.strafeMultiplier = float.Parse(strafeMultiplierInput.text);
    board.doubleForLast = int.Parse(doubleForLastInput.text);

    BoardSaver.SaveBoard(board);

    int collums = board.categorieNames.Length;
    int rows = board.rows;
    boardHolder.GetComponent<GridLayoutGroup>().cellSize = new Vector2(1650 / (collums + 0.5f), 950 / (rows + 1.5f));
    boardHolder.GetComponent<GridLayoutGroup>().spacing = new Vector2(collums > 1 ? 1650 / ((collums + 0.5f) * (collums - 1) * 2) : 0, 950 / ((rows + 1.5f) * rows * 2));

    questions = new List<List<Question>>();

    for (int i = 0; i < headerButtonScripts.Count; i++) {
      Destroy(headerButtonScripts[i].gameObject);
    }
    headerButtonScripts = new List<HeaderButtonScript>();

    for (int x = 0; x < boardButtonScripts.Count; x++) {
      for (int y = 0; y < boardButtonScripts[x].Count; y++) {
        Destroy(boardButtonScripts[x][y].gameObject);
      }
    }
    boardButtonScripts = new List<List<BoardButtonScript>>();

    for (int collum = 0; collum < collums; collum++) {
      questions.Add(new List<Question>());
      boardButtonScripts.Add(new List<BoardButtonScript>());

      HeaderButtonScript header = Instantiate(headerPrefab, boardHolder).GetComponent<HeaderButtonScript>();
      headerButtonScripts.Add(header);
      header.nameText.text = "Empty Category";
      header.collum = collum;

      for (int row = 0; row < rows; row++) {
        Question question = new Question();
        questions[collum].Add(question);

        // Default values rise by row: row 0 is worth 200 and row 4 is worth 600.
        question.wert = (row + 2) * 100;
        // Media sizes are, in order, question image, question audio, answer image and answer
        // audio; 0 means none.
        question.mediaSize = new int[4] { 0, 0, 0, 0 };
        question.categorie = collum;
        question.index = row;
        question.type = 0;

        BoardButtonScript button = Instantiate(questionPrefab, boardHolder).GetComponent<BoardButtonScript>();
        boardButtonScripts[collum].Add(button);
        button.background.color = red;
        button.wertTxt.text = question.wert.ToString();
        button.collum = collum;
        button.row = row;

        BoardSaver.SaveQuestion(question);
      }
    }

    // Leaving create mode makes later SaveBoard calls update this board instead of creating
    // another.
    newBoard = false;

    createUI.SetActive(false);
    standardSettingsPanel.SetActive(false);
    boardPanel.SetActive(true);
  }

  /// <summary>
  /// Abandons creation without saving, since nothing is written until SaveBoard.
  /// </summary>
  public void CancelBoardCreation() {
    newBoard = false;
    standardSettingsPanel.SetActive(false);
    startPanel.SetActive(true);
  }
  #endregion

  #region QuestionEditPanel

  public void QuestionClick(int collum, int row) {
    OpenQuestionEdit(collum, row);
  }

  /// <summary>
  /// Stores the column in currCollum for ChangeCatgorieName and opens the rename panel with the
  /// current name.
  /// </summary>
  public void CategorieClick(int collum) {
    currCollum = collum;
    categorieNameInput.text = board.categorieNames[collum];
    categorieNamePanel.SetActive(true);
  }

  /// <summary>
  /// Saves the new name to the board and updates the header label.
  /// </summary>
  public void ChangeCatgorieName() {
    board.categorieNames[currCollum] = categorieNameInput.text;
    headerButtonScripts[currCollum].nameText.text = board.categorieNames[currCollum];

    BoardSaver.SaveBoard(board);

    categorieNamePanel.SetActive(false);
  }

  /// <summary>
  /// Fills the question panel from the stored question. It picks the lineup or normal layout by
  /// type, rebuilds the lineup items for type 2, and loads any media into the shared textures and
  /// clips.
  /// </summary>
  public void OpenQuestionEdit(int collum, int row) {
    categorieText.text = $"Categorie: {board.categorieNames[collum]}";

    currCollum = collum;
    currRow = row;

    Question question = questions[currCollum][currRow];

    // Setting the dropdown value can raise its change event when the value differs; type itself
    // changes only through ChangeQuestionType.
    typeDropdown.value = question.type;
    if (question.type == 2 || question.type == 7) {
      normalQuestion.SetActive(false);
      lineupQuestion.SetActive(true);
    } else {
      lineupQuestion.SetActive(false);
      normalQuestion.SetActive(true);
    }
    pickLocation.SetActive(question.type == 3);

    wertInput.text = question.wert.ToString();
    goldToggle.isOn = question.gold;
    frageInput.text = question.question;
    antwortInput.text = question.answer;

    // Old lineup items are destroyed and the list is reset, so AddLineUp below starts again at
    // index 0 and lineupItems[i] lines up with question.lineup[i].
    for (int i = 0; i < lineupHolder.childCount; i++) {
      Destroy(lineupHolder.GetChild(i).gameObject);
    }
    lineupItems = new List<LineUpItemScript>();

    if (question.type == 2) {
      for (int i = 0; i < question.lineup.Length; i++) {
        AddLineUp();
        lineupItems[i].lineUpInput.text = question.lineup[i];
      }
    }

    if (question.mediaSize[0] > 0) {
      // A size above 0 in a media slot is what marks that media as present. The bytes are loaded
      // into the reused texture.
      questionImage.LoadImage(question.image);
      DisplayImage(true);
    } else {
      frageImageDisplay.gameObject.SetActive(false);
    }

    if (question.mediaSize[1] > 0) {
      questionSound = WavUtility.ToAudioClip(question.audio, 1, "questionSound");
      frageSoundButton.SetActive(true);
    } else {
      frageSoundButton.SetActive(false);
    }

    if (question.mediaSize[2] > 0) {
      answerImage.LoadImage(question.answerImage);
      DisplayImage(false);
    } else {
      antwortImageDisplay.gameObject.SetActive(false);
    }

    if (question.mediaSize[3] > 0) {
      answerSound = WavUtility.ToAudioClip(question.answerAudio, 1, "answerSound");
      antwortSoundButton.SetActive(true);
    } else {
      antwortSoundButton.SetActive(false);
    }

    // The working coords start from the stored ones. PickLocation replaces them, and
    // SaveQuestionEdit writes them back.
    coords = question.coords;

    boardPanel.SetActive(false);
    questionEditPanel.SetActive(true);
  }

  /// <summary>
  /// Writes the panel's fields into the question, works out whether it is ready, updates the
  /// board's ready flags and finished state, and saves both.
  /// </summary>
  public void SaveQuestionEdit() {
    GetComponent<AudioSource>().Stop();

    Question question = questions[currCollum][currRow];
    question.categorie = currCollum;
    question.index = currRow;
    question.type = type;
    question.wert = int.Parse(wertInput.text);
    boardButtonScripts[currCollum][currRow].wertTxt.text = question.wert.ToString();
    question.gold = goldToggle.isOn;
    question.question = frageInput.text;
    question.answer = antwortInput.text;
    if (question.type == 2) {
      question.lineup = new string[lineupItems.Count];
      for (int i = 0; i < question.lineup.Length; i++) {
        question.lineup[i] = lineupItems[i].lineUpInput.text;
      }
    }
    question.coords = coords;
    questions[currCollum][currRow] = question;

    // A question isn't ready if its value is 0 or less, if it has no text, image, audio or lineup
    // entries, if a type 3 question lacks an image or coords, or if any other type lacks an
    // answer.
    if (question.wert <= 0 || (string.IsNullOrEmpty(question.question) && question.image == null && question.audio == null && (question.lineup == null || question.lineup.Length < 1)) || (question.type == 3 && (question.image == null || question.coords == null) || (question.type != 3 && string.IsNullOrEmpty(question.answer)))) {
      question.ready = false;
      // Flat index: with 5 rows, column 2 and row 3 map to 2 * 5 + 3 = 13.
      board.ready[currCollum * board.rows + currRow] = false;
      board.finished = false;
      boardButtonScripts[currCollum][currRow].background.color = red;
    } else {
      question.ready = true;
      board.ready[currCollum * board.rows + currRow] = true;
      boardButtonScripts[currCollum][currRow].background.color = green;

      // The board counts as finished only if every cell's flag is true, so it is recomputed over
      // the whole array whenever a cell becomes ready.
      board.finished = true;
      for (int i = 0; i < board.ready.Length; i++) {
        if (!board.ready[i])
          board.finished = false;
      }
    }

    // The clips are cleared so the next question opened starts without them; the audio bytes
    // remain in the question.
    questionSound = null;
    answerSound = null;

    BoardSaver.SaveBoard(board);
    BoardSaver.SaveQuestion(question);
    questionEditPanel.SetActive(false);
    boardPanel.SetActive(true);
  }

  /// <summary>
  /// Lets the user pick a question file and replaces the current cell with it through LoadQuestion.
  /// </summary>
  public void UploadQuestion() {
    BrowserProperties bp = new BrowserProperties();
    bp.filter = "Question files(*.BLQ)| *.BLQ";
    bp.filterIndex = 0;

    new FileBrowser().OpenFileBrowser(bp, path => {
      LoadQuestion(path);
    });
  }

  /// <summary>
  /// Imports a question into the current cell. Its column and row are overwritten so it is saved
  /// under this cell's key, then the edit panel is refilled from it. A failed load changes nothing.
  /// </summary>
  private void LoadQuestion(string _path) {
    loadingScreen.SetActive(true);

    Question question = BoardSaver.LoadQuestionFromPath(_path);
    if (question == null) {
      loadingScreen.SetActive(false);
      return;
    }

    question.categorie = currCollum;
    question.index = currRow;

    questions[currCollum][currRow] = question;
    BoardSaver.SaveQuestion(question);

    OpenQuestionEdit(currCollum, currRow);

    loadingScreen.SetActive(false);
  }

  /// <summary>
  /// Applies a type change right away. Types 2 and 7 clear the question's image and sound and start
  /// one empty lineup item; other types drop the lineup. Type 3 drops the answer image and shows
  /// location picking; other types drop the coords.
  /// </summary>
  public void ChangeQuestionType(int _value) {
    type = _value;

    if (_value == 2 || _value == 7) {
      DeleteImage(true);
      DeleteSound(true);

      for (int i = 0; i < lineupItems.Count; i++) {
        Destroy(lineupItems[i].gameObject);
      }
      lineupItems.Clear();
      AddLineUp();

      normalQuestion.SetActive(false);
      lineupQuestion.SetActive(true);
    } else {
      questions[currCollum][currRow].lineup = null;
      lineupQuestion.SetActive(false);
      normalQuestion.SetActive(true);
    }

    if (_value == 3) {
      questions[currCollum][currRow].answerImage = null;
      questions[currCollum][currRow].mediaSize[2] = 0;
      // The old texture is destroyed before replacing it, so only one answer texture is kept.
      Destroy(answerImage);
      answerImage = new Texture2D(0, 0);

      pickLocation.SetActive(true);
    } else {
      questions[currCollum][currRow].coords = null;
      coords = null;
      pickLocation.SetActive(false);
    }
  }

  /// <summary>
  /// Appends an item whose lineupIndex is its position in the list.
  /// </summary>
  public void AddLineUp() {
    lineupItems.Add(Instantiate(lineupPrefab, lineupHolder).GetComponent<LineUpItemScript>());
    lineupItems[lineupItems.Count - 1].lineupIndex = lineupItems.Count - 1;
  }

  /// <summary>
  /// At least one lineup item always remains. Later items are renumbered down one to match their
  /// new list positions.
  /// </summary>
  public void DeleteLineUp(int _lineUpIndex) {
    if (lineupItems.Count < 2)
      return;

    Destroy(lineupHolder.GetChild(_lineUpIndex).gameObject);
    lineupItems.RemoveAt(_lineUpIndex);
    for (int i = _lineUpIndex; i < lineupItems.Count; i++) {
      lineupItems[i].lineupIndex = i;
    }
  }

  /// <summary>
  /// Marks the item to move and shows every item's insert button; the move happens in
  /// EinfuegenLineUp.
  /// </summary>
  public void SwitchLineUp(int _lineUpIndex) {
    switchLineUp = _lineUpIndex;
    for (int i = 0; i < lineupHolder.childCount; i++) {
      lineupHolder.GetChild(i).GetComponent<LineUpItemScript>().einfuegenButton.SetActive(true);
    }
  }

  /// <summary>
  /// Moves the marked entry, rebuilding every item from the reordered texts. For [A,B,C,D], moving
  /// index 3 to index 1 gives [A,D,B,C]; moving index 0 to index 2 inserts first, giving
  /// [A,B,A,C,D], then removes index 0, giving [B,A,C,D].
  /// </summary>
  public void EinfuegenLineUp(int _lineUpIndex) {
    List<string> lineup = new List<string>();
    for (int i = 0; i < lineupHolder.childCount; i++) {
      lineupHolder.GetChild(i).GetComponent<LineUpItemScript>().einfuegenButton.SetActive(false);
      lineup.Add(lineupHolder.GetChild(i).GetComponent<LineUpItemScript>().lineUpInput.text);
    }

    string switchString = lineup[switchLineUp];

    if (switchLineUp > _lineUpIndex) {
      lineup.RemoveAt(switchLineUp);
      lineup.Insert(_lineUpIndex, switchString);
    } else {
      lineup.Insert(_lineUpIndex, switchString);
      lineup.RemoveAt(switchLineUp);
    }

    // The old items are destroyed and new ones created in order, so lineupItems and the indices
    // follow the new order.
    for (int i = 0; i < lineupHolder.childCount; i++) {
      Destroy(lineupHolder.GetChild(i).gameObject);
    }
    lineupItems = new List<LineUpItemScript>();

    for (int i = 0; i < lineup.Count; i++) {
      LineUpItemScript lineupItem = Instantiate(lineupPrefab, lineupHolder).GetComponent<LineUpItemScript>();
      lineupItem.lineupIndex = i;
      lineupItem.lineUpInput.text = lineup[i];
      lineupItems.Add(lineupItem);
    }
  }

  /// <summary>
  /// Does nothing until a question image exists. It fits the image into a 1600 by 800 area: a
  /// 1000x500 image scales by 1.6 to 1600x800, while an 800x1000 image is too tall and becomes
  /// 640x800.
  /// </summary>
  public void OpenPickLocation() {
    if (questions[currCollum][currRow].mediaSize[0] < 1)
      return;

    pickLocationPanel.SetActive(true);
    pickLocationImage.texture = questionImage;
    float multiplier = 1600f / questionImage.width;
    if (questionImage.height * multiplier <= 800)
      pickLocationImage.GetComponent<RectTransform>().sizeDelta = new Vector2(1600, questionImage.height * multiplier);
    else {
      pickLocationImage.GetComponent<RectTransform>().sizeDelta = new Vector2(questionImage.width * (800f / questionImage.height), 800);
    }

    if (coords != null) {
      marker.SetActive(true);
      // Converts stored image-pixel coords into local rect position by scaling and adding the
      // rect's left and bottom edge, the reverse of PickLocation.
      float x = coords[0] * pickLocationImage.rectTransform.rect.width / questionImage.width + pickLocationImage.rectTransform.rect.x;
      float y = coords[1] * pickLocationImage.rectTransform.rect.height / questionImage.height + pickLocationImage.rectTransform.rect.y;
      marker.transform.localPosition = new Vector3(x, y);
    } else
      marker.SetActive(false);
  }

  /// <summary>
  /// Turns the mouse position into image-pixel coords. The null camera fits a screen-space overlay
  /// canvas. For a 1600-wide rect with x from -800 and a 1000-pixel image, a click at local x 0
  /// gives (0 + 800) * 1000 / 1600 = 500.
  /// </summary>
  public void PickLocation() {
    Vector2 point;
    RectTransformUtility.ScreenPointToLocalPointInRectangle(pickLocationImage.rectTransform, Mouse.current.position.ReadValue(), null, out point);
    int x = (int)((point.x - pickLocationImage.rectTransform.rect.x) * questionImage.width / pickLocationImage.rectTransform.rect.width);
    int y = (int)((point.y - pickLocationImage.rectTransform.rect.y) * questionImage.height / pickLocationImage.rectTransform.rect.height);
    coords = new int[] { x, y };


    marker.SetActive(true);
    marker.transform.localPosition = new Vector3(point.x, point.y);
  }

  public void ClosePickLocation() {
    pickLocationPanel.SetActive(false);
  }

  /// <summary>
  /// Fits the question image (true) or the answer image (false) into 400 by 250. An 800x400 image
  /// becomes 400x200, and a 500x1000 image is too tall and becomes 125x250.
  /// </summary>
  private void DisplayImage(bool _q) {
    if (_q) {
      frageImageDisplay.gameObject.SetActive(true);
      frageImageDisplay.texture = questionImage;
      float multiplier = 400f / questionImage.width;
      if (questionImage.height * multiplier <= 250)
        frageImageDisplay.GetComponent<RectTransform>().sizeDelta = new Vector2(400, questionImage.height * multiplier);
      else {
        frageImageDisplay.GetComponent<RectTransform>().sizeDelta = new Vector2(questionImage.width * (250f / questionImage.height), 250);
      }
    } else {
      antwortImageDisplay.gameObject.SetActive(true);
      antwortImageDisplay.texture = answerImage;
      float multiplier = 400f / answerImage.width;
      if (answerImage.height * multiplier <= 250)
        antwortImageDisplay.GetComponent<RectTransform>().sizeDelta = new Vector2(400, answerImage.height * multiplier);
      else {
        antwortImageDisplay.GetComponent<RectTransform>().sizeDelta = new Vector2(answerImage.width * (250f / answerImage.height), 250);
      }
    }
  }

  /// <summary>
  /// Stops any playing sound first, so only one clip plays at a time.
  /// </summary>
  public void PlayAudio(bool _q) {
    GetComponent<AudioSource>().Stop();
    if (_q) {
      GetComponent<AudioSource>().PlayOneShot(questionSound);
    } else {
      GetComponent<AudioSource>().PlayOneShot(answerSound);
    }
  }

  #region Images

  /// <summary>
  /// Lets the user pick an image file and loads it into the question slot (true) or the answer slot
  /// (false) through the LoadImage coroutine.
  /// </summary>
  public void SelectImage(bool _q) {
    BrowserProperties bp = new BrowserProperties();
    bp.filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";
    bp.filterIndex = 0;

    new FileBrowser().OpenFileBrowser(bp, path => {
      StartCoroutine(LoadImage(path, _q));
    });
  }

  /// <summary>
  /// Reads the file with UnityWebRequestTexture. On success it replaces the texture, stores it
  /// re-encoded as PNG and records the byte length as the media size. Errors are only logged.
  /// </summary>
  private IEnumerator LoadImage(string _path, bool _q) {
    using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(_path)) {
      yield return uwr.SendWebRequest();

      if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.ProtocolError) {
        Debug.Log(uwr.error);
      } else {
        var texture = DownloadHandlerTexture.GetContent(uwr);

        if (_q) {
          Destroy(questionImage);
          questionImage = texture;
          questions[currCollum][currRow].image = questionImage.EncodeToPNG();
          questions[currCollum][currRow].mediaSize[0] = questions[currCollum][currRow].image.Length;
        } else {
          Destroy(answerImage);
          answerImage = texture;
          questions[currCollum][currRow].answerImage = answerImage.EncodeToPNG();
          questions[currCollum][currRow].mediaSize[2] = questions[currCollum][currRow].answerImage.Length;
        }
        DisplayImage(_q);
      }
    }
  }

  /// <summary>
  /// The empty texture keeps the field non-null for later Destroy and LoadImage calls. The size is
  /// reset to 0 so the media counts as absent.
  /// </summary>
  public void DeleteImage(bool _q) {
    if (_q) {
      Destroy(questionImage);
      questionImage = new Texture2D(0, 0);
      questions[currCollum][currRow].image = null;
      questions[currCollum][currRow].mediaSize[0] = 0;
      frageImageDisplay.gameObject.SetActive(false);
    } else {
      Destroy(answerImage);
      answerImage = new Texture2D(0, 0);
      questions[currCollum][currRow].answerImage = null;
      questions[currCollum][currRow].mediaSize[2] = 0;
      antwortImageDisplay.gameObject.SetActive(false);
    }
  }
  # endregion

  #region Sound

  /// <summary>
  /// Lets the user pick an MP3 and loads it as the question sound (true) or the answer sound
  /// (false) through the LoadAudio coroutine.
  /// </summary>
  public void SelectAudio(bool _q) {
    BrowserProperties bp = new BrowserProperties();
    bp.filter = "Audio files (*.mp3)| *.mp3";
    bp.filterIndex = 0;

    new FileBrowser().OpenFileBrowser(bp, path => {
      StartCoroutine(LoadAudio(path, _q));
    });
  }

  /// <summary>
  /// Decodes the MP3 into a clip and stores it converted by WavUtility.FromAudioClip, with the byte
  /// length as the media size, so OpenQuestionEdit can rebuild it with WavUtility.ToAudioClip.
  /// Errors are only logged.
  /// </summary>
  private IEnumerator LoadAudio(string _path, bool _q) {
    using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(_path, AudioType.MPEG)) {
      yield return uwr.SendWebRequest();

      if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.ProtocolError) {
        Debug.Log(uwr.error);
      } else {
        if (_q) {
          questionSound = DownloadHandlerAudioClip.GetContent(uwr);
          questions[currCollum][currRow].audio = WavUtility.FromAudioClip(questionSound);
          questions[currCollum][currRow].mediaSize[1] = questions[currCollum][currRow].audio.Length;
          frageSoundButton.SetActive(true);
        } else {
          answerSound = DownloadHandlerAudioClip.GetContent(uwr);
          questions[currCollum][currRow].answerAudio = WavUtility.FromAudioClip(answerSound);
          questions[currCollum][currRow].mediaSize[3] = questions[currCollum][currRow].answerAudio.Length;
          antwortSoundButton.SetActive(true);
        }
      }
    }
  }

  /// <summary>
  /// Clears the clip, the stored bytes and the size, and hides the play button.
  /// </summary>
  public void DeleteSound(bool _q) {
    if (_q) {
      questionSound = null;
      questions[currCollum][currRow].audio = null;
      questions[currCollum][currRow].mediaSize[1] = 0;
      frageSoundButton.SetActive(false);
    } else {
      answerSound = null;
      questions[currCollum][currRow].answerAudio = null;
      questions[currCollum][currRow].mediaSize[3] = 0;
      antwortSoundButton.SetActive(false);
    }
  }
  #endregion

  #endregion

  #region Duels

  /// <summary>
  /// Child 0 of duelHolder is not a duel item, so the loop starts at 1, and duel items sit at their
  /// duel index + 1. The list is then rebuilt from the sorted Duels files, and the first duel is
  /// opened if any exist.
  /// </summary>
  public void OpenDuelPanel() {
    for (int i = 1; i < duelHolder.childCount; i++) {
      Destroy(duelHolder.GetChild(i).gameObject);
    }
    duelCollumDropdown.ClearOptions();
    List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
    for (int i = 0; i < board.categorieNames.Length; i++) {
      options.Add(new TMP_Dropdown.OptionData(board.categorieNames[i]));
    }
    duelCollumDropdown.AddOptions(options);

    // GetFiles needs the Duels folder to exist for the open board.
    string[] paths = Directory.GetFiles($"{Application.persistentDataPath}/Boards/{board.boardName}/Duels");
    System.Array.Sort(paths);
    for (int i = 0; i < paths.Length; i++) {
      DuelItemScript duelItem = Instantiate(duelPrefab, duelHolder).GetComponent<DuelItemScript>();
      Duel duel = BoardSaver.LoadDuelFromPath(paths[i]);
      duel.index = i;
      duelItem.duellName.text = $"{board.categorieNames[duel.collum]}: {questions[duel.collum][duel.row].wert}";
      duelItem.duellIndex = i;
    }

    if(paths.Length > 0) {
      OpenDuel(BoardSaver.LoadDuelFromPath(paths[0]));
    }

    boardPanel.SetActive(false);
    duelPanel.SetActive(true);
  }

  /// <summary>
  /// Saves the duel currently shown before switching. If the same index is opened again, the
  /// in-memory object is kept instead of the freshly loaded copy.
  /// </summary>
  public void OpenDuel(Duel _duel) {
    if (currDuel != null) {
      SaveDuel();
      if (currDuel.index == _duel.index)
        _duel = currDuel;
    }

    for (int i = 0; i < duelAnswerHolder.childCount; i++) {
      Destroy(duelAnswerHolder.GetChild(i).gameObject);
    }
    duelRowDropdown.gameObject.SetActive(true);
    duelRowDropdown.ClearOptions();
    List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
    // The row options are the values of the duel's column, one per row, so the row dropdown index
    // is the row number.
    for (int i = 0; i < board.rows; i++) {
      options.Add(new TMP_Dropdown.OptionData(questions[_duel.collum][i].wert.ToString()));
    }
    duelRowDropdown.AddOptions(options);

    currDuel = _duel;
    duelCollumDropdown.value = _duel.collum;
    duelCollumDropdown.RefreshShownValue();

    duelRowDropdown.value = _duel.row;
    duelRowDropdown.RefreshShownValue();

    duelQuestionInput.gameObject.SetActive(true);
    duelQuestionInput.text = _duel.question;

    for (int i = 0; i < _duel.phrases.Length; i++) {
      DuelAntwortItemScript duelAnswers = Instantiate(duelAnswerPrefab, duelAnswerHolder).GetComponent<DuelAntwortItemScript>();
      duelAnswers.antwortInput.text = _duel.phrases[i];
      duelAnswers.antwortIndex = i;
    }
  }

  /// <summary>
  /// Lets the user pick a duel file and adds it to the list through LoadDuel.
  /// </summary>
  public void UploadDuel() {
    BrowserProperties bp = new BrowserProperties();
    bp.filter = "Duel files(*.BLD)| *.BLD";
    bp.filterIndex = 0;

    new FileBrowser().OpenFileBrowser(bp, path => {
      LoadDuel(path);
    });
  }

  /// <summary>
  /// Imports a duel as a new list entry. After instantiating, childCount includes the extra child
  /// at 0 and the new item, so with three duels listed the new one gets index 5 - 2 = 3.
  /// </summary>
  private void LoadDuel(string _path) {
    loadingScreen.SetActive(true);

    Duel duel = BoardSaver.LoadDuelFromPath(_path);
    if (duel == null) {
      loadingScreen.SetActive(false);
      return;
    }

    DuelItemScript duelItem = Instantiate(duelPrefab, duelHolder).GetComponent<DuelItemScript>();
    duel.index = duelHolder.childCount - 2;
    duelItem.duellName.text = $"{board.categorieNames[duel.collum]}: {questions[duel.collum][duel.row].wert.ToString()}";
    duelItem.duellIndex = duel.index;
    BoardSaver.SaveDuel(duel);

    OpenDuel(duel);

    loadingScreen.SetActive(false);
  }

  /// <summary>
  /// Clears the open duel and hides its row and question fields and answers. Nothing is saved here,
  /// so callers save first when needed.
  /// </summary>
  public void ShowNoDuel() {
    currDuel = null;

    duelCollumDropdown.value = 0;
    duelCollumDropdown.RefreshShownValue();

    duelRowDropdown.gameObject.SetActive(false);
    duelQuestionInput.gameObject.SetActive(false);

    for (int i = 0; i < duelAnswerHolder.childCount; i++) {
      Destroy(duelAnswerHolder.GetChild(i).gameObject);
    }
  }

  /// <summary>
  /// Creates a duel on column 0, row 0 with one empty answer, saves it and opens it. It is indexed
  /// after the existing items, as in LoadDuel.
  /// </summary>
  public void AddDuel() {
    DuelItemScript duelItem = Instantiate(duelPrefab, duelHolder).GetComponent<DuelItemScript>();
    Duel duel = new Duel();
    duel.collum = 0;
    duel.row = 0;
    duel.phrases = new string[1] { "" };
    duel.index = duelHolder.childCount - 2;
    duelItem.duellName.text = $"{board.categorieNames[duel.collum]}: {questions[duel.collum][duel.row].wert}";
    duelItem.duellIndex = duel.index;
    BoardSaver.SaveDuel(duel);

    OpenDuel(duel);
  }

  /// <summary>
  /// Stores the index and shows the confirmation; deletion happens in DeleteDuelYes.
  /// </summary>
  public void DeleteDuel(int _duelIndex) {
    deleteDuel = _duelIndex;
    deleteDuelObj.SetActive(true);
  }

  public void DeleteDuelNo() {
    deleteDuelObj.SetActive(false);
  }

  /// <summary>
  /// Deletes the chosen duel file, then saves each later duel again with its index lowered by one
  /// and deletes the last sorted path. With four files, deleting 1 makes 2 and 3 into 1 and 2 and
  /// removes the last file. List items are offset by one for the extra first child.
  /// </summary>
  public void DeleteDuelYes() {
    string[] paths = Directory.GetFiles($"{Application.persistentDataPath}/Boards/{board.boardName}/Duels");
    System.Array.Sort(paths);
    File.Delete(paths[deleteDuel]);
    Destroy(duelHolder.GetChild(deleteDuel + 1).gameObject);

    if (currDuel == null || currDuel.index == deleteDuel)
      ShowNoDuel();

    for (int i = deleteDuel+1; i < paths.Length; i++) {
      Duel duel = BoardSaver.LoadDuelFromPath(paths[i]);
      duel.index = i - 1;
      duelHolder.GetChild(i + 1).GetComponent<DuelItemScript>().duellIndex = i - 1;
      // The open duel's index shifts with the others, so it still points at the right list item
      // and file.
      if (currDuel != null && currDuel.index == i)
        currDuel.index = i - 1;
      BoardSaver.SaveDuel(duel);
    }
    File.Delete(paths[paths.Length-1]);

    deleteDuelObj.SetActive(false);
  }

  /// <summary>
  /// Rebuilds the row options for the new column, keeps the current row, and relabels the duel's
  /// list item with the new category and value.
  /// </summary>
  public void ChangeDuelCollum(int _collum) {
    if (currDuel == null)
      return;

    duelRowDropdown.ClearOptions();
    List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
    for (int i = 0; i < board.rows; i++) {
      options.Add(new TMP_Dropdown.OptionData(questions[_collum][i].wert.ToString()));
    }
    duelRowDropdown.AddOptions(options);

    currDuel.collum = _collum;
    duelRowDropdown.value = currDuel.row;

    duelHolder.GetChild(currDuel.index + 1).GetComponent<DuelItemScript>().duellName.text = $"{board.categorieNames[_collum]}: {questions[_collum][currDuel.row].wert}";
  }

  /// <summary>
  /// Updates the row and the list label; saving waits until SaveDuel.
  /// </summary>
  public void ChangeDuelRow(int _row) {
    if (currDuel == null)
      return;

    currDuel.row = _row;

    duelHolder.GetChild(currDuel.index + 1).GetComponent<DuelItemScript>().duellName.text = $"{board.categorieNames[currDuel.collum]}: {questions[currDuel.collum][_row].wert}";
  }

  /// <summary>
  /// Appends an empty answer whose index is its position.
  /// </summary>
  public void AddDuelAnswer() {
    DuelAntwortItemScript duelAnswers = Instantiate(duelAnswerPrefab, duelAnswerHolder).GetComponent<DuelAntwortItemScript>();
    duelAnswers.antwortIndex = duelAnswerHolder.childCount - 1;
  }

  /// <summary>
  /// At least one answer always remains. Destroy is deferred, so childCount still includes the
  /// removed child and the later answers get indices one lower.
  /// </summary>
  public void DeleteDuelAnswer(int _answerIndex) {
    if (duelAnswerHolder.childCount < 2)
      return;

    Destroy(duelAnswerHolder.GetChild(_answerIndex).gameObject);
    for (int i = _answerIndex + 1; i < duelAnswerHolder.childCount; i++) {
      duelAnswerHolder.GetChild(i).GetComponent<DuelAntwortItemScript>().antwortIndex = i - 1;
    }
  }

  /// <summary>
  /// Marks the answer to move and shows every insert button; the move happens in
  /// EinfuegenDuelAnswer.
  /// </summary>
  public void SwitchDuelAnswer(int _answerIndex) {
    switchAntwort = _answerIndex;
    for (int i = 0; i < duelAnswerHolder.childCount; i++) {
      duelAnswerHolder.GetChild(i).GetComponent<DuelAntwortItemScript>().einfuegenButton.SetActive(true);
    }
  }

  /// <summary>
  /// Moves the marked answer the same way EinfuegenLineUp does: an earlier source is inserted first
  /// and then removed, a later one is removed first, and all answer items are rebuilt in the new
  /// order.
  /// </summary>
  public void EinfuegenDuelAnswer(int _answerIndex) {
    List<string> antworten = new List<string>();
    for (int i = 0; i < duelAnswerHolder.childCount; i++) {
      duelAnswerHolder.GetChild(i).GetComponent<DuelAntwortItemScript>().einfuegenButton.SetActive(false);
      antworten.Add(duelAnswerHolder.GetChild(i).GetComponent<DuelAntwortItemScript>().antwortInput.text);
    }

    string switchString = antworten[switchAntwort];

    if (switchAntwort > _answerIndex) {
      antworten.RemoveAt(switchAntwort);
      antworten.Insert(_answerIndex, switchString);
    } else {
      antworten.Insert(_answerIndex, switchString);
      antworten.RemoveAt(switchAntwort);
    }

    for (int i = 0; i < duelAnswerHolder.childCount; i++) {
      Destroy(duelAnswerHolder.GetChild(i).gameObject);
    }

    for (int i = 0; i < antworten.Count; i++) {
      DuelAntwortItemScript duelAnswers = Instantiate(duelAnswerPrefab, duelAnswerHolder).GetComponent<DuelAntwortItemScript>();
      duelAnswers.antwortIndex = i;
      duelAnswers.antwortInput.text = antworten[i];
    }
  }

  /// <summary>
  /// Saves the open duel, clears the panel so the next opening doesn't save a stale duel, and
  /// returns to the board.
  /// </summary>
  public void CloseDuelPanel() {
    if (currDuel != null)
      SaveDuel();
    ShowNoDuel();

    duelPanel.SetActive(false);
    boardPanel.SetActive(true);
  }

  /// <summary>
  /// Needs currDuel to be set. The question and each answer item's text, in child order, are copied
  /// into the duel before it is saved.
  /// </summary>
  public void SaveDuel() {
    currDuel.question = duelQuestionInput.text;
    currDuel.phrases = new string[duelAnswerHolder.childCount];
    for (int i = 0; i < duelAnswerHolder.childCount; i++) {
      currDuel.phrases[i] = duelAnswerHolder.GetChild(i).GetComponent<DuelAntwortItemScript>().antwortInput.text;
    }

    BoardSaver.SaveDuel(currDuel);
  }
  #endregion
}
