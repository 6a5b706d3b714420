using Xunit;

public class EditorTests
{
    // In the editor: a new board of collums x rows, its board panel open
    internal static Instance NewBoard(string name, int collums, int rows, Instance g = null)
    {
        g ??= new Instance();
        return g.Do("MainMenue.OpenCreateScene", "CreateScript.NewBoard", $"CreateScript.nameInput = {name}",
            $"CreateScript.collumsInput = {collums}", $"CreateScript.rowsInput = {rows}", "CreateScript.SaveBoard");
    }

    // Child index of a question tile in the editor's board grid
    internal static int Tile(int collum, int row, int rows) => collum * (rows + 1) + 1 + row;

    internal static void Question(Instance g, int tile, string frage, string antwort) =>
        g.Do($"CreateScript.boardHolder/{tile}.QuestionClick", $"CreateScript.frageInput = {frage}",
            $"CreateScript.antwortInput = {antwort}", "CreateScript.SaveQuestionEdit");

    [Fact]
    public void MainMenuStartsAndMakesTheBoardsFolder()
    {
        using Instance g = new Instance();
        Assert.Contains("MainMenue.versionTXT \"Version: 1.0.0\"", g.Show());
        Assert.True(Directory.Exists(g.DataPath + "/Boards"));
    }

    [Fact]
    public void BoardIsListedGreenOnceEveryQuestionIsReady()
    {
        using Instance g = NewBoard("Quiz", 2, 1);
        Assert.Contains("CreateScript.boardHolder/1.background red", g.Show());
        g.Do("CreateScript.boardHolder/0.CategorieClick", "CreateScript.categorieNameInput = Geschichte", "CreateScript.ChangeCatgorieName");
        Question(g, 1, "Wann fiel die Mauer?", "1989");
        // Without an answer a question is not ready
        Question(g, 3, "Wie hoch ist der Everest?", "");
        string screen = g.Show();
        Assert.Contains("CreateScript.boardHolder/0.nameText \"Geschichte\"", screen);
        Assert.Contains("CreateScript.boardHolder/1.background green", screen);
        Assert.Contains("CreateScript.boardHolder/3.background red", screen);
        g.Do("CreateScript.BackToMenue");
        Assert.Contains("CreateScript.boardItemHolder/0.background red", g.ShowUntil("boardItemHolder/0.background"));

        g.Do("CreateScript.boardItemHolder/0.ChooseBoard");
        Question(g, 3, "Wie hoch ist der Everest?", "8848");
        g.Do("CreateScript.BackToMenue");
        Assert.Contains("CreateScript.boardItemHolder/0.background green", g.ShowUntil("boardItemHolder/0.background"));
        g.Do("CreateScript.boardItemHolder/0.ChooseBoard", "CreateScript.boardHolder/1.QuestionClick");
        Assert.Contains("CreateScript.frageInput input \"Wann fiel die Mauer?\"", g.Show());
        // A question saved not ready again: the board is no longer finished
        g.Do("CreateScript.antwortInput = ", "CreateScript.SaveQuestionEdit", "CreateScript.BackToMenue");
        Assert.Contains("CreateScript.boardItemHolder/0.background red", g.ShowUntil("boardItemHolder/0.background"));
    }

    [Fact]
    public void DeletingABoardAsksFirst()
    {
        using Instance g = NewBoard("Weg", 1, 1);
        g.Do("CreateScript.BackToMenue", "wait 0.1", "CreateScript.boardItemHolder/0.DeleteBoard");
        Assert.Contains("CreateScript.boardDeleteTxt \"Do you really want to Delete \"Weg\"?\"", g.Show());
        g.Do("CreateScript.DeleteBoardNo");
        Assert.True(Directory.Exists(g.DataPath + "/Boards/Weg"));
        g.Do("CreateScript.boardItemHolder/0.DeleteBoard", "CreateScript.DeleteBoardYes", "wait 0.1");
        Assert.False(Directory.Exists(g.DataPath + "/Boards/Weg"));
        Assert.DoesNotContain("boardItemHolder/0", g.Show());
    }

    [Fact]
    public void LineupLinesAreAddedMovedAndDeleted()
    {
        using Instance g = NewBoard("Lineup", 1, 1);
        g.Do("CreateScript.boardHolder/1.QuestionClick", "CreateScript.typeDropdown = 2", "wait 0.1");
        for (int i = 0; i < 4; i++)
            g.Do(i > 0 ? "CreateScript.AddLineUp" : "# first line is there", $"CreateScript.lineupHolder/{i}.lineUpInput = L{i}");
        // Move line 3 before line 1, then delete line 0
        g.Do("CreateScript.lineupHolder/3.SwitchLineUP", "CreateScript.lineupHolder/1.LineUpEinfuegen", "wait 0.1",
            "CreateScript.lineupHolder/0.DeleteLineUP", "wait 0.1", "CreateScript.antwortInput = Reihe", "CreateScript.SaveQuestionEdit",
            "CreateScript.BackToMenue", "wait 0.1", "CreateScript.boardItemHolder/0.ChooseBoard", "CreateScript.boardHolder/1.QuestionClick");
        string screen = g.Show();
        Assert.Contains("CreateScript.lineupHolder/0.lineUpInput input \"L3\"\nCreateScript.lineupHolder/1 [LineUpItemScript]\nCreateScript.lineupHolder/1.lineUpInput input \"L1\"", screen.Replace("\r", ""));
        Assert.Contains("lineupHolder/2.lineUpInput input \"L2\"", screen);
        Assert.DoesNotContain("lineupHolder/3", screen);
        Assert.Contains("CreateScript.boardHolder/1.background green", g.Do("CreateScript.SaveQuestionEdit").Show());
    }

    [Fact]
    public void BoardSettingsAndVolumesAreKept()
    {
        string data;
        using (Instance g = NewBoard("Einstellungen", 1, 1))
        {
            data = g.DataPath;
            // A cancelled new board is not made when another board's settings are saved
            g.Do("CreateScript.BackToMenue", "wait 0.1", "CreateScript.NewBoard", "CreateScript.nameInput = Abbruch", "CreateScript.CancelBoardCreation",
                "CreateScript.boardItemHolder/0.ChooseBoard", "CreateScript.OpenStandardSettings", "CreateScript.strafeMultiplierInput = 1,5", "CreateScript.doubleForLastInput = 2",
                "CreateScript.SaveBoard", "CreateScript.OpenSettings", "CreateScript.settingsScript.musicSlider = 40", "CreateScript.CloseSettings",
                "CreateScript.BackToMain", "wait 0.1", "MainMenue.OpenSettings");
            Assert.Contains("musicSlider slider 40/100", g.Show());
            Assert.False(Directory.Exists(data + "/Boards/Abbruch"));
        }
        using Instance again = new Instance(dataPath: data);
        again.Do("MainMenue.OpenCreateScene", "CreateScript.boardItemHolder/0.ChooseBoard", "CreateScript.OpenStandardSettings", "CreateScript.OpenSettings");
        string screen = again.Show();
        Assert.Contains("strafeMultiplierInput input \"1,5\"", screen);
        Assert.Contains("doubleForLastInput input \"2\"", screen);
        Assert.Contains("CreateScript.settingsScript.musicSlider slider 40/100", screen);
    }
}
