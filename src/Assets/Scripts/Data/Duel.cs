// Ein Duell: Frage mit Antworten, die abwechselnd genannt werden
public class Duel
{
    public int index;
    public int collum;
    public int row;
    public string question;
    public string[] phrases;
}
