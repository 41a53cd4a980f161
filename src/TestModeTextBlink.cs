/*
 * Blinks the attached Text by switching its alpha between 0.6 and 1.0 while started; StopBlink
 * restores full opacity.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// テストモード表記を一定間隔で点滅させる
/// </summary>
[RequireComponent(typeof(Text))]
public class TestModeTextBlink : MonoBehaviour
{
    private Text text;
    [SerializeField] [Tooltip("点滅間隔の秒数")]
    private float blinkIntervalSec = 0.5f;
    private bool isStart = false;

    void Awake()
    {
        text = GetComponent<Text>();
    }

    public void StartBlink()
    {
        isStart = true;
    }

    public void StopBlink()
    {
        // Alpha is restored only while blinking.
        if(isStart)
        {
            Color c = text.color;
            c.a = 1.0f;
            text.color = c;
            isStart = false;
        }
    }
    void Update()
    {
        if(isStart)
        {
            Color c = text.color;
            // Phase repeats every two intervals, so with 0.5 seconds Time.time 0.3 gives alpha 0.6
            // and 0.7 gives 1.0.
            c.a = Time.time % (blinkIntervalSec * 2) < blinkIntervalSec ? 0.6f : 1.0f;
            text.color = c;
        }
    }
}
