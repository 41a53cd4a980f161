/*
 * Shows a key count as two rows of objects, with big keys for each full five and small keys for
 * the remainder. The display is only refreshed when the object is enabled.
 */
using UnityEngine;

public class KeyPowerModel : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_ObjSmallKeys;

    [SerializeField]
    private GameObject[] m_ObjBigKeys;

    private int m_Power;
    /// <summary>
    /// Setting power while the object is enabled does not change the display until the next enable.
    /// </summary>
    public int power { get { return m_Power; } set { m_Power = value; } }

    void OnEnable()
    {
        UpdateModel();
    }

    void UpdateModel()
    {
        int iPower = Mathf.CeilToInt(power);

        // For example, a power of 13 turns on 3 small keys and 2 big keys. The small array needs
        // at least 4 entries, and the big array needs one per 5 of power, or indexing fails.
        int smallOn = iPower % 5;
        for (int i = 0; i < smallOn; i++)
        {
            // Objects are toggled only when their state differs, which avoids redundant SetActive
            // calls.
            if (!m_ObjSmallKeys[i].activeSelf)
            {
                m_ObjSmallKeys[i].SetActive(true);
            }
        }
        for (int i = smallOn; i < m_ObjSmallKeys.Length; i++)
        {
            if (m_ObjSmallKeys[i].activeSelf)
            {
                m_ObjSmallKeys[i].SetActive(false);
            }
        }

        int bigOn = iPower / 5;
        for (int i = 0; i < bigOn; i++)
        {
            if (!m_ObjBigKeys[i].activeSelf)
            {
                m_ObjBigKeys[i].SetActive(true);
            }
        }
        for (int i = bigOn; i < m_ObjBigKeys.Length; i++)
        {
            if (m_ObjBigKeys[i].activeSelf)
            {
                m_ObjBigKeys[i].SetActive(false);
            }
        }
    }
}
