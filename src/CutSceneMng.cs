/*
 * Exposes whether a cutscene plays, read from a serialized Inspector flag.
 */
using UnityEngine;

/// <summary>
/// バトル中のカットシーン管理。再生中は状況ボイスを止める。
/// </summary>
public class CutSceneMng : MonoBehaviour
{
    [SerializeField]
    private bool m_IsPlaying;

    public bool IsPlaying()
    {
        return m_IsPlaying;
    }
}
