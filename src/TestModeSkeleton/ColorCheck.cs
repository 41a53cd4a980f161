/*
 * Turns each Image under the color fields into a one-texel sprite of a shared 1024x1
 * point-filtered texture, giving stepped color bars whose channels follow each image's original
 * color. After the texture is uploaded, the coroutine waits for the exit input and leaves. The
 * texture is destroyed with the component.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    /// <summary>
    /// カラーチェック
    /// </summary>
    public class ColorCheck : TestModeBase
    {
        /// <summary>
        /// カラーフィールド
        /// </summary>
        [SerializeField, Tooltip("カラーフィールド")]
        Transform[] colorField;

        /// <summary>
        /// テクスチャ
        /// </summary>
        Texture2D m_Tex;

        /// <summary>
        /// タイトル名を返します
        /// </summary>
        /// <value>タイトル名</value>
        protected override string TitleName { get { return "<l>COLOR CHECK</l>"; } }

        private IEnumerator Start()
        {
            help.Set(TestModeHelp.HelpType.Exit);

            // カラーバー用テクスチャ作成
            m_Tex = new Texture2D(1024, 1);
            m_Tex.filterMode = FilterMode.Point;

            int x = 0;

            // x counts images across all fields, so each image owns one texture column and at most
            // 1024 fit. c restarts for each group, so brightness climbs from 0 within every bar.
            foreach (var row in colorField)
            {
                foreach (var o in row)
                {
                    int c = 0;

                    foreach (var v in (Transform)o)
                    {
                        var image = ((Transform)v).GetComponent<Image>();
                        if (image == null) continue;

                        // Expands the 5-bit step c to 8 bits by copying its top bits into the low
                        // three: c=1 gives 8, c=16 gives 132, and c=31 gives 255. From c=32 the
                        // value wraps back to 0.
                        byte t = (byte)(((c << 3) & 0xf8) | ((c >> 2) & 7));
                        // A channel gets t only where the image's own color had that channel above
                        // zero, so the image color acts as a channel mask.
                        m_Tex.SetPixel(x, 0, new Color32(
                            (image.color.r > 0f) ? t : (byte)0,
                            (image.color.g > 0f) ? t : (byte)0,
                            (image.color.b > 0f) ? t : (byte)0, 255));

                        image.sprite = Sprite.Create(m_Tex, new Rect(x, 0, 1, 1), new Vector2(0, 0));
                        // White tint, so the sprite texel shows unchanged.
                        image.color = new Color32(255, 255, 255, 255);

                        c++;
                        x++;
                    }
                }
            }

            // SetPixel changes are uploaded only here, after every column is written. The sprites
            // created above show the result once it is applied.
            m_Tex.Apply();

            yield return new WaitUntil(() => { return TestModeInput.Instance.IsMenuExit(); });

            Exit();
        }

        private void OnDestroy()
        {
            base.OnDestroy();

            Destroy(m_Tex);
        }
    }
}
