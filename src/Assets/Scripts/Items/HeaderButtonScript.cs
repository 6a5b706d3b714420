/*
 * Hands a click on this category header, with its collum, to the IManager of the object tagged
 * Manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Der Kopf einer Kategorie im Board
public class HeaderButtonScript : MonoBehaviour
{
    public Image background;
    public TMP_Text nameText;
    public int collum;

    public void CategorieClick()
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<IManager>().CategorieClick(collum);
    }
}
