/*
 * List entry for one duel. Each click finds the object tagged "Manager" and calls SpielManager or
 * CreateScript on it, passing duellIndex.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DuelItemScript : MonoBehaviour
{
    public TMP_Text duellName;
    public int duellIndex;

    public void ChooseDuel()
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<SpielManager>().SelectDuel(duellIndex);
    }

    public void OpenDuel()
    {
        // BoardSaver loads the stored duel at this index, and the editor opens it.
        GameObject.FindGameObjectWithTag("Manager").GetComponent<CreateScript>().OpenDuel(BoardSaver.LoadDuelFromIndex(duellIndex));
    }

    public void AddDuel()
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<CreateScript>().AddDuel();
    }

    public void DeleteDuel()
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<CreateScript>().DeleteDuel(duellIndex);
    }
}
