/*
 * A card-reader tape that sends its buffer to the CardReaderLED output and reports a one-frame
 * animation length.
 */
using UnityEngine;

namespace ChaseGame.System
{
    public class TapeLedCardReader : TapeLedBase
    {
        protected override ByteArrayOutputType OutPutType { get; } = ByteArrayOutputType.CardReaderLED;

        public override int CalcEndFrame(AnimationSet animationSet, LedAnimation type)
        {
            return 1;
        }

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
