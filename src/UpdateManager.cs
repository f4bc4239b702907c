/*
 * Ticks every active player from one place: Initialize copies GameManager's player list into an
 * array, and from then on Update calls UpdateMe on each player whose GameObject is active in the
 * hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateManager : MonoBehaviour
{
    public static UpdateManager instance;

    private bool isInit;
    private PlayerController[] playerList;

    public UpdateManager()
    {
        if(instance == null)
        {
            instance = this;
        }
    }

    public void Initialize()
    {
        // The array is a snapshot, so players added to GameManager later are not ticked until
        // Initialize runs again.
        playerList = new PlayerController[GameManager.instance.playerList.Count];
        for(int i = 0; i < playerList.Length; i++)
        {
            playerList[i] = GameManager.instance.playerList[i];
        }
        isInit = true;
    }

    private void Update()
    {
        // Nothing is ticked until Initialize has filled the array.
        if(isInit == true)
        {
            for(int i =0; i < playerList.Length; i++)
            {
                if (playerList[i].gameObject.activeInHierarchy == true)
                {
                    playerList[i].UpdateMe();
                }
            }
        }
    }
}
