/*
 * Connects the player skill flow to the shared synced stage store MiyomiChokureiDataStore. The
 * constructor initializes that store and subscribes to its activate and deactivate events, which
 * this class re-raises through its own events. Activate works out the acting player's team and a
 * target list and passes them, with the skill level, to the store. Dispose unsubscribes and clears
 * the store reference, after which every other method fails.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillDataStoreMiyomiChokurei : IDisposable
{
    private IGameMainDataStores gameMainDataStores;

    public event Action<Collider, int, int> OnSkillActivate;
    public event Action<Collider> OnSkillDeactivate;

    /// <summary>
    /// Debug switch flipped by DebugToggleTargetteam; when it is set, the targets are the actor's
    /// own team instead of its opponents.
    /// </summary>
    bool isDebugChangeTargetTeam;

    public SkillDataStoreMiyomiChokurei(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;

        gameMainDataStores.SyncStageObjects.MiyomiChokureiDataStore.Init(iGMDS);

        gameMainDataStores.SyncStageObjects.MiyomiChokureiDataStore.OnSkillActivate += onSkillActivate;
        gameMainDataStores.SyncStageObjects.MiyomiChokureiDataStore.OnSkillDeactivate += onSkillDeactivate;
    }

    public void Dispose()
    {
        gameMainDataStores.SyncStageObjects.MiyomiChokureiDataStore.OnSkillDeactivate -= onSkillDeactivate;
        gameMainDataStores.SyncStageObjects.MiyomiChokureiDataStore.OnSkillActivate -= onSkillActivate;

        gameMainDataStores = null;
    }

    /// <summary>
    /// entryNumber indexes BattlePlayerUnits directly, so it must be a valid index there.
    /// </summary>
    public void Activate(int entryNumber, IPlayerSkill playerSkill, bool isServer)
    {

        IBattlePlayerUnit player = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];
        List<int> targetList = GetTargetList(entryNumber);
        gameMainDataStores.SyncStageObjects.MiyomiChokureiDataStore.Activate(entryNumber, playerSkill.SkillLevel, player.TeamMember.Team, targetList);
    }

    public void Down(int entryNumber)
    {
        gameMainDataStores.SyncStageObjects.MiyomiChokureiDataStore.Down(entryNumber);
    }

    public void RoleChange()
    {
        gameMainDataStores.SyncStageObjects.MiyomiChokureiDataStore.RoleChange();
    }

    /// <summary>
    /// For example, with units A1 (the actor), A2, B1 and B2, the normal list is B1, B2; with the
    /// debug switch on it is A1, A2, which includes the actor.
    /// </summary>
    List<int> GetTargetList(int actEntryNumber)
    {
        var list = new List<int>();
        IBattlePlayerUnitRoot battlePlayerUnitRoot = gameMainDataStores.BattlePlayerUnitRoot;
        IBattlePlayerUnit player = battlePlayerUnitRoot.BattlePlayerUnits[actEntryNumber];

        if (!isDebugChangeTargetTeam)
        {
            foreach (var t in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
            {
                if (t != player && t.TeamMember.Team != player.TeamMember.Team)
                {
                    list.Add(t.EntryNumber);
                }
            }
        }
        else
        {
            foreach (var unit in battlePlayerUnitRoot.BattlePlayerUnits)
            {
                if (player.TeamMember.Team == unit.TeamMember.Team)
                {
                    list.Add(unit.EntryNumber);
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Forwards the store's event through CallbackUtil.InvokeSafety with the same collider, entry
    /// number and level.
    /// </summary>
    void onSkillActivate(Collider col, int actEntryNUmber, int lv)
    {
        CallbackUtil.InvokeSafety(this.OnSkillActivate, col, actEntryNUmber, lv);
    }
    void onSkillDeactivate(Collider col)
    {
        CallbackUtil.InvokeSafety(this.OnSkillDeactivate, col);
    }

    public void DebugToggleTargetteam()
    {
        isDebugChangeTargetTeam = !isDebugChangeTargetTeam;
    }

}
