/*
 * Backs one team's panel: each handler passes a host edit or a click to SpielManager.Instance
 * together with this panel's teamIndex. Number fields whose text does not parse, such as empty
 * text, are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TeamItemScript : MonoBehaviour
{
    [HideInInspector]
    public int teamIndex;
    [HideInInspector]
    public int myIndex;

    public Image[] backgrounds;
    public TMP_Text[] nameTexts;
    public TMP_InputField[] msgInputs;
    public TMP_Text[] msgs;

    public TMP_Text punkte;
    public TMP_InputField hostPunkteInput;
    public GameObject schaetzBtns;
    public TMP_Text schaetzAntwort;

    public GameObject[] joker;
    public TMP_Text[] jokerAnz;
    public TMP_InputField[] hostJokerAnz;

    public void InputChanged()
    {
        if (!int.TryParse(hostPunkteInput.text, out int value))
            return;
        SpielManager.Instance.PunkteChanged(teamIndex, value);
    }

    public void LockBuzzer(int _player)
    {
        // Buzzers are numbered two per team, so player 1 of team 1 is buzzer 3.
        SpielManager.Instance.LockBuzzer(teamIndex * 2 + _player);
    }

    public void GivePoints()
    {
        SpielManager.Instance.GivePoints(teamIndex);
    }

    public void JokerInputChanged(int _index)
    {
        if (!int.TryParse(hostJokerAnz[_index].text, out int value))
            return;
        SpielManager.Instance.ChangeJoker(teamIndex, _index, value);
    }

    public void MessageInputChanged()
    {
        // myIndex picks which of the message inputs this panel sends.
        SpielManager.Instance.ChangeMsgInput(msgInputs[myIndex].text);
    }

    public void ShowAnswer()
    {
        SpielManager.Instance.RevealPlayerAnswer(teamIndex);
    }
}
