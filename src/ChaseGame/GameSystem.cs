/*
 * Runs the game's startup setup through Unity before the first scene loads, and can write a
 * diagnostic report of every detected display to the Unity log.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text;

namespace ChaseGame {
    /// <summary>
    /// ゲーム起動時の初期設定を行う
    /// </summary>
    public class GameSystem
    {
		/// <summary>
		/// システム初期化
		/// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Init() {
            // Unity calls Init once, because of the BeforeSceneLoad attribute, before the first
            // scene is loaded; the setup work itself is handed to GameSystemInitializer.
            GameSystemInitializer.Setup();
        }

        static void DumpDisplayInfo()
        {
            // All lines go into one StringBuilder so the whole report lands in a single log entry
            // rather than one entry per property.
            StringBuilder sb = new StringBuilder();
            // The display count comes first, then one indented block of properties per display
            // index, starting at 0.
            sb.AppendLine(string.Format("Display.displays.Length:{0}", Display.displays.Length));
            for (int i = 0; i < Display.displays.Length; i++)
            {
                Display display = Display.displays[i];
                sb.AppendLine(string.Format("display {0}", i));
                sb.AppendLine(string.Format("    requiresSrgbBlitToBackbuffer : {0}", display.requiresSrgbBlitToBackbuffer));
                sb.AppendLine(string.Format("    requiresBlitToBackbuffer : {0}", display.requiresBlitToBackbuffer));
                sb.AppendLine(string.Format("    active : {0}", display.active));
                sb.AppendLine(string.Format("    systemHeight : {0}", display.systemHeight));
                sb.AppendLine(string.Format("    systemWidth : {0}", display.systemWidth));
                sb.AppendLine(string.Format("    renderingWidth : {0}", display.renderingWidth));
                sb.AppendLine(string.Format("    renderingHeight : {0}", display.renderingHeight));
            }
            // Fully qualified because System.Diagnostics is also imported and declares its own
            // Debug class, which would make a bare Debug ambiguous.
            UnityEngine.Debug.Log(sb.ToString());
        }
    }
}
