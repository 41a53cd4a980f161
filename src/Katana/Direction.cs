/*
 * Axis of movement; Vertical is zero and Horizontal is one.
 */
using UnityEngine;

namespace Katana
{
    /// <summary>
    /// 動作方向
    /// </summary>
    public enum Direction
    {
        Vertical = 0,
        Horizontal
    }
}
