/*
 * Drives the board editor end to end through Instance. Each test builds a board with
 * EditorTests.NewBoard, sends editor commands and file paths, and then checks the printed screen,
 * the process output or the saved files. Reopen leaves the question and loads it again from the
 * board list, so checks after it see what was saved rather than what the open editor still holds.
 * Do does not wait for file paths that begin with /, so ShowUntil or Until follows a selected
 * file. The tests cover images, sounds, map locations, imports of boards, questions and duels, and
 * the duel list.
 */
using Xunit;

public class MediaTests
{
    static readonly string Png = Path.Combine(Instance.Data, "map.png"), Mp3 = Path.Combine(Instance.Data, "tone.mp3");
    // Half a second at 22 050 Hz (MPEG-2)
    static readonly string LowRateMp3 = Path.Combine(Instance.Data, "tone22.mp3");

    /// <summary>
    /// boardItemHolder/0 is the first board listed, and boardHolder/1 is the question saved as
    /// Q-0-0.BLQ, as the file check in MapLocationIsPickedOnTheImage shows.
    /// </summary>
    static void Reopen(Instance g) => g.Do("CreateScript.SaveQuestionEdit", "CreateScript.BackToMenue", "wait 0.1",
        "CreateScript.boardItemHolder/0.ChooseBoard", "CreateScript.boardHolder/1.QuestionClick");

    [Fact]
    public void ImagesAreSavedShownAndDeleted()
    {
        using Instance g = EditorTests.NewBoard("Bilder", 1, 1);
        // SelectImage true sets the question image and false the answer image, as the deletion
        // below shows; ShowUntil then waits until the second file has been taken.
        g.Do("CreateScript.boardHolder/1.QuestionClick", "CreateScript.SelectImage true", Png, "CreateScript.SelectImage false", Png);
        g.ShowUntil("antwortImageDisplay image");
        Reopen(g);
        string screen = g.Show();
        // Both images survive the reload; each line gives the image size, 40x20, and the size it
        // is shown at.
        Assert.Contains("CreateScript.frageImageDisplay image 40x20 shown 400x200", screen);
        Assert.Contains("CreateScript.antwortImageDisplay image 40x20 shown 400x200", screen);
        // Only the answer image is deleted, so after the reload the question image must remain.
        g.Do("CreateScript.DeleteImage false");
        Reopen(g);
        screen = g.Show();
        Assert.Contains("frageImageDisplay image", screen);
        Assert.DoesNotContain("antwortImageDisplay", screen);
        // A missing file is refused
        g.Do("CreateScript.SelectImage false", "/nowhere.png");
        // A bad path changes nothing on the screen, so the error text is awaited in the output
        // instead.
        g.Until(() => g.Output.Contains("Cannot read /nowhere.png"), "the error");
    }

    [Fact]
    public void SoundIsKeptAsWavAndPlaysForItsLength()
    {
        using Instance g = EditorTests.NewBoard("Ton", 1, 1);
        // The question sound comes from the 22 050 Hz file and the answer sound from the normal
        // mp3.
        g.Do("CreateScript.boardHolder/1.QuestionClick", "CreateScript.SelectAudio true", LowRateMp3, "CreateScript.SelectAudio false", Mp3);
        g.ShowUntil("antwortSoundButton");
        g.Do("CreateScript.DeleteSound false");
        Reopen(g);
        // Only the answer sound was deleted, so the question sound is still there for PlayAudio
        // true.
        Assert.DoesNotContain("antwortSoundButton", g.Show());
        g.Do("CreateScript.PlayAudio true");
        // The log line names the sound and gives its length, written with a comma as decimal
        // separator.
        g.Until(() => g.Output.Contains("plays \"questionSound\" (0,57 s)"), "the sound");
    }

    [Fact]
    public void MapLocationIsPickedOnTheImage()
    {
        using Instance g = EditorTests.NewBoard("Karte", 1, 1);
        // Type 3 is the type picked here for a location, the same type TestBoards gives its
        // question with coords.
        g.Do("CreateScript.boardHolder/1.QuestionClick", "CreateScript.typeDropdown = 3", "CreateScript.OpenPickLocation");
        // Without an image there is nothing to pick on
        Assert.DoesNotContain("pickLocationPanel", g.Show());
        g.Do("CreateScript.SelectImage true", Png);
        g.ShowUntil("frageImageDisplay image");
        // The image is shown 1600x800, centred: (100,-50) is pixel (22, 8)
        g.Do("CreateScript.OpenPickLocation", "mouse 100 -50", "CreateScript.PickLocation", "CreateScript.ClosePickLocation");
        Reopen(g);
        g.Do("CreateScript.OpenPickLocation");
        // After the reload the saved location is shown again as a marker.
        Assert.Contains("CreateScript.marker", g.Show());
        g.Do("CreateScript.SaveQuestionEdit");
        Assert.Contains("CreateScript.boardHolder/1.background green", g.Show());
        Question q = LoadQuestion(g.DataPath + "/Boards/Karte/Q-0-0.BLQ");
        // The saved question file is read directly in the test process and must hold the pixel
        // picked above.
        Assert.Equal(new[] { 22, 8 }, q.coords);
    }

    static Question LoadQuestion(string path) => BoardSaver.LoadQuestionFromPath(path);

    [Fact]
    public void BoardsQuestionsAndDuelsAreImported()
    {
        string source;
        // The source board lives in instance a's data folder; a is stopped at the end of the block
        // but its folder stays, so source can be read afterwards.
        using (Instance a = EditorTests.NewBoard("Quelle", 1, 1))
        {
            source = a.DataPath + "/Boards/Quelle";
            EditorTests.Question(a, 1, "Frage aus der Quelle", "Antwort aus der Quelle");
            a.Do("CreateScript.OpenDuelPanel", "CreateScript.duelHolder/0.AddDuel", "CreateScript.duelQuestionInput = Duell aus der Quelle", "CreateScript.CloseDuelPanel");
        }
        // A board folder without its Duels folder is imported too
        string bare = Instance.NewFolder();
        foreach (string file in new[] { "/Board.BLB", "/Q-0-0.BLQ" })
            File.Copy(source + file, bare + file);
        using Instance g = new Instance();
        // The wait 0.1 gives the import time before the check that the loading screen has closed.
        g.Do("MainMenue.UploadBoard", bare, "wait 0.1");
        Assert.DoesNotContain("loadingScreen", g.Show());
        Assert.True(File.Exists(g.DataPath + "/Boards/Quelle/Q-0-0.BLQ"));
        g.Do("MainMenue.UploadBoard", source);
        // The second import adds the duel file to the board folder that the first import created.
        g.Until(() => File.Exists(g.DataPath + "/Boards/Quelle/Duels/D-0000.BLD") && File.Exists(g.DataPath + "/Boards/Quelle/Q-0-0.BLQ"), "the import");
        // The media folder is imported as if it were a board folder; the loading screen must still
        // close.
        g.Do("MainMenue.UploadBoard", Instance.Data, "wait 0.1");
        Assert.DoesNotContain("loadingScreen", g.Show());

        // Passing g makes NewBoard reuse the running instance.
        EditorTests.NewBoard("Ziel", 1, 1, g);
        g.Do("CreateScript.boardHolder/1.QuestionClick", "CreateScript.UploadQuestion", source + "/Q-0-0.BLQ");
        Assert.Contains("CreateScript.antwortInput input \"Antwort aus der Quelle\"", g.Show());
        // A PNG given as a question file must not leave the loading screen open.
        g.Do("CreateScript.UploadQuestion", Png);
        Assert.DoesNotContain("loadingScreen", g.Show());
        g.Do("CreateScript.SaveQuestionEdit", "CreateScript.OpenDuelPanel", "CreateScript.UploadDuel", source + "/Duels/D-0000.BLD");
        Assert.Contains("CreateScript.duelQuestionInput input \"Duell aus der Quelle\"", g.Show());
        g.Do("CreateScript.UploadDuel", Png, "CreateScript.CloseDuelPanel", "CreateScript.BackToMenue", "wait 0.1", "CreateScript.UploadBoard", Instance.Data, "wait 0.1");
        Assert.DoesNotContain("loadingScreen", g.Show());
        g.Do("CreateScript.UploadBoard", bare, "wait 0.1");
        // Imports from the editor add list entries: the bare copy appears at index 2, and a second
        // import with the same name adds another entry at index 3.
        Assert.Contains("CreateScript.boardItemHolder/2.boardNameTxt \"Quelle\"", g.Show());
        g.Do("CreateScript.UploadBoard", source, "wait 0.1");
        Assert.Contains("CreateScript.boardItemHolder/3.boardNameTxt \"Quelle\"", g.Show());
    }

    [Fact]
    public void DuelsAreAddedSwitchedEditedAndDeleted()
    {
        using Instance g = EditorTests.NewBoard("Duelle", 2, 2);
        // duelHolder/0 holds the AddDuel button, so duels sit at 1, 2 and 3 after three adds; the
        // renamed column gives the duel name "Zwei: 300" checked below.
        g.Do("CreateScript.boardHolder/3.CategorieClick", "CreateScript.categorieNameInput = Zwei", "CreateScript.ChangeCatgorieName",
            "CreateScript.OpenDuelPanel", "CreateScript.duelHolder/0.AddDuel", "CreateScript.duelQuestionInput = Erstes",
            "CreateScript.duelAnswerHolder/0.antwortInput = Mars", "CreateScript.AddDuelAnswer", "CreateScript.duelAnswerHolder/1.antwortInput = Venus",
            "CreateScript.duelRowDropdown = 1", "CreateScript.duelCollumDropdown = 1");
        // The row is kept when the column changes
        Assert.Contains("CreateScript.duelRowDropdown dropdown 1 (300)", g.Show());
        g.Do("CreateScript.duelHolder/0.AddDuel", "CreateScript.duelQuestionInput = Zweites",
            "CreateScript.duelHolder/0.AddDuel", "CreateScript.duelQuestionInput = Drittes", "CreateScript.duelHolder/2.DeleteDuel");
        // DeleteDuel only asks for confirmation; DeleteDuelYes carries it out.
        Assert.Contains("CreateScript.deleteDuelObj", g.Show());
        // Deleting the duel before the open one keeps the open one and its edits
        g.Do("CreateScript.DeleteDuelYes");
        Assert.Contains("CreateScript.duelQuestionInput input \"Drittes\"", g.Show());
        g.Do("CreateScript.duelHolder/1.OpenDuel");
        string screen = g.Show();
        Assert.Contains("CreateScript.duelHolder/1.duellName \"Zwei: 300\"", screen);
        Assert.Contains("CreateScript.duelQuestionInput input \"Erstes\"", screen);
        Assert.Contains("CreateScript.duelAnswerHolder/1.antwortInput input \"Venus\"", screen);
        Assert.Contains("CreateScript.duelCollumDropdown dropdown 1 (Zwei)", screen);

        // The answer deletion has to persist through closing the panel, which the reopened panel
        // checks.
        g.Do("CreateScript.duelAnswerHolder/0.DeleteAntwort", "CreateScript.CloseDuelPanel", "CreateScript.OpenDuelPanel",
            "CreateScript.duelHolder/2.OpenDuel");
        Assert.Contains("CreateScript.duelQuestionInput input \"Drittes\"", g.Show());
        g.Do("CreateScript.duelHolder/1.OpenDuel");
        screen = g.Show();
        Assert.Contains("CreateScript.duelAnswerHolder/0.antwortInput input \"Venus\"", screen);
        Assert.DoesNotContain("duelAnswerHolder/1", screen);
        // Two duels remain, each saved as its own file under Duels.
        Assert.Equal(2, Directory.GetFiles(g.DataPath + "/Boards/Duelle/Duels").Length);
        // Another board's duel panel does not show this board's duel
        g.Do("CreateScript.CloseDuelPanel", "CreateScript.BackToMenue", "wait 0.1", "CreateScript.NewBoard", "CreateScript.nameInput = Leer",
            "CreateScript.SaveBoard", "CreateScript.OpenDuelPanel");
        Assert.DoesNotContain("duelQuestionInput", g.Show());
    }
}
