using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// Start-up settings made before the first scene loads (GameSystem.Init).
    /// </summary>
    public static class GameSystemInitializer
    {
        /// <summary>
        /// Switches on every connected display after the main one, so that the sub touch screen
        /// (SubTouchSystem) shows its window.
        /// </summary>
        public static void Setup()
        {
            JALTEDOR.OblazaXrpcModule.AddModule();
            for (int i = 1; i < Display.displays.Length; i++)
            {
                Display.displays[i].Activate();
            }
            UJKAudio.Instance.Initialize();
        }
    }
}
