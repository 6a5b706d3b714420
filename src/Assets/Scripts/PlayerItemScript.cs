/*
 * Host row for one player that shows name, points, an estimate answer and joker counts, and passes
 * playerIndex to the SpielManager singleton.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class PlayerItemScript : MonoBehaviour
{
    public int playerIndex;

    public Image background;
    public TMP_Text nameText;
    public TMP_Text punkte;
    public TMP_InputField punkteInput;

    public GameObject schaetzBtns;
    public TMP_Text schaetzAntwort;


    public GameObject[] joker;
    public TMP_Text[] jokerAnz;
    public TMP_InputField[] hostJokerAnz;

    public void InputChanged()
    {
        // Text that does not parse as an int is dropped: "12" sends 12, while "" or "1a" sends
        // nothing.
        if (!int.TryParse(punkteInput.text, out int value))
            return;
        SpielManager.Instance.PunkteChanged(playerIndex, value);
    }

    public void LockBuzzer()
    {
        SpielManager.Instance.LockBuzzer(playerIndex);
    }

    public void GivePoints()
    {
        SpielManager.Instance.GivePoints(playerIndex);
    }

    /// <summary>
    /// _index selects the joker slot in hostJokerAnz and must lie inside that array.
    /// </summary>
    public void JokerInputChanged(int _index)
    {
        if (!int.TryParse(hostJokerAnz[_index].text, out int value))
            return;
        SpielManager.Instance.ChangeJoker(playerIndex, _index, value);
    }

    public void ShowAnswer()
    {
        SpielManager.Instance.RevealPlayerAnswer(playerIndex);
    }
}
