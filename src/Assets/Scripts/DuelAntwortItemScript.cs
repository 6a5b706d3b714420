/*
 * UI row for one duel answer whose buttons forward antwortIndex to singletons: revealing goes to
 * SpielManager, while add, delete, switch and insert go to the editor, CreateScript.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class DuelAntwortItemScript : MonoBehaviour
{
    public TMP_Text antwortText;
    public TMP_InputField antwortInput;

    public int antwortIndex;

    [SerializeField]
    GameObject button;
    public GameObject einfuegenButton;

    public void Reveal()
    {
        // The reveal button is hidden before the manager call, so this row cannot trigger the
        // reveal a second time.
        button.SetActive(false);
        SpielManager.Instance.RevealAnswer(antwortIndex);
    }

    public void AddAntwort()
    {
        CreateScript.Instance.AddDuelAnswer();
    }

    public void DeleteAntwort()
    {
        CreateScript.Instance.DeleteDuelAnswer(antwortIndex);
    }

    public void SwitchAntwort()
    {
        CreateScript.Instance.SwitchDuelAnswer(antwortIndex);
    }

    public void AntwortEinfuegen()
    {
        CreateScript.Instance.EinfuegenDuelAnswer(antwortIndex);
    }
}
