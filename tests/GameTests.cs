using Xunit;

// Host and players as separate processes of the game, each with its own data folder
public class GameTests
{
    readonly int port = Instance.FreePort();

    Instance Host(params string[] boards)
    {
        Instance host = new Instance("Host", port: port);
        TestBoards.CopyTo(host.DataPath, boards.Length > 0 ? boards : new[] { "Quiz", "Doppelt" });
        return host.Do("MyNetworkManager.StartHost");
    }

    Instance Join(string name, bool withBoards = true, string dataPath = null)
    {
        Instance player = new Instance(name, dataPath, port: port);
        if (withBoards)
            TestBoards.CopyTo(player.DataPath, "Quiz", "Doppelt");
        return player.Do("MyNetworkManager.StartClient", $"SpielManager.nameInput = {name}", "SpielManager.SubmitName");
    }

    static void Start(Instance host, params Instance[] players)
    {
        host.Do("SpielManager.BoardClick Quiz", "SpielManager.StartGame");
        foreach (Instance p in players)
            p.ShowUntil("SpielManager.playerBoardHolder/1");
        host.ShowUntil("SpielManager.hostBoardHolder/1");
    }

    [Fact]
    public void PlayersJoinAndBuzz()
    {
        using Instance host = Host(), bob = Join("Bob"), cleo = Join("Cleo", withBoards: false);
        host.ShowUntil("playerLobbyItemHolder/1.nameText \"Cleo\"");
        bob.ShowUntil("playerLobbyItemHolder/1.nameText \"Cleo\"");
        Assert.Contains("playerLobbyItemHolder/0.nameText \"Bob\"", cleo.Show());
        // A board the player lacks shows red and can be imported
        host.Do("SpielManager.jokerInputs[1] = 2", "SpielManager.boardItemHolder/0.ChooseBoard", "SpielManager.BoardClick Quiz");
        cleo.ShowUntil("SpielManager.playerLobbyText \"Quiz\" red");
        cleo.Do("SpielManager.UploadBoard", TestBoards.Boards + "/Quiz");
        cleo.ShowUntil("SpielManager.playerLobbyText \"Quiz\"\n");
        Start(host, bob, cleo);
        Assert.Contains("SpielManager.playerItemHolder/1.jokerAnz[1] \"2x\"", bob.Show());

        host.Do("SpielManager.hostBoardHolder/1.QuestionClick", "SpielManager.ShowQuestionPanel", "SpielManager.ShowQuestionTxt", "SpielManager.ShowQuestionImage");
        Assert.Contains("SpielManager.selectedCallerTxt \"Cleo\"", host.Show());
        string screen = bob.ShowUntil("SpielManager.questionImage image 40x20 shown 1000x500");
        Assert.Contains("SpielManager.frageTxt \"Hauptstadt von Frankreich?\"", screen);
        Assert.Contains("SpielManager.buzzer buzzerActive", screen);

        // First press wins; incorrect takes value x penalty and locks that buzzer
        bob.Do("SpielManager.Buzzer");
        host.ShowUntil("playerHostItemHolder/0.background buzzerPressed");
        cleo.Do("SpielManager.Buzzer");
        host.Do("SpielManager.Incorrect");
        cleo.ShowUntil("SpielManager.playerItemHolder/0.punkte \"-50\"");
        bob.ShowUntil("SpielManager.buzzer buzzerDeactive");
        bob.Do("SpielManager.Buzzer");
        cleo.ShowUntil("SpielManager.buzzer buzzerActive");
        cleo.Do("SpielManager.Buzzer");
        host.ShowUntil("playerHostItemHolder/1.background buzzerPressed");
        host.Do("SpielManager.Correct");
        bob.ShowUntil("SpielManager.playerItemHolder/1.punkte \"100\"");
        Assert.Contains("SpielManager.antwortTXT \"Paris\"", cleo.Show());

        // The host locks and unlocks a buzzer; no deduction frees the buzzer again
        host.Do("SpielManager.KeinAbzug", "SpielManager.playerHostItemHolder/1.LockBuzzer");
        cleo.ShowUntil("SpielManager.buzzer buzzerDeactive");
        host.Do("SpielManager.playerHostItemHolder/1.LockBuzzer");
        cleo.ShowUntil("SpielManager.buzzer buzzerActive");
        host.Do("SpielManager.EndQuestion", "SpielManager.CloseQuestion");
        bob.ShowUntil("SpielManager.playerBoardHolder/1.background questionInactiveColor");
        Assert.Contains("SpielManager.hostBoardHolder/1.background questionInactiveColor", host.Show());
    }

    [Fact]
    public void EstimateMapLineupSoundsAndTimer()
    {
        using Instance host = Host(), bob = Join("Bob"), cleo = Join("Cleo");
        cleo.ShowUntil("playerLobbyItemHolder/1.nameText \"Cleo\"");
        Start(host, bob, cleo);
        // Estimate: the host sees it live, the end shows each their own, the host reveals one
        host.Do("SpielManager.hostBoardHolder/2.QuestionClick", "SpielManager.ShowQuestionPanel");
        bob.ShowUntil("SpielManager.inputField input \"\"");
        bob.Do("SpielManager.inputField = 9000", "SpielManager.ChangeTextFieldInput");
        host.ShowUntil("playerHostItemHolder/0.schaetzAntwort \"9000\"");
        host.Do("SpielManager.EndQuestion");
        bob.ShowUntil("SpielManager.playerItemHolder/0.schaetzAntwort \"9000\"");
        Assert.DoesNotContain("9000", cleo.Show());
        host.Do("SpielManager.playerHostItemHolder/0.ShowAnswer", "SpielManager.playerHostItemHolder/0.GivePoints", "SpielManager.CloseQuestion");
        cleo.ShowUntil("SpielManager.playerItemHolder/0.schaetzAntwort \"9000\"");
        cleo.ShowUntil("SpielManager.playerItemHolder/0.punkte \"200\"");

        // Map: players click the image, the host sees markers and distances, shows the right spot and a player's marker
        host.Do("SpielManager.hostBoardHolder/5.QuestionClick", "SpielManager.ShowQuestionPanel", "SpielManager.ShowQuestionImage");
        Assert.Contains("SpielManager.hostCorrectMarker at (-250, -125)", host.Show());
        bob.ShowUntil("SpielManager.questionImage image");
        bob.Do("mouse 0 0", "SpielManager.PressImage", "mouse 100 50", "SpielManager.PressImage");
        Assert.Contains("SpielManager.playerMarkerHolder/0 at (100, 50) teamColors[0]", bob.Show());
        // (100, 50) on the host's image of 1000x500 is pixel (24, 12): 15.65 from (10, 5)
        host.ShowUntil("playerHostItemHolder/0.schaetzAntwort \"15,65");
        Assert.Contains("SpielManager.hostMarkerHolder/0 at (100, 50) teamColors[0]", host.Show());
        host.Do("SpielManager.ShowAnswerMarker", "SpielManager.playerHostItemHolder/0.ShowAnswer");
        ShowAll(cleo, "SpielManager.playerCorrectMarker at (-250, -125)", "SpielManager.playerMarkerHolder/0 at (100, 50) teamColors[0]");
        host.Do("SpielManager.EndQuestion", "SpielManager.CloseQuestion");

        // Lineup lines one by one; sounds preset, custom length, stopped; a timer ends the question
        host.Do("SpielManager.hostBoardHolder/4.QuestionClick", "SpielManager.ShowQuestionPanel", "SpielManager.ShowNextLineUp");
        Assert.Contains("SpielManager.hostLineupHolder/0 \"Torwart\" black", host.Show());
        cleo.ShowUntil("SpielManager.lineupHolder/0 \"Torwart\"");
        host.Do("SpielManager.CloseQuestion", "SpielManager.hostBoardHolder/1.QuestionClick", "SpielManager.ShowQuestionPanel", "SpielManager.PlayQuestionSound 0");
        bob.Until(() => bob.Output.Contains("[sound] audioSource plays \"wav\" (0,5 s)"), "the sound");
        host.Do("SpielManager.customQuestionAudio = 1", "SpielManager.PlayCustomQuestionSound", "SpielManager.StartTimer 1");
        cleo.ShowUntil("SpielManager.playerTimerSlider slider");
        host.ShowUntil("SpielManager.closeQuestionBtn");
        Assert.DoesNotContain("endQuestionBtn", host.Show());
        bob.Until(() => bob.Output.Split("audioSource stops").Length > 3, "the custom length");
    }

    static void ShowAll(Instance g, params string[] texts)
    {
        foreach (string t in texts)
            g.ShowUntil(t);
    }

    [Fact]
    public void PointsJokersDuelsWinnerAndAnotherBoard()
    {
        using Instance host = Host(), bob = Join("Bob"), cleo = Join("Cleo");
        cleo.ShowUntil("playerLobbyItemHolder/1.nameText \"Cleo\"");
        Start(host, bob, cleo);
        host.Do("SpielManager.playerHostItemHolder/0.punkteInput = 500", "SpielManager.playerHostItemHolder/0.InputChanged",
            "SpielManager.playerHostItemHolder/1.hostJokerAnz[2] = 3", "SpielManager.playerHostItemHolder/1.JokerInputChanged 2");
        cleo.ShowUntil("SpielManager.playerItemHolder/0.punkte \"500\"");
        bob.ShowUntil("SpielManager.playerItemHolder/1.jokerAnz[2] \"3x\"");

        // Duel: Bob starts, answers are revealed in turn, a wrong answer moves the stake to the other
        host.Do("SpielManager.DuelClick", "SpielManager.duelHolder/0.ChooseDuel", "SpielManager.playerDuelHolder/0.ChoosePlayer",
            "SpielManager.playerDuelHolder/1.ChoosePlayer", "SpielManager.duelEinsatzInput = 100", "SpielManager.StartDuel", "SpielManager.SelectStarter true");
        bob.ShowUntil("SpielManager.duelPlayerLinks buzzerPressed");
        host.Do("SpielManager.hostDuelAnswerHolder/0.Reveal");
        ShowAll(bob, "SpielManager.duelAnswerHolder/0 \"Rot\"", "SpielManager.duelPlayerRechts buzzerPressed");
        host.Do("SpielManager.WrongAnswerDuel");
        ShowAll(cleo, "SpielManager.playerItemHolder/0.punkte \"600\"", "SpielManager.playerItemHolder/1.punkte \"-100\"");
        // A draw splits the stake
        host.Do("SpielManager.CloseDuel", "SpielManager.DuelClick", "SpielManager.duelHolder/0.ChooseDuel", "SpielManager.playerDuelHolder/0.ChoosePlayer",
            "SpielManager.playerDuelHolder/1.ChoosePlayer", "SpielManager.duelEinsatzInput = 700", "SpielManager.StartDuel", "SpielManager.DrawDuel", "SpielManager.CloseDuel");
        ShowAll(bob, "SpielManager.playerItemHolder/0.punkte \"950\"", "SpielManager.playerItemHolder/1.punkte \"250\"");

        // A tie names both winners
        host.Do("SpielManager.playerHostItemHolder/1.punkteInput = 950", "SpielManager.playerHostItemHolder/1.InputChanged", "SpielManager.OpenEndBoard", "SpielManager.ShowWinner");
        ShowAll(cleo, "SpielManager.winnerText \"Bob & Cleo\"", "SpielManager.isWinnerText \"ARE THE WINNERS\"");
        host.Do("SpielManager.BackToBoardFromWin", "SpielManager.AnotherBoard", "SpielManager.BoardClick Doppelt");
        // Doppelt doubles every question
        host.Do("SpielManager.hostBoardHolder/1.QuestionClick", "SpielManager.ShowQuestionPanel", "SpielManager.playerHostItemHolder/0.GivePoints", "SpielManager.CloseQuestion");
        ShowAll(bob, "SpielManager.playerItemHolder/0.punkte \"1150\"", "SpielManager.doubleImage");
        Assert.DoesNotContain("playerWinPanel", bob.Show());
        // The duels are the new board's
        host.Do("SpielManager.DuelClick");
        Assert.Contains("SpielManager.duelHolder/0.duellName \"Sport: 100\"", host.Show());
        host.Do("SpielManager.CloseDuel");

        host.Do("SpielManager.SelectRandomCaller");
        Assert.Matches("SpielManager.selectedCallerTxt \"(Bob|Cleo)\"", host.Show());
        host.Do("SpielManager.CloseBoard");
        ShowAll(cleo, "SpielManager.lobbyPanel");
        Assert.DoesNotContain("playerPanel", cleo.Show());
        // The next game's duel list is its board's
        Start(host, bob, cleo);
        host.Do("SpielManager.DuelClick");
        Assert.Contains("SpielManager.duelHolder/0.duellName \"Erdkunde: 100\"", host.Show());
    }

    [Fact]
    public void TeamsSwapMessageAndScoreTogether()
    {
        using Instance host = Host(), bob = Join("Bob"), cleo = Join("Cleo"), dora = Join("Dora");
        host.ShowUntil("playerLobbyItemHolder/2.nameText \"Dora\"");
        host.Do("SpielManager.TeamToggle true", "SpielManager.SwitchClick 0", "SpielManager.SwitchClick 2");
        dora.ShowUntil("SpielManager.teamPlayers[0].nameText \"Dora\"");
        Start(host, bob, cleo, dora);
        // Teams: Dora & Cleo, Bob alone
        Assert.Contains("SpielManager.playerHostItemHolder/1.nameTexts[0] \"Bob\"", host.Show());
        cleo.Do("SpielManager.playerItemHolder/0.msgInputs[1] = Paris!", "SpielManager.playerItemHolder/0.MessageInputChanged");
        dora.ShowUntil("SpielManager.playerItemHolder/0.msgs[1] \"Paris!\"");
        Assert.DoesNotContain("Paris!", bob.Show());

        // Team 1's second button locks Bob's buzzer (player 2)
        host.Do("SpielManager.hostBoardHolder/1.QuestionClick", "SpielManager.ShowQuestionPanel", "SpielManager.playerHostItemHolder/1.LockBuzzer 0");
        bob.ShowUntil("SpielManager.buzzer buzzerDeactive");
        dora.Do("SpielManager.Buzzer");
        host.ShowUntil("playerHostItemHolder/0.backgrounds[0] buzzerPressed");
        host.Do("SpielManager.Correct");
        bob.ShowUntil("SpielManager.playerItemHolder/0.punkte \"100\"");

        // Cleo drops and comes back to her team's messages and both teams' points
        host.Do("SpielManager.playerHostItemHolder/1.hostPunkteInput = 300", "SpielManager.playerHostItemHolder/1.InputChanged");
        cleo.ShowUntil("SpielManager.playerItemHolder/1.punkte \"300\"");
        cleo.Dispose();
        using Instance back = new Instance("Cleo", cleo.DataPath, port: port).Do("MyNetworkManager.StartClient");
        string screen = back.ShowUntil("SpielManager.playerItemHolder/0.msgInputs[1] input \"Paris!\"");
        Assert.Contains("SpielManager.playerItemHolder/0.punkte \"100\"", screen);
        Assert.Contains("SpielManager.playerItemHolder/1.punkte \"300\"", screen);
    }

    [Fact]
    public void PlayersLeaveAndComeBack()
    {
        using Instance host = Host(), bob = Join("Bob");
        Instance cleo = Join("Cleo");
        host.ShowUntil("playerLobbyItemHolder/1.nameText \"Cleo\"");
        cleo.Dispose();
        host.Until(() => !host.Show().Contains("Cleo"), "Cleo leaving the lobby");
        Assert.DoesNotContain("Cleo", bob.Show());

        using (Instance again = Join("Cleo"))
            bob.ShowUntil("playerLobbyItemHolder/1.nameText \"Cleo\"");
        host.Until(() => !host.Show().Contains("Cleo"), "Cleo leaving again");
        Instance dropped = Join("Cleo");
        string cleoData = dropped.DataPath;
        host.ShowUntil("playerLobbyItemHolder/1.nameText \"Cleo\"");
        Instance dora = Join("Dora"), emil = Join("Emil");
        host.ShowUntil("playerLobbyItemHolder/3.nameText \"Emil\"");
        host.Do("SpielManager.jokerInputs[0] = 1");
        Start(host, bob, dropped, dora, emil);
        host.Do("SpielManager.playerHostItemHolder/1.punkteInput = 300", "SpielManager.playerHostItemHolder/1.InputChanged",
            "SpielManager.hostBoardHolder/1.QuestionClick", "SpielManager.ShowQuestionPanel", "SpielManager.EndQuestion", "SpielManager.CloseQuestion");
        dropped.ShowUntil("SpielManager.playerItemHolder/1.punkte \"300\"");
        dropped.Dispose();
        // Another connection closes while Cleo is away: a stranger is sent back to the menu
        using (Instance stranger = new Instance("Eva", port: port).Do("MyNetworkManager.StartClient"))
            stranger.ShowUntil("MainMenue.versionTXT");

        using Instance back = new Instance("Cleo", cleoData, port: port).Do("MyNetworkManager.StartClient");
        string screen = back.ShowUntil("SpielManager.playerItemHolder/1.punkte \"300\"");
        Assert.Contains("SpielManager.playerBoardHolder/1.background questionInactiveColor", screen);
        Assert.Contains("SpielManager.playerItemHolder/1.jokerAnz[0] \"1x\"", screen);
        back.Until(() => !back.Show().Contains("loadingScreenPanel"), "the end of loading");
        // Closing the board keeps her in the lobby; Dora and Emil, who are away, leave it
        dora.Dispose();
        host.Do("wait 0.5");
        emil.Dispose();
        host.Do("wait 0.5", "SpielManager.CloseBoard", "wait 0.2");
        Assert.Contains("SpielManager.playerLobbyItemHolder/1.nameText \"Cleo\"", host.Show());
        using (Instance fritz = Join("Fritz"))
            fritz.ShowUntil("SpielManager.playerLobbyItemHolder/2.nameText \"Fritz\"");

        // The host stops: everyone returns to the menu
        host.Do("SpielManager.Leave");
        back.ShowUntil("MainMenue.versionTXT");
        bob.ShowUntil("MainMenue.versionTXT");
    }
}
