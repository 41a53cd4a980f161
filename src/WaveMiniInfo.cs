/*
 * Fills one row with an operation's index and wait as text and tints its background by the parity
 * of colorIndex.
 */
using CYNEBEX;
using UnityEngine;
using UnityEngine.UI;

/* ------------------------------------------------------------------- */
/**
 * @brief   一つ分のオペレーション情報。
 * @remark  実験用。
 */
public class WaveMiniInfo : MonoBehaviour
{
    /// <summary>
    /// The values index into texts, so at least three Text entries must be assigned.
    /// </summary>
    enum DispParam
    {
        Type = 0,
        Index = 1,
        Wait = 2,
    }

    //各情報の表示に使うTextarea
    [SerializeField] Text[] texts;
    //各情報の背景に用いるColor
    [SerializeField] Image images;

    /* ----------------------------------------------------------------*/
    /**
     * @brief   操作情報の表示を行う
     */
    public void SetInfo( ByteArrayOutputType type, int index, float wait, int colorIndex )
    {
        // type is not read; the Type cell always shows this fixed label.
        string disp = "不明";

        //Typeの表示
        texts[(int)DispParam.Type].text = disp;
        //Indexの文字列化
        texts[(int)DispParam.Index].text = index.ToString();
        //Waitの文字列化。
        texts[(int)DispParam.Wait].text = wait.ToString();
        //色設定は交互に行う
        if (colorIndex % 2 == 0)
        {
            // Even indices get the blue tint; odd ones, including negatives such as -1 whose
            // remainder is -1, fall to the red branch.
            images.color = new Color(0.5f, 0.5f, 1, 1);
        }
        else
        {
            images.color = new Color(1, 0.5f, 0.5f, 1);
        }
    }
}
