/*
 * One board in a list: choosing it hands the shown board name to the Manager-tagged object's
 * IManager, and deleting passes that name and boardIndex to CreateScript.Instance.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Ein Board in den Board-Listen (Editor, Spiel-Lobby)
public class BoardItemScript : MonoBehaviour
{
    public TMP_Text boardNameTxt;
    public Image background;
    public int boardIndex;

    public void ChooseBoard()
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<IManager>().BoardClick(boardNameTxt.text);
    }

    public void DeleteBoard()
    {
        CreateScript.Instance.DeleteBoard(boardNameTxt.text, boardIndex);
    }
}
