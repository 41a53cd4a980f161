/*
 * Shows a masked user code above a row of digit-entry frames and marks for a number pad. Init
 * registers pointer-down and pointer-up handlers on a button and subscribes to the pad, so each
 * push updates which frame and marks are lit. Holding the button reveals the user code derived
 * from the session's card, and releasing masks it again. OnEnable and OnDisable add and remove the
 * same two trigger entries.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using CYNEBEX;
using ChaseGame.Entry.NumberPad;
using ChaseGame;
using ChaseGame.Entry;

public class DialogManager : MonoBehaviour
{
    public static int DontShow = -1;

    [SerializeField]
    private GameObject[] frames; // 番号入力の枠
    [SerializeField]
    private GameObject[] inputMarks; // 番号入力のマーク

    [SerializeField]
    private TextMeshProUGUI cardText;
    [SerializeField]
    private EventTrigger button;
    private EventTrigger.Entry entryOnButtonDown;
    private EventTrigger.Entry entryOnButtonUp;

    [SerializeField]
    NumberPad m_numberPad = null;

    string userCode;

    void Start()
    {
        Init();
    }

    private void OnEnable()
    {
        // On the first enable the entries are still null because Start has not yet run Init, so
        // this only re-adds them on later enables after OnDisable removed them.
        if (button != null && entryOnButtonDown != null)
        {
            button.triggers.Add(entryOnButtonUp);
            button.triggers.Add(entryOnButtonDown);
        }
    }

    private void OnDisable()
    {
        if (button != null)
        {
            button.triggers.Remove(entryOnButtonDown);
            button.triggers.Remove(entryOnButtonUp);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
    void OnButton(bool isPush)
    {
        if (cardText != null)
        {
            if (isPush == true) // Teachingでは、キーを押したときは、カード番号表示
            {
                string setUserCodeString = CreateUserCodeToString(userCode);
                cardText.text = setUserCodeString;
            }
            else
            {
                // Releasing replaces the code with sixteen asterisks, grouped the same way as the
                // real code.
                string setUserCodeString = CreateUserCodeToString("****************");
                cardText.text = setUserCodeString;
            }
        }
    }

    void SetInputState()
    {
        if (m_numberPad)
        {
            // The frame whose index equals the digit count marks the next slot to fill, and marks
            // below that index stand for digits already entered; with 2 digits, frames[2] and
            // marks 0 and 1 are on, and a count at or past frames.Length lights no frame.
            var count = m_numberPad.GetDigitInputted;

            for (int i = 0; i < frames.Length; i++)
            {
                if (i == count)
                {
                    frames[i].SetActive(true);
                    continue;
                }
                frames[i].SetActive(false);
            }

            for (int i = 0; i < inputMarks.Length; i++)
            {
                if (i < count)
                {
                    inputMarks[i].SetActive(true);
                    continue;
                }
                inputMarks[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Follows the same lighting rule as the parameterless version, with the count supplied by the
    /// caller instead of read from the pad.
    /// </summary>
    public void SetInputState(int digit)
    {
        var count = digit;

        for (int i = 0; i < frames.Length; i++)
        {
            if (i == count)
            {
                frames[i].SetActive(true);
                continue;
            }
            frames[i].SetActive(false);
        }

        for (int i = 0; i < inputMarks.Length; i++)
        {
            if (i < count)
            {
                inputMarks[i].SetActive(true);
                continue;
            }
            inputMarks[i].SetActive(false);
        }
    }

    public void Init()
    {
        //---------
        // ボタンイベントの登録
        //------------
        registerButtonEvent();

        foreach (GameObject frame in frames)
        {
            frame.SetActive(false);
        }
        // Requires at least one frame; the first slot starts highlighted with no marks shown.
        frames[0].SetActive(true);

        foreach (GameObject mark in inputMarks)
        {
            mark.SetActive(false);
        }
        if (m_numberPad != null)
        {
            m_numberPad.SubscribePushButton(SetInputState);
        }

        if (cardText)
        {
            // The builder's capacity is passed as the buffer size for the converted code, which is
            // kept unmasked and shown only while the button is held.
            StringBuilder usercode = new StringBuilder(17);
            Cardnumber.ConvertCardNumberToUserCode(UJKPlaySession.Instance.cardUid.type,
                UJKPlaySession.Instance.cardUid.uid,
                usercode,
                usercode.Capacity);
            this.userCode = usercode.ToString();

            var setUserCodeString = CreateUserCodeToString("****************");
            cardText.text = setUserCodeString;
        }
    }

    /// <summary>
    /// usercodeを数列ごとにスペースを挿入する
    /// </summary>
    /// <param name="usercode">usercode</param>
    /// <returns></returns>
    private string CreateUserCodeToString(string usercode)
    {
        // Each insert index counts the spaces already added, so sixteen characters become four
        // groups of four, as in "**** **** **** ****"; input shorter than twelve characters makes
        // Insert throw.
        return usercode.Insert(4, " ").Insert(9, " ").Insert(14, " ");
    }

    public void SetNumberPadScript(NumberPad numberPad)
    {
        m_numberPad = numberPad;
    }

    private void registerButtonEvent()
    {
        if (button != null)
        {
            entryOnButtonDown = new EventTrigger.Entry();
            entryOnButtonUp = new EventTrigger.Entry();

            entryOnButtonDown.eventID = EventTriggerType.PointerDown;
            entryOnButtonUp.eventID = EventTriggerType.PointerUp;
            // The entries are kept in fields so OnDisable can remove the exact instances that were
            // added.
            entryOnButtonDown.callback.AddListener((data) => OnButton(true));
            entryOnButtonUp.callback.AddListener((data) => OnButton(false));
            button.triggers.Add(entryOnButtonUp);
            button.triggers.Add(entryOnButtonDown);
        }
    }
}
