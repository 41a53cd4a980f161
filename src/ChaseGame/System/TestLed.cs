/*
 * Mirrors one LED output onto UI images each frame. It pulls m_type's colours from the
 * LedAnimationManager instance and copies as many as both arrays can hold. A frame is skipped when
 * no colours come back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.System
{
    public class TestLed : MonoBehaviour
    {
        LedAnimationManager m_manager;
        [SerializeField]
        ByteArrayOutputType m_type;
        [SerializeField]
        Image[] image;

        // Use this for initialization
        void Start()
        {
            m_manager = LedAnimationManager.Instance;
        }

        // Update is called once per frame
        void Update()
        {
            Color32[] colors = m_manager.GetColorState(m_type);
            if (colors != null)
            {
                for (int i = 0; i < colors.Length && i < image.Length; i++)
                {
                    image[i].color = colors[i];
                }
            }
        }
    }
}
