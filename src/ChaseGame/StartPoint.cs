/*
 * A start marker that disappears after a player has stood on it for five seconds once the battle
 * has begun. Assigning GameMainPhaseStore subscribes to phase changes. The first change into
 * Normal, OverTime or SuddenDeath sets isBattleStarted and drops the store. Leaving the trigger
 * resets the timer, hides the marker and shows it again two seconds later.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;
namespace ChaseGame
{
    public class StartPoint : MonoBehaviour, IStartPoint
    {
        public IGameMainPhaseStore GameMainPhaseStore
        {
            private get { return this.gameMainPhaseStore; }
            set
            {
                this.gameMainPhaseStore = value;
                // The assigned store must not be null, because its OnChange is subscribed at once.
                this.gameMainPhaseStore.OnChange += this.onChangePhase;
            }
        }
        private IGameMainPhaseStore gameMainPhaseStore;
        
        public int StartPointID { get; private set; }
        float m_disappearTime = DEFAULT_DISAPPEAR_TIME;
        GameObject startPointBase;

        const float DEFAULT_DISAPPEAR_TIME = 5.0f;

        /// <summary>
        /// True while a player's stay has moved the timer off its 5.0 default, until an exit resets
        /// it.
        /// </summary>
        public bool IsUsed => (m_disappearTime != DEFAULT_DISAPPEAR_TIME);

        GameObject startPoint
        {
            get
            {
                if (startPointBase == null)
                {
                    // The child named Cube is the visible marker; if that child is missing, this
                    // throws.
                    startPointBase = transform.Find("Cube").gameObject;
                }
                return startPointBase;
            }
        }


        bool isBattleStarted;

        void OnDisable()
        {
            if(this.gameMainPhaseStore != null)
            {
                this.gameMainPhaseStore.OnChange -= this.onChangePhase;
            }
        }

        void onChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
        {
            switch (toP)
            {
                case GameMainPhaseDefine.Phase.Normal:
                case GameMainPhaseDefine.Phase.OverTime:
                case GameMainPhaseDefine.Phase.SuddenDeath:
                {
                    this.isBattleStarted = true;
                    this.gameMainPhaseStore.OnChange -= this.onChangePhase;
                    // Clearing the field also stops OnDisable from unsubscribing a second time.
                    this.gameMainPhaseStore = null;
                    break;
                }
            }
        }


        public void Init()
        {
            startPointBase = transform.Find("Cube").gameObject;
        }


        private void hidden(bool hidden)
        {
            startPoint.SetActive(!hidden);
        }

        void OnTriggerStay(Collider other)
        {
            if (other.tag != "Player")
            {
                return;
            }

            if (this.isBattleStarted == false)
            {
                return;
            }

            // OnTriggerStay runs each physics step for every overlapping collider, so two players
            // drain the timer twice as fast. With a 0.02 second step, one player needs about 250
            // steps.
            m_disappearTime -= Time.deltaTime;

            if (m_disappearTime < 0.0f)
            {
                m_disappearTime = 0.0f;

                hidden(true);
            }
        }


        void OnTriggerExit(Collider other)
        {
            if (other.tag != "Player")
            {
                return;
            }
            m_disappearTime = DEFAULT_DISAPPEAR_TIME;
            // Exit hides the marker even before the battle starts, and the coroutine brings it
            // back after two seconds.
            this.hidden(true);
            this.StartCoroutine(this.OnPlayerExitCoroutine());
        }

        IEnumerator OnPlayerExitCoroutine()
        {
            yield return new WaitForSeconds(2.0f);

            this.hidden(false);
        }
    }
}
