/*
 * Bundles the settings for one run of an LED animation with the function that draws it.
 * AnimationParamPack holds the colour, start frame, frames per step, frame counter, draw mode and
 * two integer parameters. AnimationSet pairs a pack with a Func that takes the pack and returns a
 * bool, the same shape as the TapeLedBarBase drawing methods. Because both are structs,
 * IncrementCurrentFrame advances only the copy it is called on.
 */
using System;
using UnityEngine;

namespace ChaseGame.System
{
    public struct AnimationParamPack
    {
        public Color32 color;
        public int startFrame;
        public float waitNextStateFrame;
        public int currentFrame;

        public TapeLedBase.SetType drawType;
        public int param1;
        public int param2;
        public bool loop;

        public AnimationParamPack(Color32 setColor, int start, float next,
            int param_1, int param_2, TapeLedBase.SetType dType = TapeLedBase.SetType.Or, bool loopFlag = false)
        {
            color = setColor;
            startFrame = start;
            waitNextStateFrame = next;
            currentFrame = 0;
            drawType = dType;
            param1 = param_1;
            param2 = param_2;
            loop = loopFlag;
        }

        /// <summary>
        /// Short form: starts at frame 0, one step per frame, param1 = param2 = 3, Or drawing and
        /// no loop.
        /// </summary>
        public AnimationParamPack(Color32 setcolor)
        {
            color = setcolor;
            startFrame = 0;
            waitNextStateFrame = 1;
            currentFrame = 0;
            param1 = 3;
            param2 = 3;
            drawType = TapeLedBase.SetType.Or;
            loop = false;
        }
        public void IncrementCurrentFrame()
        {
            currentFrame++;
        }
    }
    public struct AnimationSet
    {
        public AnimationParamPack pack;
        public Func<AnimationParamPack, bool> action;
        public AnimationSet(AnimationParamPack setPack, Func<AnimationParamPack, bool> setAction)
        {
            pack = setPack;
            action = setAction;
        }
    }
}
