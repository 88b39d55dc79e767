/*
 * Pressing C shows the race results through the host controller, and only once while this
 * component exists.
 */
using UnityEngine;

public class Cheat : MonoBehaviour
{
    private bool onShowResult;

    void Start()
    {

    }

    void Update()
    {

        if (Input.GetKeyDown(KeyCode.C))
        {
            if (!onShowResult)
            {
                Singleton<HostGamePlayController>.Instance.CheatShowResult();
                onShowResult = true;
            }
        }
    }
}
