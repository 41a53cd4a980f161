using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// Start-up settings made before the first scene loads (GameSystem.Init).
    /// </summary>
    public static class GameSystemInitializer
    {
        /// <summary>
        /// Registers the server modules once, switches on every connected display after the main
        /// one (the sub touch screen of SubTouchSystem), starts SubTouchSystem and initialises the
        /// audio once.
        /// </summary>
        public static void Setup()
        {
            JALTEDOR.OblazaXrpcModule.AddModule();
            for (int i = 1; i < Display.displays.Length; i++)
            {
                Display.displays[i].Activate();
            }
            SubTouchSystem.Initialize();
            UJKAudio.Instance.Initialize();
        }
    }
}
