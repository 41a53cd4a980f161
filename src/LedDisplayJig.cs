/*
 * Debug helper driven from the keyboard: key 0 deactivates every assigned LED test object and key
 * 9 activates them all.
 */
using UnityEngine;

/* ------------------------------------------------------------------- */
/**
 * @brief   Displayを自由に切り替えてよいスクリプト。動作確認用。
 */
public class LedDisplayJig : MonoBehaviour
{
    [SerializeField] GameObject[] ledTestObjects;

    void Update()
    {
        // Key 0 is checked first, so if both keys go down in one frame only deactivation runs.
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            for (int i = 0; i < ledTestObjects.Length; i++)
            {
                ledTestObjects[i].SetActive(false);
            }
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            for (int i = 0; i < ledTestObjects.Length; i++)
            {
                ledTestObjects[i].SetActive(true);
            }
        }
    }
}
