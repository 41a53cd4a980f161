/*
 * Tracks a curse skill. Each activation picks the nearest opponent of the activator, skipping
 * teammates and units with IsMetamorphKeyPower. Activations are counted per target, and OnCursed
 * is raised with true on the first one and with false once the count is back at zero. Each
 * activation queues an (aid, target) pair, so a Deactivate with the same aid releases that target.
 * Down drops every queued pair for a target and zeroes its count at once. Each target also keeps a
 * Rate: it is reset to 1 on every curse and lowered by OnLeverGacha as that target's lever count
 * grows.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using UnityEngine;


/// <summary>反転呪縛のデータストア</summary>
public class SkillDataStoreEnki : System.IDisposable
{
    /// <summary>ゲームメインデータストア</summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>呪縛を受けるEntryNumberのキュー</summary>
    List<(int enID, int Item2)> deactivateEntryNumberQueue;

    /// <summary>1人分のデータ</summary>
    ByPlayer[] byPlayers;

    /// <summary>デバッグ用仮モード</summary>
    bool isDebugCurseMe;

    /// <summary>コンストラクター</summary>
    public SkillDataStoreEnki(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        deactivateEntryNumberQueue = new List<(int enID, int Item2)>();
        // One ByPlayer per team member, indexed by entry number, so entry numbers are taken to run
        // from 0 to Members.Length - 1.
        byPlayers = new ByPlayer[gameMainDataStores.BattleTeamStore.Members.Length];
        for (int i = 0; i < byPlayers.Length; i++)
            byPlayers[i] = new ByPlayer(this, i);
    }

    /// <summary>ゲームオブジェクト開放</summary>
    public void Dispose()
    {
        gameMainDataStores = null;
    }

    /// <summary>発動</summary>
    /// <param name="actEntryNumber">発動者</param>
    /// <param name="aid">スキルID</param>
    public void Activate(int actEntryNumber, int aid, Action<int> onSuffer)
    {
        // onSuffer receives the chosen target's entry number and is called only when a target is
        // found.
        changeActive(actEntryNumber, aid, true, onSuffer);
    }

    /// <summary>終了</summary>
    /// <param name="aid">スキルID</param>
    public void Deactivate(int actEntryNumber, int aid)
    {
        changeActive(actEntryNumber, aid, false, null);
    }

    /// <summary>获得数値</summary>
    public void ApplyRate(int entryNumber, float rate)
    {
        // Sets the rate directly; a later OnLeverGacha call or a new curse overwrites it.
        byPlayers[entryNumber].Rate = rate;
    }

    /// <summary>获得数値</summary>
    public float GetRate(int entryNumber)
    {
        // A negative entry number gets the neutral rate 1 instead of indexing the array.
        if (entryNumber < 0)
            return 1f;

        return byPlayers[entryNumber].Rate;
    }

    /// <summary>レバーガチャで削った数を入れる</summary>
    public void OnLeverGacha(int entryNumber, int count)
    {
        var byPlayer = byPlayers[entryNumber];

        // The count builds up across calls and goes back to 0 only when this player is cursed
        // again.
        byPlayer.LeverGachaCount += count;

        // Rate falls linearly with the count and is floored at 0.1 past 60: a count of 30 gives 1
        // - 30/60 = 0.5, 54 gives 0.1, 61 or more gives 0.1. Exactly 60 takes the else branch and
        // is clamped to 0.1.
        if (60 < byPlayer.LeverGachaCount)
        {
            byPlayer.Rate = 0.1f;
        }
        else
        {
            byPlayer.Rate = Mathf.Max(0.1f, 1 - byPlayer.LeverGachaCount / 60f);
        }
    }

    /// <summary>指定対象がダウンした</summary>
    public void Down(int targetEntryNumber)
    {
        // Drops every queued pair for the downed target, so later Deactivate calls with those aids
        // find nothing to release.
        deactivateEntryNumberQueue.RemoveAll(_item => _item.Item2 == targetEntryNumber);
        // Zeroes the activation count in one step, which completes the pending curse task whatever
        // the count was.
        byPlayers[targetEntryNumber].DeactiveComplete();
    }

    /// <summary>デバッグ用仮モード開始</summary>
    public void DebugCurseMeMode()
    {
        // Each call flips the flag, so two calls restore the earlier mode.
        isDebugCurseMe = !isDebugCurseMe;
    }

    /// <summary>
    /// OnCurse gets (actor, active) on every activation and deactivation. OnCursed gets (actor,
    /// target, active) from ByPlayer when a target's curse starts or ends.
    /// </summary>
    public System.Action<int, bool> OnCurse { get; set; }
    public System.Action<int, int, bool> OnCursed { get; set; }

    /// <summary>コア発動・終了共通処理</summary>
    void changeActive(int actEntryNumber, int aid, bool isActive, System.Action<int> onSuffer)
    {
        // Raised before any target is chosen, so it fires even when no target is found.
        OnCurse?.Invoke(actEntryNumber, isActive);

        IBattlePlayerUnit actor = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[actEntryNumber];

        if (isActive)
        {
            // Starts at the largest float so the first eligible unit always wins;
            // sufferEntryNumber stays -1 if no unit qualifies.
            float minSquareDistance = float.MaxValue;
            int sufferEntryNumber = -1;

            foreach (var item in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
            {
                if (!isDebugCurseMe)
                {
                    if (item == actor)
                        continue;

                    if (item.TeamMember.Team == actor.TeamMember.Team)
                        continue;

                    if (item.Player.IsMetamorphKeyPower)
                        continue;

                    // Squared distances keep the same order as true distances without a square
                    // root; on a tie the earlier unit is kept.
                    float _squareDistance = UnityEngine.Vector3.SqrMagnitude(actor.Rigidbody.position - item.Rigidbody.position);
                    if (_squareDistance < minSquareDistance)
                    {
                        sufferEntryNumber = item.EntryNumber;
                        minSquareDistance = _squareDistance;
                    }
                }
            }
            if (0 <= sufferEntryNumber)
            {
                var target = byPlayers[sufferEntryNumber];
                target.Active(actEntryNumber);

                // A fresh curse restarts the rate at full and clears the lever count, even if the
                // target was already cursed.
                target.Rate = 1;
                target.LeverGachaCount = 0;

                // Stored as (aid, target) so the matching Deactivate can find the target by skill
                // ID.
                deactivateEntryNumberQueue.Add((aid, sufferEntryNumber));

                onSuffer?.Invoke(sufferEntryNumber);
            }

        }
        else
        {
            if (deactivateEntryNumberQueue.Count > 0)
            {
                // FindIndex returns the first pair with this aid, so duplicate aids are released
                // oldest first, one per call; an unknown aid does nothing.
                int index = deactivateEntryNumberQueue.FindIndex(_item => _item.Item1 == aid);
                if (0 <= index)
                {
                    var sufferEntryNumber = deactivateEntryNumberQueue[index].Item2;
                    deactivateEntryNumberQueue.RemoveAt(index);
                    var target = byPlayers[sufferEntryNumber];
                    // Deactive lowers the count by one; the target's curse ends only when the
                    // count reaches zero.
                    target.Deactive();
                }
            }
        }
    }

    /// <summary>1人分</summary>
    private class ByPlayer : System.IDisposable
    {
        /// <summary>反転呪縛ゲージ発行用</summary>
        private SkillDataStoreEnki skillEnki;

        /// <summary>発行先のEntryNumber</summary>
        private int entryNumber;

        /// <summary>適用数</summary>
        private int activeCount = default;

        /// <summary>呪いエフェクト/chaseGame用</summary>
        private TaskCompletionSource<bool> taskCompletionSource;

        /// <summary>適用数</summary>
        private int ActivateCount
        {
            get => activeCount;
            set
            {
                Debug.Log($"{GetType()} enter Set AC:{ActivateCount} cts:[{taskCompletionSource}]");
                activeCount = value;

                // Every write goes through this setter. Writing 0 completes the source, which lets
                // taskStart continue past its await. TrySetResult ignores further zero writes once
                // the source is complete.
                if (activeCount == 0)
                {
                    taskCompletionSource?.TrySetResult(true);
                }
                Debug.Log($"{GetType()} leave Set AC:{ActivateCount} cts:[{taskCompletionSource}]");
            }
        }

        /// <summary>获得倍率</summary>
        public float Rate { get; set; }

        /// <summary>レバーガチャで削った数</summary>
        public int LeverGachaCount { get; set; }

        /// <summary>発動者のEntryNumber</summary>
        public int? actorEntryNuumber;
        /// <summary>
        /// The nullable field holds no actor while the player is uncursed; the property reports
        /// that as -1.
        /// </summary>
        public int ActorEntryNumber { get => actorEntryNuumber.HasValue ? actorEntryNuumber.Value : -1; private set => actorEntryNuumber = value; }

        /// <summary>コンストラクター</summary>
        public ByPlayer(SkillDataStoreEnki se, int en)
        {
            skillEnki = se;
            entryNumber = en;
            // Starts at the neutral rate.
            Rate = 1;
        }

        /// <summary>ゲームオブジェクト開放</summary>
        public void Dispose()
        {
            // Writing 0 through the property ends any running curse task.
            ActivateCount = 0;
        }

        /// <summary>適用</summary>
        public void Active(int actEntryNumber)
        {
            // A later curser replaces the recorded actor even while an earlier curse is still
            // counted.
            ActorEntryNumber = actEntryNumber;

            // Only the step from 0 to 1 starts the task, and the count is raised first so the task
            // begins with a count of 1. taskStart is not awaited, so Active returns as soon as the
            // task reaches its await.
            if (ActivateCount == 0)
            {
                ActivateCount++;
                taskStart();
            }
            else
            {
                ActivateCount++;
            }
        }

        /// <summary>適用解除</summary>
        public void Deactive()
        {
            // Keeps the count from going below zero when Deactive is called more often than
            // Active.
            if (0 < ActivateCount)
            {
                ActivateCount--;
            }

            // Once the last activation is gone, the actor is forgotten and ActorEntryNumber reads
            // -1 again.
            if (0 == activeCount)
            {
                actorEntryNuumber = null;
            }
        }

        public void DeactiveComplete()
        {
            // Forces the count to zero however many activations remain, then clears the actor.
            ActivateCount = 0;
            actorEntryNuumber = null;
        }

        /// <summary>呪縛効果の開始から終了まで</summary>
        private async Task taskStart()
        {
            // Runs synchronously up to the await: it creates the completion source and raises
            // OnCursed with true. The rest runs only after the count is written as 0.
            Debug.Log($"{GetType()} task enter en:{entryNumber}");
            
            // <-- タスクスタート! -->
            taskCompletionSource = new TaskCompletionSource<bool>();
            // 呪縛を受けた相手に効果発動
            skillEnki.OnCursed?.Invoke(ActorEntryNumber, entryNumber, true);

            // 適用数が0になった!
            await taskCompletionSource.Task;

            // Cleared so that later zero writes in the setter do not reach a finished source; the
            // next curse creates a fresh one.
            taskCompletionSource = null;
            // 呪縛を受けた相手に終了要請
            skillEnki.OnCursed?.Invoke(ActorEntryNumber, entryNumber, false);

            Debug.Log($"{GetType()} task leave en:{entryNumber}");
        }
    }
}
