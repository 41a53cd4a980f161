/*
 * Polls the online update status every frame and shows a progress panel while an update exists.
 * GetStatus asks the package API whether an update exists, whether it has finished and how far it
 * has got. When the platform instance is inactive, GetStatus returns false, false and 0.
 * UpdateDisplay then hides the panel, or fills the bar and label from the progress. A finished
 * update shows the ready message and turns the frame yellow.
 */
using CYNEBEX;
using System;
using UnityEngine;
using TestModeSkeleton.TestModeExtensions;

namespace TestModeSkeleton
{
    public class TestModeOnlineUpdate : MonoBehaviour
    {
        [SerializeField, Tooltip("本体")]
        private GameObject root = default;

        [SerializeField, Tooltip("外枠")]
        private UnityEngine.UI.Image frame = default;

        [SerializeField, Tooltip("進行パーセンテージ")]
        private UnityEngine.UI.Text progressText = default;

        [SerializeField, Tooltip("進行バー")]
        private UnityEngine.UI.Image progressBar = default;

        [SerializeField, Tooltip("メッセージ")]
        private UnityEngine.UI.Text message = default;
        
        // 毎フレームアクセスしている
        private void Update()
        {
            var (
                bExistUpdate,
                bFinishUpdate,
                updateProgress
            ) = GetStatus();

            UpdateDisplay(bExistUpdate, bFinishUpdate, updateProgress);
        }

        private void UpdateDisplay(
            bool bExistUpdate,
            bool bFinishUpdate,
            int updateProgress
        )
        {

            if (false == bExistUpdate)
            {
                this.root.SetActive(false);
                return;
            }

            this.root.SetActive(true);

            // Progress arrives in thousandths and is clamped to 0..1. For example, 375 becomes
            // 0.375, which the P format shows as about 37.50%, and 1200 is clamped to 1.
            float progress = Mathf.Clamp01(updateProgress / 1000.0f);
            this.progressText.text = $"downloading... {progress:P}";
            this.progressBar.fillAmount = progress;
            if (true == bFinishUpdate)
            {
                this.message.SetLocalizedText("<l>ONLINE UPDATE READY</l>");
                this.frame.color = Color.yellow;
            }
            else
            {
                this.message.SetLocalizedText("<l>ONLINE UPDATE NOW</l>");
                this.frame.color = Color.white;
            }
        }

        private (
            bool bExistUpdate,
            bool bFinishUpdate,
            int updateProgress
        ) 
        GetStatus()
        {
            // EA3アプリケーションでのみ動作
            if (false == CynebexInstance.isActive)
            {
                return (false, false, 0);
            }

            AvsPackage.AvsPackageGetStatus(out var existUpdate, out var finishUpdate, out var updateProgress);
            return (
                Convert.ToBoolean(existUpdate),
                Convert.ToBoolean(finishUpdate),
                updateProgress
            );
        }
    }
}
