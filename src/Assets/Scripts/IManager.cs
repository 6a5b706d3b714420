// Der Manager einer Szene (Hauptmenü, Editor, Spiel): empfängt die Klicks der Board-Items
public interface IManager
{
    void QuestionClick(int collum, int row);
    void CategorieClick(int collum);
    void BoardClick(string name);
}
