/*
 * Keeps item, condition and document flags as bool lists plus a loaded-file index, and
 * StartNewGame rebuilds them all.
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine;

public class VariableHandler : MonoBehaviour
{
    public List<bool> itemVabiables = new List<bool>();
    public List<bool> conditionVabiables = new List<bool>();
    public List<bool> documentVabiables = new List<bool>();
    public int fileLoaded=-1;

    public void StartNewGame()
    {
        itemVabiables = new List<bool>();
        conditionVabiables = new List<bool>();
        documentVabiables = new List<bool>();
        // Each list gets 100 false entries, so indexes 0 to 99 are valid afterwards.
        for (int i =0; i<100;i++)
        {
            itemVabiables.Add(false);
        }
        for (int i = 0; i < 100; i++)
        {
            conditionVabiables.Add(false);
        }
        for (int i = 0; i < 100; i++)
        {
            documentVabiables.Add(false);
        }
        // Item flag 2 starts set in every new game.
        itemVabiables[2] = true;
        fileLoaded = -1;
    }
}
