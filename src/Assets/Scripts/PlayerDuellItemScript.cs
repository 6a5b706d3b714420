/*
 * Selects this player for the duel by giving playerIndex to the SpielManager on the object tagged
 * "Manager".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerDuellItemScript : MonoBehaviour
{
    public TMP_Text playerName;
    public int playerIndex;

    public void ChoosePlayer()
    {
        GameObject.FindGameObjectWithTag("Manager").GetComponent<SpielManager>().SelectDuelPlayer(playerIndex);
    }
}
