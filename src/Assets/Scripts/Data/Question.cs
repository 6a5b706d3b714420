// Eine Frage. type: 0 normal, 1 Schätzen, 2 Lineup, 3 Karte, 7 (im Editor wie Lineup)
public class Question
{
    public int categorie;
    public int index;
    public int type;
    public int wert;
    public bool gold;
    public string question;
    public string answer;
    public string[] lineup;
    public byte[] image;
    public byte[] audio;
    public byte[] answerImage;
    public byte[] answerAudio;
    // Längen in Bytes: image, audio, answerImage, answerAudio
    public int[] mediaSize = new int[4];
    public int[] coords;
    public bool ready;
}
