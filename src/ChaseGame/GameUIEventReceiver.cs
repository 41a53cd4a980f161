/*
 * Fans one game UI event source out to every IUIReceiver found under the main canvas, and unhooks
 * them all when this component is disabled. SetEvent captures the receiver list and OnDisable
 * reuses it, so exactly the receivers that were hooked get unhooked.
 */
using UnityEngine;

namespace ChaseGame
{
    public class GameUIEventReceiver : MonoBehaviour
    {
        private IGameUIEvent gameuiEvent;
        [SerializeField]
        private Transform MainCanvas;
        private IUIReceiver[] receivers;

        public void SetEvent(IGameUIEvent e)
        {
            Debug.Log($"{this.GetType()} SetEvent({e})");

            this.gameuiEvent = e;
            // GetComponentsInChildren without includeInactive skips inactive objects, so receivers
            // on hidden UI are not connected.
            this.receivers = this.MainCanvas.GetComponentsInChildren<IUIReceiver>();

            foreach(var r in this.receivers)
            {
                r.SetEvent(e);
                Debug.Log("GameUIEventReceiver.SetEvent Finish " + r.GetType().Name);
            }
        }

        void OnDisable()
        {
            if(this.gameuiEvent != null)
            {
                foreach(var r in this.receivers)
                {
                    r.ResetEvent(this.gameuiEvent);
                    Debug.Log("GameUIEventReceiver.ResetEvent : " + r.GetType().Name);
                }
                // Clearing the source makes a second OnDisable, or one before any SetEvent, do
                // nothing.
                this.gameuiEvent = null;
            }
       }


    }
}
