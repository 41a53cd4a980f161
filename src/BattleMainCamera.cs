/*
 * Caches the Camera on the child named Main Camera while enabled and drops it when disabled.
 */
using UnityEngine;

public class BattleMainCamera : MonoBehaviour
{
    // 絶対にメインカメラが必要です!!
    public Camera mainCamera { get; protected set; }

    /// <summary>
    /// 初期化
    /// </summary>
    void OnEnable()
    {
        mainCamera = transform.Find("Main Camera").GetComponent<Camera>();
    }

    void OnDisable()
    {
        this.mainCamera = null;
    }
}
