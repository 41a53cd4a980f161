/*
 * A Unity component that hides its own GameObject when Start runs.
 */
using UnityEngine;

namespace TestModeSkeleton
{
    /// <summary>
    /// テスト用セーフエリア表示スクリプト
    /// </summary>
    public class TestModeSafeArea : MonoBehaviour
    {
        private void Start()
        {
            // Deactivation also hides any child objects.
            gameObject.SetActive(false);
        }
    }
}
