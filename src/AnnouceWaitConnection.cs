/*
 * Shows or hides a display object after a short frame-counted delay. Each new Display or Hide call
 * cancels any delayed change still pending, so rapid calls settle on the last request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnnouceWaitConnection : MonoBehaviour
{
    [SerializeField, Range(0.0f, 0.5f)]
    private float waitDisplaySec = 0.1f;
    [SerializeField, Range(0.0f, 0.5f)]
    private float waitHideSec = 0.1f;

    [SerializeField]
    private GameObject displayObject;

    Coroutine coroutine;

    private void Awake()
    {
    }


    // Start is called before the first frame update
    void Start()
    {
        displayObject.SetActive(false);
    }

    /// <summary>
    /// Calling this while a show is pending restarts its delay. Calling it while a hide is pending
    /// on a visible object cancels the hide and leaves the object shown.
    /// </summary>
    public void Display()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        if (displayObject.activeSelf == false)
        {
            coroutine = StartCoroutine(coDisplay());
        }
    }

    public void Hide()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        if (displayObject.activeSelf == true)
        {
            coroutine = StartCoroutine(coHide());
        }
    }

    private IEnumerator coDisplay()
    {
        float time = 0;
        // The <= test means at least one frame passes even with a zero delay; with 0.1 s and 0.03
        // s frames, time runs 0.03, 0.06, 0.09, 0.12 and the change happens after the fourth
        // frame.
        while (time <= waitDisplaySec)
        {
            time += Time.deltaTime;
            yield return null;
        }
        displayObject.SetActive(true);
        coroutine = null;
    }

    private IEnumerator coHide()
    {
        float time = 0;
        while (time <= waitHideSec)
        {
            time += Time.deltaTime;
            yield return null;
        }
        displayObject.SetActive(false);
        coroutine = null;
    }
}
