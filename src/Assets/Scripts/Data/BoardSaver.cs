/*
 * Stores boards, questions and duels as binary files whose first entry is a format tag string.
 * Read hands the reader to the lambda only when the tag matches, and turns a missing file or a
 * read error into null. Each Save writes fields in exactly the order its Load reads them, so the
 * two must change together. SaveBoard and a successful LoadBoard set boardPath, from which
 * LoadQuestion, SaveQuestion and the duel methods build their file names, so one of those two must
 * run first. Nullable strings carry a presence flag, nullable arrays a length of -1, and media
 * bytes are written raw with their lengths stored earlier in mediaSize.
 */
using System;
using System.IO;
using UnityEngine;

// Speichert und lädt Boards, Fragen (.BLQ) und Duelle (.BLD) im Ordner Boards/<boardName>
public static class BoardSaver
{
    /// <summary>
    /// Fixed name of the board file inside each board folder.
    /// </summary>
    const string BoardFile = "Board.BLB";

    // Ordner des zuletzt geladenen oder gespeicherten Boards
    static string boardPath;

    /// <summary>
    /// _path is the board folder; the board file name is appended here.
    /// </summary>
    public static Board LoadBoard(string _path)
    {
        Board board = Read(_path + "/" + BoardFile, "BLB1", reader => new Board
        {
            boardName = reader.ReadString(),
            categorieNames = ReadStrings(reader),
            rows = reader.ReadInt32(),
            ready = ReadBools(reader),
            finished = reader.ReadBoolean(),
            strafeMultiplier = reader.ReadSingle(),
            doubleForLast = reader.ReadInt32()
        });
        // boardPath changes only on success, so a failed load leaves the previous board's folder
        // in use.
        if (board != null)
            boardPath = _path;
        return board;
    }

    public static void SaveBoard(Board _board)
    {
        // The folder follows the board name, so saving under a new name starts a new folder.
        boardPath = Application.persistentDataPath + "/Boards/" + _board.boardName;
        // Creating Duels also creates the board folder itself.
        Directory.CreateDirectory(boardPath + "/Duels");
        Write(boardPath + "/" + BoardFile, "BLB1", writer =>
        {
            writer.Write(_board.boardName);
            WriteStrings(writer, _board.categorieNames);
            writer.Write(_board.rows);
            // ready is written as a count and then its values, which ReadBools reads back; it must
            // not be null.
            writer.Write(_board.ready.Length);
            foreach (bool b in _board.ready)
                writer.Write(b);
            writer.Write(_board.finished);
            writer.Write(_board.strafeMultiplier);
            writer.Write(_board.doubleForLast);
        });
    }

    /// <summary>
    /// _name is a file name without extension in the current board folder, e.g. "Q-2-3" for what
    /// SaveQuestion wrote with categorie 2 and index 3.
    /// </summary>
    public static Question LoadQuestion(string _name)
    {
        return LoadQuestionFromPath(boardPath + "/" + _name + ".BLQ");
    }

    public static Question LoadQuestionFromPath(string _path)
    {
        return Read(_path, "BLQ1", reader =>
        {
            Question q = new Question();
            q.categorie = reader.ReadInt32();
            q.index = reader.ReadInt32();
            q.type = reader.ReadInt32();
            q.wert = reader.ReadInt32();
            q.gold = reader.ReadBoolean();
            q.question = ReadString(reader);
            q.answer = ReadString(reader);
            q.lineup = ReadStrings(reader);
            q.coords = ReadInts(reader);
            q.ready = reader.ReadBoolean();
            // mediaSize is read before the media so that each block's length is known. It needs at
            // least four entries, for image, audio, answer image and answer audio in that order.
            q.mediaSize = ReadInts(reader);
            q.image = ReadMedia(reader, q.mediaSize[0]);
            q.audio = ReadMedia(reader, q.mediaSize[1]);
            q.answerImage = ReadMedia(reader, q.mediaSize[2]);
            q.answerAudio = ReadMedia(reader, q.mediaSize[3]);
            return q;
        });
    }

    public static void SaveQuestion(Question _question)
    {
        Write($"{boardPath}/Q-{_question.categorie}-{_question.index}.BLQ", "BLQ1", writer =>
        {
            writer.Write(_question.categorie);
            writer.Write(_question.index);
            writer.Write(_question.type);
            writer.Write(_question.wert);
            writer.Write(_question.gold);
            WriteString(writer, _question.question);
            WriteString(writer, _question.answer);
            WriteStrings(writer, _question.lineup);
            WriteInts(writer, _question.coords);
            writer.Write(_question.ready);
            WriteInts(writer, _question.mediaSize);
            // Each size must be at most the length of its byte array, and mediaSize needs four
            // entries.
            WriteMedia(writer, _question.image, _question.mediaSize[0]);
            WriteMedia(writer, _question.audio, _question.mediaSize[1]);
            WriteMedia(writer, _question.answerImage, _question.mediaSize[2]);
            WriteMedia(writer, _question.answerAudio, _question.mediaSize[3]);
        });
    }

    public static Duel LoadDuelFromIndex(int _index)
    {
        return LoadDuelFromPath(DuelPath(_index));
    }

    public static Duel LoadDuelFromPath(string _path)
    {
        return Read(_path, "BLD1", reader => new Duel
        {
            index = reader.ReadInt32(),
            collum = reader.ReadInt32(),
            row = reader.ReadInt32(),
            question = ReadString(reader),
            phrases = ReadStrings(reader)
        });
    }

    public static void SaveDuel(Duel _duel)
    {
        Write(DuelPath(_duel.index), "BLD1", writer =>
        {
            writer.Write(_duel.index);
            writer.Write(_duel.collum);
            writer.Write(_duel.row);
            WriteString(writer, _duel.question);
            WriteStrings(writer, _duel.phrases);
        });
    }

    // Nullen vorne, damit die Reihenfolge der Namen die der Indizes ist
    static string DuelPath(int _index)
    {
        // _index 7 gives "D-0007.BLD"; the names stay in index order up to 9999.
        return $"{boardPath}/Duels/D-{_index:D4}.BLD";
    }

    static T Read<T>(string _file, string _kennung, Func<BinaryReader, T> _read) where T : class
    {
        if (!File.Exists(_file))
            return null;
        try
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(_file)))
            {
                // The tag is compared with the length-prefixed string that Write puts first.
                return reader.ReadString() == _kennung ? _read(reader) : null;
            }
        }
        catch (Exception)
        {
            // Keine Datei dieser Art
            return null;
        }
    }

    /// <summary>
    /// File.Create replaces an existing file, and the folder must already exist.
    /// </summary>
    static void Write(string _file, string _kennung, Action<BinaryWriter> _write)
    {
        using (BinaryWriter writer = new BinaryWriter(File.Create(_file)))
        {
            writer.Write(_kennung);
            _write(writer);
        }
    }

    static void WriteString(BinaryWriter _writer, string _s)
    {
        // The flag lets null come back as null rather than as an empty string.
        _writer.Write(_s != null);
        if (_s != null)
            _writer.Write(_s);
    }

    static string ReadString(BinaryReader _reader)
    {
        return _reader.ReadBoolean() ? _reader.ReadString() : null;
    }

    static void WriteStrings(BinaryWriter _writer, string[] _strings)
    {
        // A length of -1 stands for null and 0 for an empty array.
        _writer.Write(_strings == null ? -1 : _strings.Length);
        if (_strings != null)
            foreach (string s in _strings)
                WriteString(_writer, s);
    }

    static string[] ReadStrings(BinaryReader _reader)
    {
        int length = _reader.ReadInt32();
        if (length < 0)
            return null;
        string[] strings = new string[length];
        for (int i = 0; i < length; i++)
            strings[i] = ReadString(_reader);
        return strings;
    }

    static void WriteInts(BinaryWriter _writer, int[] _ints)
    {
        _writer.Write(_ints == null ? -1 : _ints.Length);
        if (_ints != null)
            foreach (int i in _ints)
                _writer.Write(i);
    }

    static int[] ReadInts(BinaryReader _reader)
    {
        int length = _reader.ReadInt32();
        if (length < 0)
            return null;
        int[] ints = new int[length];
        for (int i = 0; i < length; i++)
            ints[i] = _reader.ReadInt32();
        return ints;
    }

    static bool[] ReadBools(BinaryReader _reader)
    {
        // There is no -1 case here, because SaveBoard writes ready's length directly.
        bool[] bools = new bool[_reader.ReadInt32()];
        for (int i = 0; i < bools.Length; i++)
            bools[i] = _reader.ReadBoolean();
        return bools;
    }

    static void WriteMedia(BinaryWriter _writer, byte[] _bytes, int _size)
    {
        // A size of zero or less writes nothing, and ReadMedia returns null for it.
        if (_size > 0)
            _writer.Write(_bytes, 0, _size);
    }

    static byte[] ReadMedia(BinaryReader _reader, int _size)
    {
        if (_size <= 0)
            return null;
        byte[] bytes = _reader.ReadBytes(_size);
        // ReadBytes returns fewer bytes at the end of the file; throwing here lets Read's catch
        // turn a cut-off file into null.
        if (bytes.Length < _size)
            throw new EndOfStreamException();
        return bytes;
    }
}
