using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    /// <summary>
    /// Draws a non-negative integer with one Image per digit, m_digits[0] being the ones place and
    /// m_numberSprites[d] the sprite of digit d. Digits above the highest one in use are hidden unless
    /// m_zeroFill is set; digits beyond m_digits are not shown.
    /// </summary>
    public class SpriteNumberRenderer : MonoBehaviour
    {
        [SerializeField] private Sprite[] m_numberSprites = new Sprite[10];
        [SerializeField] private Image[] m_digits = new Image[0];
        [SerializeField] private bool m_zeroFill;

        private int m_number;

        public int Number
        {
            get { return m_number; }
            set
            {
                m_number = value;
                Redraw();
            }
        }

        private void Redraw()
        {
            int rest = Mathf.Max(0, m_number);
            for (int i = 0; i < m_digits.Length; i++)
            {
                if (m_digits[i] == null) { rest /= 10; continue; }
                bool show = i == 0 || rest > 0 || m_zeroFill;
                m_digits[i].enabled = show;
                if (show && rest % 10 < m_numberSprites.Length)
                {
                    m_digits[i].sprite = m_numberSprites[rest % 10];
                }
                rest /= 10;
            }
        }
    }
}
