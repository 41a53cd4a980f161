/*
 * Applies a skill to the activator's nearest opponent. On Activate it picks the closest unit from
 * another team, calls ActivateUniqueSkill003 on that unit's player with the activator's entry
 * number, raises OnJiangshilized and queues (actor, target). Deactivate takes the first queued
 * pair for that actor and calls ActivateUniqueSkill003(-1, false) on its target; Down removes
 * every pair for a target and resets it in the same way. OnJiangshilize fires for the activator on
 * both calls. A debug toggle swaps target selection for every unit on the activator's own team and
 * queues nothing.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;


/// <summary>君も決死圏へのデータストア</summary>
public class SkillDataStoreJiangshilize : System.IDisposable
{
    /// <summary>ゲームメインデータストア</summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>効果を解除するエントリーナンバーのキュー</summary>
    List<(int actEntryNumber, int target)> deactivateEntryNumberQueue;

    /// <summary>デバッグ機能味方チェンジ</summary>
    bool isDebugChangeTargetTeam;

    /// <summary>コンストラクター</summary>
    public SkillDataStoreJiangshilize(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        // Holds (activator, target) pairs and stays empty until the first Activate that finds a
        // target.
        deactivateEntryNumberQueue = new List<(int actEntryNumber, int target)>();
    }

    /// <summary>ゲームオブジェクト開放</summary>
    public void Dispose()
    {
        gameMainDataStores = null;
    }

    // EventHandler
    public Action<int, bool> OnJiangshilize { get; set; }
    public Action<int, bool> OnJiangshilized { get; set; }

    /// <summary>コア発動開始</summary>
    /// <param name="actEntryNumber">プレイヤーのENTRY_NUMBER</param>
    public void Activate(int actEntryNumber, Action<int> onSuffer)
    {
        Debug.Log($"{GetType()} 発動者{actEntryNumber} active");
        changeActive(actEntryNumber, true, onSuffer);
    }

    /// <summary>コア発動終了</summary>
    /// <param name="actEntryNumber">プレイヤーのENTRY_NUMBER</param>
    public void Deactivate(int actEntryNumber)
    {
        Debug.Log($"{GetType()} 発動者{actEntryNumber} deactive");
        changeActive(actEntryNumber, false, null);
    }

    /// <summary>指定対象がダウンした</summary>
    public void Down(int targetEntryNumber)
    {
        // The unit is found by entry number, not by array index.
        var player = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x.EntryNumber == targetEntryNumber);
        deactivateEntryNumberQueue.RemoveAll(_item => _item.target == targetEntryNumber);
        // Unlike Deactivate, Down also raises OnJiangshilized with false.
        player.Player.ActivateUniqueSkill003(-1, false);
        OnJiangshilized?.Invoke(player.EntryNumber, false);
    }

    public void DebugToggleTargetteam()
    {
        // Each call switches changeActive between nearest-enemy targeting and same-team targeting.
        isDebugChangeTargetTeam = !isDebugChangeTargetTeam;
    }

    /// <summary>コア発動・終了共通処理</summary>
    void changeActive(int actEntryNumber, bool isActive, Action<int> onSuffer)
    {
        var unitRoot = gameMainDataStores.BattlePlayerUnitRoot;

        // Raised for the activator on both start and end, before any target is chosen.
        OnJiangshilize?.Invoke(actEntryNumber, isActive);

        // 発動者のユニット
        IBattlePlayerUnit activeUnit = unitRoot.BattlePlayerUnits[actEntryNumber];
        // The flag is read on every call, so toggling it between an Activate and its Deactivate
        // sends the two calls down different branches.
        if (!isDebugChangeTargetTeam)
        {
            if (isActive)
            {
                float minSquareDistance = float.MaxValue;
                IBattlePlayerUnit playerUnit = null;

                foreach (var item in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
                {

                    if (item == activeUnit)
                        continue;

                    // 敵のうち一番近い奴でー☆
                    if (item.TeamMember.Team == activeUnit.TeamMember.Team)
                        continue;
                    // Squared distance keeps the order of true distances; the first unit at the
                    // smallest distance wins. No unit is skipped for IsMetamorphKeyPower here.
                    float _squareDistance = Vector3.SqrMagnitude(activeUnit.Rigidbody.position - item.Rigidbody.position);
                    if (_squareDistance < minSquareDistance)
                    {
                        playerUnit = item;
                        minSquareDistance = _squareDistance;
                    }
                }
                // With no opponent found, nothing is applied, queued or passed to onSuffer.
                if (playerUnit != null)
                {
                    var id = playerUnit.EntryNumber;
                    playerUnit.Player.ActivateUniqueSkill003(actEntryNumber, isActive);
                    OnJiangshilized?.Invoke(playerUnit.EntryNumber, isActive);
                    // Targets are queued in activation order with their actor; each Deactivate
                    // releases the oldest target of that actor.
                    deactivateEntryNumberQueue.Add((actEntryNumber, id));

                    onSuffer?.Invoke(playerUnit.EntryNumber);
                }
            }
            else
            {
                // If this actor has no queued pair, nothing more happens; OnJiangshilized is never
                // raised on this path.
                int index = deactivateEntryNumberQueue.FindIndex(_item => _item.actEntryNumber == actEntryNumber);
                if (0 <= index)
                {
                    int i = deactivateEntryNumberQueue[index].target;
                    deactivateEntryNumberQueue.RemoveAt(index);
                    // The target is looked up through BattlePlayerUnit(i) and given -1 as its
                    // actor, as in Down.
                    gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(i).Player.ActivateUniqueSkill003(-1, isActive);
                }
            }
        }
        else
        {
            // 敵も味方も対象にする
            foreach (var item in unitRoot.BattlePlayerUnits)
            {
                // Team equality also matches the activator itself. Each matched unit gets the
                // skill, the event and onSuffer, and no pair is queued.
                if (activeUnit.TeamMember.Team == item.TeamMember.Team)
                {
                    item.Player.ActivateUniqueSkill003(actEntryNumber, isActive);
                    OnJiangshilized?.Invoke(item.EntryNumber, isActive);

                    onSuffer?.Invoke(item.EntryNumber);
                }
            }
        }
    }
}
