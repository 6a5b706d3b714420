// Ein Board: Kategorien mit je "rows" Fragen
public class Board
{
    public string boardName;
    public string[] categorieNames;
    public int rows;
    // Eine pro Frage: Index collum * rows + row
    public bool[] ready;
    public bool finished;
    public float strafeMultiplier;
    public int doubleForLast;
}
