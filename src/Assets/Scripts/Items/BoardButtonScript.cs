/*
 * Hands a click on this board field, with its collum and row, to the IManager of the object tagged
 * Manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Ein Fragen-Feld im Board
public class BoardButtonScript : MonoBehaviour
{
    public Image background;
    public TMP_Text wertTxt;
    public int collum;
    public int row;

    public void QuestionClick()
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<IManager>().QuestionClick(collum, row);
    }
}
