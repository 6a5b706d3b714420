/*
 * Editor row for one line-up entry that forwards to the CreateScript singleton, passing
 * lineupIndex to delete, switch and insert; adding needs no index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LineUpItemScript : MonoBehaviour
{
    public TMP_InputField lineUpInput;
    public int lineupIndex;

    public GameObject einfuegenButton;

    public void AddLineUp()
    {
        CreateScript.Instance.AddLineUp();
    }

    public void DeleteLineUP()
    {
        CreateScript.Instance.DeleteLineUp(lineupIndex);
    }

    public void SwitchLineUP()
    {
        CreateScript.Instance.SwitchLineUp(lineupIndex);
    }

    public void LineUpEinfuegen()
    {
        CreateScript.Instance.EinfuegenLineUp(lineupIndex);
    }
}
