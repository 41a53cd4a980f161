/*
 * Adapts a ChasePlayer to the pet owner and state observer interfaces. Subscriptions to position
 * updates, jump and big jump starts, warps, dash start, role changes, down, spawn and battle
 * readiness are passed straight to the player's own events, so handlers attach to the player
 * itself. The other events accept add and remove but drop the handler. The model transform is read
 * from the player's active model on every call.
 */
using System;
using UnityEngine;
using ChaseGame;

internal class ChasePetOwner : IChasePetOwner, IChasePlayerStateObserver
{
    private ChasePlayer owner;

    public ChasePetOwner(ChasePlayer player)
    {
        owner = player;
    }

    /// <summary>
    /// Adding or removing here changes the player's own invocation list, so a handler must be
    /// removed with the same delegate it was added with.
    /// </summary>
    event Action IChasePlayerStateObserver.OnUpdatePos { add { owner.OnUpdatePos += value; } remove { owner.OnUpdatePos -= value; } }
    event Action IChasePlayerStateObserver.OnBeginJump { add { owner.OnBeginJump += value; } remove { owner.OnBeginJump -= value; } }
    /// <summary>
    /// Empty accessors discard the handler, so it is never invoked.
    /// </summary>
    event Action IChasePlayerStateObserver.OnEndJump { add { } remove { } }
    event Action IChasePlayerStateObserver.OnBeginBigJump { add { owner.OnBeginBigJump += value; } remove { owner.OnBeginBigJump -= value; } }
    event Action IChasePlayerStateObserver.OnEndBigJump { add { } remove { } }
    event Action IChasePlayerStateObserver.OnWarpPosition { add { owner.OnWarpPosition += value; } remove { owner.OnWarpPosition -= value; } }
    event Action IChasePlayerStateObserver.OnBeginSliding { add { } remove { } }
    event Action IChasePlayerStateObserver.OnEndSliding { add { } remove { } }
    event Action IChasePlayerStateObserver.OnAttack { add { } remove { } }
    event Action IChasePlayerStateObserver.OnBeginCharge { add { } remove { } }
    event Action IChasePlayerStateObserver.OnEndCharge { add { } remove { } }
    event Action<SkillDataParam> IChasePlayerStateObserver.OnTriggerSkill { add { } remove { } }
    event Action IChasePlayerStateObserver.OnBeginDash { add { owner.OnBeginDash += value; } remove { owner.OnBeginDash -= value; } }
    event Action IChasePlayerStateObserver.OnEndDash { add { } remove { } }

    event Action<GameConstants.Role> IChasePlayerStateObserver.OnChangeRole { add { owner.OnChangeRole += value; } remove { owner.OnChangeRole -= value; } }
    event Action<bool> IChasePlayerStateObserver.OnDown { add { owner.OnDown += value; } remove { owner.OnDown -= value; } }
    event Action IChasePlayerStateObserver.OnSpawn { add { owner.OnSpawn += value; } remove { owner.OnSpawn -= value; } }
    event Action IChasePlayerStateObserver.OnReadyBattle { add { owner.OnReadyBattle += value; } remove { owner.OnReadyBattle -= value; } }

    /// <summary>
    /// Returns null when the player has no active model.
    /// </summary>
    Transform IChasePetOwner.ModelTransform() { return owner.ActiveModel?.transform; }
}
