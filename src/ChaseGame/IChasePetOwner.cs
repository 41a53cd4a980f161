/*
 * Player state events plus the model transform, for objects attached as pets.
 */
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// プレイヤーにつけられるペット的な連携物向けインターフェイス群
    /// </summary>

    public interface IChasePetOwner : IChasePlayerStateObserver
    {
        Transform ModelTransform();
    }
}
