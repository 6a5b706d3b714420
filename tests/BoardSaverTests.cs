using UnityEngine;
using Xunit;

public class BoardSaverTests
{
    static BoardSaverTests() => _ = TestBoards.Boards;

    static Board NewBoard(string name) => new Board
    {
        boardName = name, categorieNames = new[] { "A", "B" }, rows = 1, ready = new[] { true, false },
        strafeMultiplier = 0.5f, doubleForLast = 2,
    };

    [Fact]
    public void BoardWithQuestionsAndDuelsComesBack()
    {
        BoardSaver.SaveBoard(NewBoard("Saved"));
        byte[] image = File.ReadAllBytes(Path.Combine(Instance.Data, "map.png"));
        BoardSaver.SaveQuestion(new Question
        {
            categorie = 1, index = 0, type = 3, wert = 300, gold = true, question = "Wo?", answer = null,
            image = image, answerAudio = new byte[] { 1, 2, 3 }, mediaSize = new[] { image.Length, 0, 0, 3 }, coords = new[] { 4, 5 }, ready = true,
        });
        for (int i = 0; i < 12; i++)
            BoardSaver.SaveDuel(new Duel { index = i, collum = 1, row = 0, question = "D" + i, phrases = new[] { "x", "y" } });

        Board board = BoardSaver.LoadBoard(Application.persistentDataPath + "/Boards/Saved");
        Assert.Equal(new[] { "A", "B" }, board.categorieNames);
        Assert.Equal(new[] { true, false }, board.ready);
        Assert.Equal(0.5f, board.strafeMultiplier);
        Question q = BoardSaver.LoadQuestion("Q-1-0");
        Assert.Equal((3, 300, true, "Wo?", (string)null), (q.type, q.wert, q.gold, q.question, q.answer));
        Assert.Equal(image, q.image);
        Assert.Null(q.audio);
        Assert.Equal(new byte[] { 1, 2, 3 }, q.answerAudio);
        Assert.Equal(new[] { 4, 5 }, q.coords);
        // Name order is index order, as the duel lists take it
        string[] paths = Directory.GetFiles(Application.persistentDataPath + "/Boards/Saved/Duels");
        Array.Sort(paths);
        Assert.Equal(Enumerable.Range(0, 12).Select(i => "D" + i), paths.Select(p => BoardSaver.LoadDuelFromPath(p).question));
        Assert.Equal(new[] { "x", "y" }, BoardSaver.LoadDuelFromIndex(11).phrases);
    }

    [Fact]
    public void QuestionAndDuelAreReadFromAPathAndSavedIntoTheBoardLastSaved()
    {
        BoardSaver.SaveBoard(NewBoard("Source"));
        BoardSaver.SaveQuestion(new Question { categorie = 0, index = 0, wert = 100, question = "Q", answer = "A" });
        BoardSaver.SaveDuel(new Duel { index = 0, question = "Duell", phrases = new[] { "a" } });
        string source = Application.persistentDataPath + "/Boards/Source";

        BoardSaver.SaveBoard(NewBoard("Copy"));
        Question q = BoardSaver.LoadQuestionFromPath(source + "/Q-0-0.BLQ");
        Duel d = BoardSaver.LoadDuelFromPath(source + "/Duels/D-0000.BLD");
        Assert.Equal("A", q.answer);
        Assert.Equal("Duell", d.question);
        BoardSaver.SaveQuestion(q);
        BoardSaver.SaveDuel(d);
        Assert.True(File.Exists(Application.persistentDataPath + "/Boards/Copy/Q-0-0.BLQ"));
        Assert.True(File.Exists(Application.persistentDataPath + "/Boards/Copy/Duels/D-0000.BLD"));
    }

    [Fact]
    public void WhatIsNotABoardQuestionOrDuelLoadsAsNull()
    {
        string folder = Instance.NewFolder();
        File.WriteAllText(folder + "/Board.BLB", "no board");
        Assert.Null(BoardSaver.LoadBoard(folder));
        Assert.Null(BoardSaver.LoadBoard(folder + "/missing"));
        Assert.Null(BoardSaver.LoadQuestionFromPath(Path.Combine(Instance.Data, "map.png")));
        Assert.Null(BoardSaver.LoadDuelFromPath(folder + "/Board.BLB"));
    }
}
