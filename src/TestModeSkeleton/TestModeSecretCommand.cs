/*
 * Recognizes a timed sequence on the Test key: a first press after at least three idle seconds,
 * then two more presses within one second of the first, with the last of them held for over two
 * seconds. Once the sequence is complete, Success stays true and Update does nothing until Restart
 * clears it.
 */
using UnityEngine;

namespace TestModeSkeleton
{
    public class TestModeSecretCommand : MonoBehaviour
    {
        private int phase = 0;
        private float timer = 0.0f;

        public bool Success { get; private set; }

        protected virtual bool IsTrigger() => SingletonBehaviour<TestModeInput>.Instance.IsTrigger(TestModeInput.Key.Test);
        protected virtual bool IsPress() => SingletonBehaviour<TestModeInput>.Instance.IsPress(TestModeInput.Key.Test);
        protected virtual float GetPressSec() => SingletonBehaviour<TestModeInput>.Instance.GetPressSec(TestModeInput.Key.Test);

        private void Start()
        {
            // Starting the idle timer at 2 seconds means only one idle second is needed right
            // after start, instead of three.
            this.Restart(2.0f);
        }

        public void Restart(float initTimer = 0.0f)
        {
            this.Success = false;
            this.phase = 0;
            this.timer = initTimer;
        }

        private void Update()
        {
            if (this.Success)
            {
                return;
            }

            const float time1 = 3.0f;
            const float time2 = 1.0f;
            const float time3 = 2.0f;

            if (this.phase == 0)
            {
                this.timer += Time.deltaTime;
                if (this.timer >= time1)
                {
                    if (this.IsTrigger())
                    {
                        this.phase++;
                        this.timer = 0.0f;
                    }
                }
                else
                {
                    // A press during the idle wait starts the three-second count again.
                    if (this.IsTrigger())
                    {
                        this.timer = 0.0f;
                    }
                }
            }
            else if (this.phase < 3)
            {
                this.timer += Time.deltaTime;
                // The timer is not reset on the second press, so both follow-up presses must come
                // within one second of the first. After that second the sequence starts over.
                if (this.timer < time2)
                {
                    if (this.IsTrigger())
                    {
                        this.phase++;
                    }
                }
                else
                {
                    this.phase = 0;
                    this.timer = 0.0f;
                }
            }
            else if (this.phase == 3)
            {
                if (this.IsPress())
                {
                    // The press that reached phase 3 must still be held. Releasing it before
                    // GetPressSec passes 2 seconds resets the sequence.
                    if (GetPressSec() > time3)
                    {
                        this.Success = true;
                        this.phase = 0;
                        this.timer = 0.0f;
                    }
                }
                else
                {
                    this.phase = 0;
                    this.timer = 0.0f;
                }
            }
        }
    }
}
