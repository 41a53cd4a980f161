/*
 * Runs one state delegate per Update call and times it. Change and SetStep only record requests.
 * The next Update swaps them in, resetting Sec on a new state and StepSec on a new step, then
 * calls the current state and adds Time.deltaTime to both timers.
 */
using UnityEngine;

namespace TestModeSkeleton
{
    public class StateFuncManager
    {
        public const string StartStep = "";

        public delegate void State(StateFuncManager manager, object param);

        public string Step { private set; get; }
        public float Sec { private set; get; }
        public float StepSec { private set; get; }

        public bool IsStart
        {
            get
            {
                // Sec is zero only from the swap until the state's first call returns, so this is
                // true during the first call after a change.
                return Mathf.Approximately(Sec, 0.0f);
            }
        }

        public bool IsStepStart
        {
            get
            {
                return Mathf.Approximately(StepSec, 0.0f);
            }
        }

        static readonly State Idle = (StateFuncManager manager, object param) => { };

        //! カレント
        State current;
        //! リクエスト
        State request;
        string requestStep;

        public StateFuncManager(State state = null)
        {
            current = state;
        }

        public void Update(object param = null)
        {
            // Pending requests are applied before the state runs, so a Change made inside a state
            // takes effect on the next Update.
            if (request != null)
            {
                current = request;
                request = null;
                Sec = 0.0f;
            }

            if (requestStep != null)
            {
                Step = requestStep;
                requestStep = null;
                StepSec = 0.0f;
            }

            if (current != null)
            {
                current(this, param);
                Sec += Time.deltaTime;
                StepSec += Time.deltaTime;
            }
        }

        public void Change(State state, string step = StartStep)
        {
            // A null state is ignored, step included. A state change always sets a step, the empty
            // StartStep by default. A SetStep call on its own leaves Sec running.
            if (state != null)
            {
                request = state;
                SetStep(step);
            }
        }

        public void ChangeIdle()
        {
            Change(Idle);
        }

        public bool IsEqual(State state)
        {
            return (current == state);
        }

        public bool IsIdle()
        {
            // Compares against the shared no-op delegate, so this is true after ChangeIdle or when
            // that delegate was passed in.
            return IsEqual(Idle);
        }

        public void SetStep(string step)
        {
            requestStep = step;
        }
    }
}
