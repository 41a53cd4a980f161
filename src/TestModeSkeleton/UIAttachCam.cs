/*
 * Points the Canvas on the same GameObject at a named camera, also in the editor. OnEnable looks
 * up the camera whose name GetCameraName gives for cameraKind, switches the canvas to Screen Space
 * - Camera and assigns it; OnDisable clears the assignment. If the canvas or the camera is
 * missing, a message is logged and nothing changes.
 */
using System;
using CYNEBEX;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    /// <summary>
    /// Also runs in edit mode, so the canvas is attached to its camera while editing the scene.
    /// </summary>
    [ExecuteInEditMode]
    public class UIAttachCam : MonoBehaviour
    {
        public CameraKind cameraKind = CameraKind.UI;

        private void OnEnable()
        {
            Canvas canvas = gameObject.GetComponent<Canvas>();

            if (canvas == null)
            {
                CYNEBEX.Logger.Log("Canvas not found [" + gameObject.name + "]");
                return;
            }

            Camera camera = null;

            string kind = GetCameraName(cameraKind);

            //カメラ検索
            Camera[] all_camera = GameObject.FindObjectsOfType<Camera>();

            // The first camera whose name equals the requested one wins; other cameras with that
            // name are ignored.
            for (int no = 0; no < all_camera.Length; ++no)
            {
                if (all_camera[no].name.CompareTo(kind) == 0)
                {
                    camera = all_camera[no];
                    break;
                }
            }

            if (camera == null)
            {
                CYNEBEX.Logger.Log(kind + " not found");
                return;
            }

            canvas.renderMode = RenderMode.ScreenSpaceCamera;    //必ずこの順序で
            canvas.worldCamera = camera;
        }

        private void OnDisable()
        {
            Canvas canvas = gameObject.GetComponent<Canvas>();
            if (canvas != null)
            {
                // Only the camera reference is cleared; the render mode stays Screen Space -
                // Camera.
                canvas.worldCamera = null;
            }
        }

        /// <summary>
        /// カメラの種類を取得する
        /// </summary>
        /// <param name="cameraKind"></param>
        /// <returns></returns>
        public static String GetCameraName(CameraKind cameraKind)
        {
            switch (cameraKind)
            {
                case CameraKind.UI:
                    return "UICamera";
                case CameraKind.UISub:
                    return "UICameraSub";
                default:
                    // An unknown kind is logged as an error and an empty name is returned.
                    CYNEBEX.Logger.LogError("未知のカメラ種類" + cameraKind.ToString());
                    return "";
            }
        }

        public enum CameraKind
        {
            UI,
            UISub,
        }
    }
}
