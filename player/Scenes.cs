// Builds the three scenes in code and fills each script's fields as Unity's inspector would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Build creates the manager object of one scene with its script, and Fill gives that script's
/// serialized fields values from the tables below. It creates a new object for each object field
/// and a template object for each prefab field, and recurses into the scripts it creates. It then
/// places the new objects under parents from layout and deactivates those in hidden. Tables are
/// keyed by field name, or by "Script.field" where one field name means different things in
/// different scripts.
/// </summary>
static class Scenes
{
    // The manager script of scene 0, 1, 2
    static readonly Type[] managers = { typeof(MainMenue), typeof(SpielManager), typeof(CreateScript) };

    // What a prefab field's template holds: the component that the code takes from the copy ("Script.field" before "field")
    static readonly Dictionary<string, Type> prefabs = new Dictionary<string, Type>
    {
        ["boardItemPref"] = typeof(BoardItemScript), ["boardItemPrefab"] = typeof(BoardItemScript),
        ["headerPrefab"] = typeof(HeaderButtonScript), ["boardHeaderPrefab"] = typeof(HeaderButtonScript),
        ["questionPrefab"] = typeof(BoardButtonScript), ["boardQuestionPrefab"] = typeof(BoardButtonScript),
        ["lineupPrefab"] = typeof(LineUpItemScript), ["SpielManager.lineupPrefab"] = typeof(TMP_Text),
        ["duelAnswerPrefab"] = typeof(DuelAntwortItemScript), ["SpielManager.duelAnswerPrefab"] = typeof(TMP_Text),
        ["hostDuelAnswerPrefab"] = typeof(DuelAntwortItemScript),
        ["duelPrefab"] = typeof(DuelItemScript), ["duelItemPrefab"] = typeof(DuelItemScript),
        ["lobbyItemPrefab"] = typeof(LobbyItemScript), ["markerPrefab"] = typeof(Image),
        ["playerLobbyItemPrefab"] = typeof(PlayerItemScript), ["playerItemPrefab"] = typeof(PlayerItemScript),
        ["playerHostItemPrefab"] = typeof(PlayerItemScript),
        ["teamItemPrefab"] = typeof(TeamItemScript), ["teamHostItemPrefab"] = typeof(TeamItemScript),
        ["playerDuelItemPrefab"] = typeof(PlayerDuellItemScript), ["playerDuelSelectedItemPrefab"] = typeof(PlayerDuellItemScript),
    };

    /// <summary>
    /// Element count of each array field Fill creates, for object arrays and Color arrays alike; an
    /// array field missing here makes Fill throw KeyNotFoundException. teamColors' 6 needs entries
    /// "teamColors[0]" to "teamColors[5]" in colors.
    /// </summary>
    static readonly Dictionary<string, int> arrayLengths = new Dictionary<string, int>
    {
        ["jokerInputs"] = 3, ["joker"] = 3, ["jokerAnz"] = 3, ["hostJokerAnz"] = 3, ["teamPlayers"] = 6, ["teamColors"] = 6,
        ["backgrounds"] = 2, ["nameTexts"] = 2, ["msgInputs"] = 2, ["msgs"] = 2,
    };

    // Distinct colours, by name (show prints the name)
    internal static readonly Dictionary<string, Color> colors = new Dictionary<string, Color>
    {
        ["white"] = Color.white, ["black"] = Color.black, ["red"] = Color.red,
        ["editor red"] = new Color(0.8f, 0.2f, 0.2f), ["editor green"] = new Color(0.15f, 0.6f, 0.15f),
        ["buzzerActive"] = new Color(0.2f, 0.8f, 0.2f), ["buzzerDeactive"] = new Color(0.5f, 0.5f, 0.5f), ["buzzerPressed"] = new Color(1f, 0.85f, 0f),
        ["questionActiveColor"] = new Color(0.2f, 0.4f, 0.9f), ["questionInactiveColor"] = new Color(0.3f, 0.3f, 0.3f), ["questionGoldenColor"] = new Color(1f, 0.7f, 0.1f),
        ["teamColors[0]"] = new Color(0.9f, 0.1f, 0.1f), ["teamColors[1]"] = new Color(0.1f, 0.3f, 1f), ["teamColors[2]"] = new Color(0.1f, 0.7f, 0.3f),
        ["teamColors[3]"] = new Color(0.9f, 0.9f, 0.1f), ["teamColors[4]"] = new Color(0.6f, 0.2f, 0.8f), ["teamColors[5]"] = new Color(1f, 0.5f, 0f),
    };

    // Where the objects sit: "parent: children", the rest under the manager's object
    static readonly string[] layout =
    {
        "joinPanel: joinLoading lobbyContainer",
        "startPanel: boardItemHolder boardDelete", "boardDelete: boardDeleteTxt", "boardPanel: boardHolder",
        "standardSettingsPanel: createUI strafeMultiplierInput doubleForLastInput", "createUI: nameInput collumsInput rowsInput CreateScript.jokerInputs",
        "questionEditPanel: categorieText wertInput typeDropdown goldToggle normalQuestion lineupQuestion antwortInput antwortImageDisplay antwortSoundButton pickLocation pickLocationPanel",
        "normalQuestion: frageInput frageImageDisplay frageSoundButton", "lineupQuestion: CreateScript.lineupHolder",
        "pickLocationPanel: pickLocationImage", "pickLocationImage: marker",
        "CreateScript.duelPanel: duelCollumDropdown duelRowDropdown duelQuestionInput CreateScript.duelHolder CreateScript.duelAnswerHolder deleteDuelObj",
        "categorieNamePanel: categorieNameInput", "CreateScript.settingsPanel: CreateScript.settingsScript", "SpielManager.settingsPanel: SpielManager.settingsScript",
        "lobbyPanel: singlePlayer teamPlayer hostLobbyUI playerLobbyText nameInputPanel", "nameInputPanel: SpielManager.nameInput",
        "singlePlayer: playerLobbyItemHolder", "teamPlayer: teamPlayers", "hostLobbyUI: SpielManager.boardItemHolder SpielManager.jokerInputs",
        "hostPanel: hostBoardPanel hostQuestionPanel hostDuelPanel endBoardPanel hostWinPanel chooseAnotherBoardPanel selectedCallerTxt playerHostItemHolder hostDoubleImage",
        "hostBoardPanel: hostBoardHolder",
        "hostQuestionPanel: hostQuestionBackground hostCategorieTxt hostWertTxt hostFrageTxt hostAntwortTXT hostQuestionImage hostLineupHolder showQuestionPanelBtn allShowBtns decideCorrectness closeQuestionBtn endQuestionBtn stopAudioBtn showCoordsButton hostTimerSlider hostTimerTxt timerQuestionObject",
        "hostQuestionImage: hostMarkerHolder hostCorrectMarker",
        "allShowBtns: showQuestionTextBtn showQuestionImageBtn showNewLineupBtn playQuestionSoundBtns showAnswerTextBtn showAnswerImageBtn playAnswerSoundBtns",
        "playQuestionSoundBtns: customQuestionAudio", "playAnswerSoundBtns: customAnswerAudio", "timerQuestionObject: timerQuestionInput",
        "hostWinPanel: winnerHostText isWinnerHostText", "chooseAnotherBoardPanel: anotherBoardHolder",
        "hostDuelPanel: hostDuelSettingsPanel hostDuelPlayPanel",
        "hostDuelSettingsPanel: SpielManager.duelHolder playerDuelHolder playerDuelSelectedHolder duelEinsatzInput duelNameTxt",
        "hostDuelPlayPanel: hostDuelQuestion hostDuelAnswerHolder hostDuelPlayerLinks hostDuelPlayerRechts selectStarterButtonLinks selectStarterButtonRechts wrongAnswerDuelBtn closeDuelBtn timerDuelInput",
        "hostDuelPlayerLinks: hostDuelPlayerLinksTxt", "hostDuelPlayerRechts: hostDuelPlayerRechtsTxt",
        "playerPanel: SpielManager.boardPanel questionPanel SpielManager.duelPanel playerItemHolder playerWinPanel doubleImage",
        "SpielManager.boardPanel: playerBoardHolder",
        "questionPanel: playerQuestionBackground categorieTxt wertTxt questionImage frageTxt antwortObj SpielManager.lineupHolder buzzer inputField playerTimerSlider playerTimerTxt",
        "questionImage: playerMarkerHolder playerCorrectMarker", "antwortObj: antwortTXT", "playerWinPanel: winnerText isWinnerText",
        "SpielManager.duelPanel: duelQuestion SpielManager.duelAnswerHolder duelPlayerLinks duelPlayerRechts",
        "duelPlayerLinks: duelPlayerLinksTxt", "duelPlayerRechts: duelPlayerRechtsTxt",
    };

    // Hidden at the start: the panels that the code opens
    static readonly HashSet<string> hidden = new HashSet<string>(("loadingScreen joinPanel settingsScreen " +
        "boardPanel standardSettingsPanel questionEditPanel CreateScript.duelPanel categorieNamePanel CreateScript.settingsPanel boardDelete pickLocationPanel marker deleteDuelObj createUI " +
        "hostPanel playerPanel loadingScreenPanel nameInputPanel teamPlayer teamPlayers playerWinPanel hostWinPanel endBoardPanel chooseAnotherBoardPanel questionPanel " +
        "SpielManager.duelPanel hostQuestionPanel hostDuelPanel doubleImage hostDoubleImage playerCorrectMarker hostCorrectMarker playerTimerSlider hostTimerSlider " +
        "decideCorrectness antwortObj inputField joker schaetzBtns msgInputs einfuegenButton").Split(' '));

    // The inspector's events: a dropdown's or slider's onValueChanged calls this method of the script
    static readonly Dictionary<string, string> events = new Dictionary<string, string>
    {
        ["typeDropdown"] = "ChangeQuestionType", ["duelCollumDropdown"] = "ChangeDuelCollum", ["duelRowDropdown"] = "ChangeDuelRow",
        ["masterSlider"] = "ChangeMasterVolume", ["musicSlider"] = "ChangeMusicVolume", ["soundSlider"] = "ChangeSoundVolume",
    };

    /// <summary>
    /// Child key to parent key, built from layout on the first Build: "boardDelete: boardDeleteTxt"
    /// maps boardDeleteTxt to boardDelete. A child listed under two parents would make ToDictionary
    /// throw on the duplicate key.
    /// </summary>
    static Dictionary<string, string> parents;
    /// <summary>
    /// Every "Script.field" token found in layout or hidden; Key uses this set to decide whether a
    /// field goes by its qualified name.
    /// </summary>
    static HashSet<string> qualified;
    /// <summary>
    /// Parent of this build's prefab templates, which Template attaches each new template to.
    /// </summary>
    static GameObject templates;

    /// <summary>
    /// Receives the scene index through Engine.buildScene, set in Program; the index selects from
    /// managers, so only 0, 1 and 2 are valid.
    /// </summary>
    internal static void Build(int index)
    {
        if (parents == null)
            parents = layout.SelectMany(l => l.Split(':')[1].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(c => (c, l.Split(':')[0])))
                .ToDictionary(p => p.Item1, p => p.Item2);
        // Recomputed on every build from the same constant tables.
        qualified = new HashSet<string>(string.Join(" ", layout).Replace(":", " ").Split(' ').Concat(hidden).Where(t => t.Contains('.')));
        // The network objects are created only when no object tagged "NetworkManager" is found.
        if (GameObject.FindGameObjectWithTag("NetworkManager") == null)
        {
            GameObject network = new GameObject("NetworkManager") { tag = "NetworkManager" };
            network.AddComponent<MyNetworkManager>();
            network.AddComponent<SteamLobby>();
        }
        // The prefabs: not in the scene
        templates = new GameObject("Prefabs") { template = true };

        // The "Manager" tag is what Commands.Show looks for among root objects.
        GameObject manager = new GameObject(managers[index].Name) { tag = "Manager" };
        Component script = manager.AddComponent(managers[index]);
        if (index == 2)
            manager.AddComponent<AudioSource>();
        // Fill must run before the lines below, because they read duelPrefab, duelHolder and
        // settingsScreen, which Fill creates.
        Fill(script, manager.transform);
        // The editor's duel list starts with the "add duel" item
        if (index == 2)
            UnityEngine.Object.Instantiate((GameObject)Commands.Get(script, "duelPrefab"), (Transform)Commands.Get(script, "duelHolder")).name = "add duel";
        // Find looks only at the manager's direct children. This works because settingsScreen has
        // no parent in layout and so is placed under the manager; its new SettingsScript is then
        // filled with that object as root.
        if (index == 0)
            Fill(Find(manager, "settingsScreen").AddComponent<SettingsScript>(), Find(manager, "settingsScreen").transform);
    }

    /// <summary>
    /// First throws when no direct child has that name.
    /// </summary>
    static GameObject Find(GameObject manager, string name) => Enumerable.Range(0, manager.transform.childCount)
        .Select(i => manager.transform.GetChild(i).gameObject).First(go => go.name == name);

    /// <summary>
    /// SpielManager's boardPanel becomes "SpielManager.boardPanel", which is listed in layout,
    /// while another script's boardPanel keeps the bare "boardPanel" because its qualified name
    /// appears nowhere.
    /// </summary>
    static string Key(Type owner, string field) => qualified.Contains(owner.Name + "." + field) ? owner.Name + "." + field : field;

    // Every object or component field gets its own object, named after the field
    static void Fill(Component script, Transform root)
    {
        Type owner = script.GetType();
        // Holds only single-object fields, by key, so only they can serve as parents; array
        // elements cannot.
        Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
        // Every new object with its key. Parenting waits until after the loop because a parent's
        // field may be declared after its child's.
        List<(GameObject, string)> placed = new List<(GameObject, string)>();
        foreach (FieldInfo f in Commands.Fields(owner))
        {
            string key = Key(owner, f.Name);
            Type type = f.FieldType;
            // A Color field needs an entry in colors with exactly its name, and a Color array
            // needs entries "name[i]", or the lookup throws. Colour and AudioClip fields are
            // checked before the general Unity-object branches below, which would otherwise take
            // AudioClip.
            if (type == typeof(Color))
                f.SetValue(script, colors[f.Name]);
            else if (type == typeof(Color[]))
                f.SetValue(script, Enumerable.Range(0, arrayLengths[f.Name]).Select(i => colors[$"{f.Name}[{i}]"]).ToArray());
            else if (type == typeof(AudioClip))
                f.SetValue(script, new AudioClip(f.Name, new float[4410], 1, 44100)); // blank placeholder
            else if (type == typeof(GameObject) && (f.Name.EndsWith("Prefab") || f.Name.EndsWith("Pref")))
                f.SetValue(script, Template(owner, f.Name));
            else if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType()))
            {
                // Each element gets its own object named like "jokerInputs[0]". All elements share
                // the field's key, so they get one parent and are hidden together.
                Array array = Array.CreateInstance(type.GetElementType(), arrayLengths[f.Name]);
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Make(script, type.GetElementType(), f.Name, out GameObject go), i);
                    go.name = $"{f.Name}[{i}]";
                    placed.Add((go, key));
                }
                f.SetValue(script, array);
            }
            else if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                // A single object field gets its own object, registered in made so that children
                // listed under its key can find it.
                f.SetValue(script, Make(script, type, f.Name, out GameObject go));
                made[key] = go;
                placed.Add((go, key));
            }
        }
        foreach ((GameObject go, string key) in placed)
        {
            // A parent is taken only from objects made by this same Fill call; otherwise the
            // object goes under root, the transform of the script being filled. A hostBoardHolder
            // field therefore goes under the hostBoardPanel object only when both are fields of
            // the same script.
            go.transform.SetParent(parents.TryGetValue(key, out string parent) && made.ContainsKey(parent) ? made[parent].transform : root);
            // Deactivated by key, which makes everything under it inactive in the hierarchy as
            // well.
            if (hidden.Contains(key))
                go.SetActive(false);
        }
    }

    /// <summary>
    /// Creates an object named after the field and returns what the field needs: the object itself,
    /// its transform, or a new component of the field's type on it.
    /// </summary>
    static object Make(Component script, Type type, string field, out GameObject go)
    {
        go = new GameObject(field);
        if (type == typeof(GameObject))
            return go;
        if (type == typeof(Transform))
        {
            // Transform fields get a GridLayoutGroup on their object.
            go.AddComponent<GridLayoutGroup>();
            return go.transform;
        }
        Component c = go.AddComponent(type);
        if (c is Slider slider)
            slider.maxValue = 100;
        // These inputs start at "0" instead of empty.
        if (c is TMP_InputField input && (field == "jokerInputs" || field == "hostJokerAnz"))
            input.text = "0";
        // The question type dropdown gets eight options numbered 0 to 7, the first four with
        // labels.
        if (c is TMP_Dropdown dropdown && field == "typeDropdown")
            dropdown.options = "0 Normal,1 Estimate,2 Lineup,3 Map,4,5,6,7".Split(',').Select(o => new TMP_Dropdown.OptionData(o)).ToList();
        // Fields named in events get an onValueChanged that calls the named method on the script
        // being filled, passing the new value.
        if (events.TryGetValue(field, out string method))
        {
            if (c is TMP_Dropdown d)
                d.onValueChanged = v => Engine.Call(script, method, v);
            else if (c is Slider s)
                s.onValueChanged = v => Engine.Call(script, method, v);
        }
        // Scripts created for fields are filled in turn, with their own object as root, except
        // network managers.
        if (c is MonoBehaviour && !(c is NetworkManager))
            Fill(c, go.transform);
        return c;
    }

    /// <summary>
    /// The template and its holder are flagged template, so Commands.Scene and Commands.Add skip
    /// them.
    /// </summary>
    static GameObject Template(Type owner, string field)
    {
        GameObject go = new GameObject(field) { template = true };
        go.transform.SetParent(templates.transform);
        // The qualified key is tried before the bare field, so SpielManager's lineupPrefab holds a
        // TMP_Text while any other owner's holds a LineUpItemScript. A field with neither key gets
        // an empty object.
        if (prefabs.TryGetValue(owner.Name + "." + field, out Type type) || prefabs.TryGetValue(field, out type))
        {
            Component c = go.AddComponent(type);
            // Scripts in a template are filled like scene scripts, with the template as root.
            if (c is MonoBehaviour)
                Fill(c, go.transform);
        }
        return go;
    }
}
