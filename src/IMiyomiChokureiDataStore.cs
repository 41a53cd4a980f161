/*
 * Skill store whose events carry a downed character's collider, with the actor and level on
 * activation; Activate targets a list of entry numbers.
 */
using UnityEngine;
using ChaseGame;
using System;
using System.Collections.Generic;

public interface IMiyomiChokureiDataStore
{
    event Action<Collider/*DownCharaCollider*/, int/*ActorId*/, int/*skillLevel*/> OnSkillActivate;
    event Action<Collider/*DownCharaCollider*/> OnSkillDeactivate;
    void Init(IGameMainDataStores iGMDS);
    void Activate(int entryNumber, int skillLevel, BattleTeamDefs.EntryTeam team, List<int> targetList);
    void Down(int entryNumber);
    void RoleChange();
}
