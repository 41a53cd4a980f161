/*
 * A scoring checkpoint object. Init gives it an ID and resets it to neutral, and SetMode drives an
 * Animator integer to show the neutral, blue or red state. Block hides or shows the whole object,
 * and Point derives a score from the inspector-set ScoreRate. Both callback properties are cleared
 * on destroy, which releases the delegates they hold.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


namespace ChaseGame
{
    public class CheckPoint : MonoBehaviour, ICheckPoint
    {
        public int Point
        {
            get
            {
                // Point is ScoreRate times ten, truncated toward zero: a rate of 1.25 gives 12.5
                // and returns 12, and the default 1.0 returns 10.
                fRate = ScoreRate * 10.0f;
                return (int)fRate;
            }
        }

        public int CheckPointID { get; private set; }

        public Transform GetTransform => transform;
        
        public enum Mode
        {
            Neutral,
            Blue,
            Red,
        }

        [SerializeField] private Animator m_Animator;
        private float fRate;
        [SerializeField] public float ScoreRate=1.0f;
        private Mode m_mode;
        public bool Checked { get; set; }

        public void Init(int checkPointID)
        {
            this.CheckPointID = checkPointID;
            this.Checked = false;
            // m_mode is set to Blue first so that SetMode(Neutral) sees a change and writes color
            // 0 to the Animator. A fresh object already holds Neutral, the enum default, so
            // without this the write would be skipped.
            this.m_mode = Mode.Blue;
            this.SetMode(Mode.Neutral);
        }

        public void SetMode(Mode mode)
        {
            // The Animator is only touched when the mode changes, but the stored mode is updated
            // either way. A value outside the enum throws before m_mode is assigned.
            if (mode != this.m_mode)
            {
                switch (mode)
                {
                    case Mode.Neutral:
                        this.m_Animator.SetInteger("color", 0);
                        break;
                    case Mode.Blue:
                        this.m_Animator.SetInteger("color", 1);
                        break;
                    case Mode.Red:
                        this.m_Animator.SetInteger("color", 2);
                        break;
                    default:
                        throw new ArgumentException();
                }
            }

            this.m_mode = mode;

        }
        int GetColorIndex(Mode mode)
        {
            if(mode==Mode.Blue)
            {
                return 0;
            }
            return 1;
        }

        public void Block(bool isBlock)
        {
            // Blocking deactivates the GameObject, which also stops its colliders and trigger
            // callbacks.
            this.gameObject.SetActive(!isBlock);
        }
        

        public int SetId { get; set; }
        public int CheckerEntryNumber => int.MinValue;

        public void Check(int checkerEntryNumber, bool isEnemy)
        {
        }

        public void Check()
        {
        }

        public void ClientApply(bool isChecked, int checkerEntryNumber, bool isEnemy)
        {
        }


        public void Reset(int attackerEntryNumber)
        {
            // Only the Checked flag is cleared; the displayed mode stays as it is.
            this.Checked = false;
        }

        public Action<ICheckPoint, Collider> OnTriggerEnteredPlayer { get; set; }
        public Action<ICheckPoint> OnChangeCheckPoint { get; set; }


        void OnDestroy()
        {
            this.OnTriggerEnteredPlayer = null;
            this.OnChangeCheckPoint = null;
        }
    }
}
