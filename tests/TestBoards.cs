/*
 * Builds two boards with the game's own BoardSaver inside the test process and copies them into
 * the data folders of instances. The static constructor sets GAME_DATA_PATH to a fresh temp folder
 * before Boards is first read. CopyTo builds the boards only while Quiz is missing, so they are
 * written once per test run, and then copies each requested board.
 */
using UnityEngine;

// Boards written with the game's own BoardSaver, copied into an instance's data folder
static class TestBoards
{
    /// <summary>
    /// This is the same variable each Instance gets for its data folder.
    /// </summary>
    static TestBoards() => Environment.SetEnvironmentVariable("GAME_DATA_PATH", Instance.NewFolder());

    public static string Boards => Application.persistentDataPath + "/Boards";

    // 16-bit mono WAV, half a second of silence
    static byte[] Wav()
    {
        using MemoryStream s = new MemoryStream();
        using BinaryWriter w = new BinaryWriter(s);
        // RIFF header: the chunk size is the 36 header bytes after it plus 8000 data bytes; the
        // format chunk is 16 bytes long, PCM (1), one channel.
        w.Write("RIFF"u8.ToArray()); w.Write(36 + 8000); w.Write("WAVEfmt "u8.ToArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
        // 8000 samples per second at 16000 bytes per second, 2-byte frames of 16 bits; the 8000
        // zero bytes are 4000 frames, which is half a second.
        w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16); w.Write("data"u8.ToArray()); w.Write(8000); w.Write(new byte[8000]);
        return s.ToArray();
    }

    /// <summary>
    /// Each question is marked ready and starts with four zero media sizes; collum goes to
    /// categorie and row goes to index.
    /// </summary>
    static Question Q(int collum, int row, int type, int wert, string frage, string antwort) => new Question
    {
        categorie = collum, index = row, type = type, wert = wert, question = frage, answer = antwort, ready = true, mediaSize = new int[4],
    };

    // "Quiz": normal (image, sounds), estimate, lineup and map questions and one duel; "Doppelt": double points for all, its duel in Sport
    public static void CopyTo(string dataPath, params string[] names)
    {
        // Only Quiz is checked, because both boards are written in the same pass.
        if (!Directory.Exists(Boards + "/Quiz"))
        {
            byte[] png = File.ReadAllBytes(Path.Combine(Instance.Data, "map.png")), wav = Wav();
            foreach ((string name, int doubleForLast) in new[] { ("Quiz", 0), ("Doppelt", 4) })
            {
                BoardSaver.SaveBoard(new Board
                {
                    boardName = name, categorieNames = new[] { "Erdkunde", "Sport" }, rows = 2, ready = new[] { true, true, true, true },
                    finished = true, strafeMultiplier = 0.5f, doubleForLast = doubleForLast,
                });
                Question normal = Q(0, 0, 0, 100, "Hauptstadt von Frankreich?", "Paris");
                (normal.image, normal.audio, normal.answerImage) = (png, wav, png);
                // Holds the byte lengths of the image, audio and answer image set just above, with
                // the fourth slot at 0.
                normal.mediaSize = new[] { png.Length, wav.Length, png.Length, 0 };
                Question map = Q(1, 1, 3, 200, "Wo liegt der Punkt?", null);
                (map.image, map.mediaSize, map.coords) = (png, new[] { png.Length, 0, 0, 0 }, new[] { 10, 5 });
                Question lineup = Q(1, 0, 2, 100, null, "Aufstellung");
                lineup.lineup = new[] { "Torwart", "Abwehr" };
                foreach (Question q in new[] { normal, Q(0, 1, 1, 200, "Wie hoch ist der Everest?", "8848"), lineup, map })
                    BoardSaver.SaveQuestion(q);
                // Doppelt, whose doubleForLast is above 0, puts its duel in column 1; Quiz puts
                // its duel in column 0.
                BoardSaver.SaveDuel(new Duel { index = 0, collum = doubleForLast > 0 ? 1 : 0, row = 0, question = "Nenne Farben", phrases = new[] { "Rot", "Blau" } });
            }
        }
        foreach (string name in names)
        {
            // This also creates the board folder, so files from the board folder and from its
            // Duels folder both have a target.
            Directory.CreateDirectory(dataPath + "/Boards/" + name + "/Duels");
            foreach (string file in Directory.GetFiles(Boards + "/" + name, "*", SearchOption.AllDirectories))
                File.Copy(file, dataPath + "/Boards/" + name + file.Substring((Boards + "/" + name).Length), true);
        }
    }
}
