/*
 * Sources of two-dimensional input: the stick or trackball acceleration.
 */
using UnityEngine;

public enum Vector2InputType
{
    Stick,
    TrackBallAccel,
}
