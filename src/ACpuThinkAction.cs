/*
 * Abstract base for CPU decision logic that subclasses extend by implementing RenewTarget to
 * choose a target unit and position. Initialize must run before any helper, because every helper
 * dereferences playerUnit, gameMainDataStores or situationData. Initialize also fires the
 * OnChangeLevel and RegisterEvent hooks, and Dispose runs UnregisterEvent before dropping those
 * references. The protected helpers find enemies by squared distance, by angle around the escape
 * button position, or at random. Other helpers test range, height, wall raycasts, key-power
 * charging, held items and animation states, for subclasses to combine into a decision.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 思考過程抽象
/// 全ての思考はこの思考過程を経て目的地を選択する
/// </summary>
public abstract class ACpuThinkAction : IDisposable
{
    /// <summary>選択した目的</summary>
    public IBattlePlayerUnit TargetBPU{ get; protected set; }
    /// <summary>選択した目標地点</summary>
    public Vector3 TargetPosition{ get; protected set; }


    /// <summary>
    /// Source of precomputed squared distances between characters, character-to-gate distances and
    /// sight states, all looked up by entry number.
    /// </summary>
    protected ICpuSituationData situationData;
    protected IGameMainDataStores gameMainDataStores;

    /// <summary>CPUが操作するPlayer</summary>
    protected IBattlePlayerUnit playerUnit;
    /// <summary>操作するCPUの知能度</summary>
    protected int ThinkLevel;
    /// <summary>視認率</summary>
    protected float sightRate;
    /// <summary>ターン開始時間</summary>
    protected float turnStartTime;
    

    /// <summary>
    /// 更新する
    /// </summary>
    public abstract CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList);

    /// <summary>
    /// 思考処理初期化
    /// </summary>
    /// <param name="iGMDS">ゲーム情報</param>
    /// <param name="iBPU">操作PlayerUnit</param>
    /// <param name="cpuSituationData">取得情報</param>
    /// <param name="level">つよさー</param>
    public void Initialize(IGameMainDataStores iGMDS, IBattlePlayerUnit iBPU, ICpuSituationData cpuSituationData, int level = 1)
    {
        // The references are stored before the hooks below run, so OnChangeLevel and RegisterEvent
        // overrides can already use them.
        situationData = cpuSituationData;
        gameMainDataStores = iGMDS;
        playerUnit = iBPU;
        // Unlike SetLevel, the level is stored here without clamping, and OnChangeLevel always
        // fires once.
        ThinkLevel = level;
        this.OnChangeLevel(level);
        RegisterEvent();
    }

    /// <summary>
    /// レベル変更
    /// </summary>
    public void SetLevel(int level)
    {
        // Clamped to 1..9, so 12 becomes 9 and 0 becomes 1. OnChangeLevel fires only when the
        // clamped value differs from the current one, so repeated calls with the same level do
        // nothing.
        level = Mathf.Clamp(level, 1, 9);
        if(ThinkLevel != level)
        {
            ThinkLevel = level;
            OnChangeLevel(level);
        }
    }

    public void Dispose()
    {
        // Unregistering comes first so UnregisterEvent overrides still see the references.
        // TargetPosition is left as it was.
        this.UnregisterEvent();
        situationData = null;
        gameMainDataStores = null;
        playerUnit = null;
        TargetBPU = null;
    }

    protected virtual void OnChangeLevel(int Level){}

    /// <summary>
    /// 状態リセット 
    /// </summary>
    public virtual void ResetState()
    {

    }

    /// <summary>
    /// ロール変更
    /// </summary>
    public virtual void OnRoleChange()
    {
        // The timer's remaining time counts down, so GetTurnErapeTime subtracts the current
        // remaining time from this snapshot to get the time elapsed.
        this.turnStartTime = gameMainDataStores.BattleTimerStore.TimeLeft;
    }

    protected virtual void RegisterEvent(){}
    protected virtual void UnregisterEvent(){}
    
    /// <summary>
    /// 自分から近い距離にいる「生きている」敵を探す
    /// </summary>
    protected IBattlePlayerUnit SerachNearEnemyOnMap(float recognitionDistance = 100f,int ignoreEntryNumber = -1)
    {
        IBattlePlayerUnit nearTarget = null;
        // The search compares squared distances, so the default of 100 becomes 10000. The
        // threshold shrinks to each closer match, so the last unit kept is the nearest.
        float nearTargetDist = recognitionDistance * recognitionDistance;

        foreach(var bpu in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits){
            // Downed units, teammates and the ignored entry number are skipped. The default of -1
            // excludes only a unit whose entry number is -1.
            if(!(bpu.TeamMember.IsDown == false && bpu.TeamMember.Team != playerUnit.TeamMember.Team && bpu.EntryNumber != ignoreEntryNumber)) continue;

            float temp = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber,bpu.EntryNumber);
            // Because of <=, a unit exactly at the current threshold still qualifies, and of equal
            // distances the later unit wins.
            if(temp <= nearTargetDist)
            {
                // A unit in the HideMapEffect sight state is skipped even when it is the nearest,
                // and it does not tighten the threshold.
                if(situationData.IsTargetPlayerSightState(bpu.EntryNumber, ICpuSituationData.PlayerSightState.HideMapEffect))
                {
                    continue;
                }
                nearTarget = bpu;
                nearTargetDist = temp;
            }
        }
        // Null when no eligible enemy lies within recognitionDistance.
        return nearTarget;
    }

    /// <summary>
    /// マップから死亡ではない門までの角度が最小になるターゲットを探す
    /// </summary>
    protected IBattlePlayerUnit SearchEnemyNearestAngleFromGateOnMap(int ignoreEntryNumber = -1)
    {
        IBattlePlayerUnit target = null;
        float angle = float.MaxValue;

        // The escape button position is the pivot for every angle measured in this search.
        Vector3 genPos = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
        // 自分から門へのベクトル
        Vector3 myToGenPos = playerUnit.Rigidbody.position - genPos;
        // Zeroing y measures angles only in the XZ plane, so height differences do not change the
        // result.
        myToGenPos.y = 0;

        foreach(var bpu in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits){
            if(!(bpu.TeamMember.IsDown == false && bpu.TeamMember.Team != playerUnit.TeamMember.Team && bpu.EntryNumber != ignoreEntryNumber)) continue;
            
            Vector3 vec = bpu.Rigidbody.position - genPos;
            vec.y = 0;
    
            // Vector3.Angle is unsigned (0..180), so enemies on either side of the line from gate
            // to self score the same. Example: self due north of the gate and enemy north-east of
            // it gives 45.
            float a = Vector3.Angle(myToGenPos,vec);
            // Strict < keeps the first of equal angles. Starting from MaxValue means any eligible
            // enemy is taken, so the result is null only when none is eligible.
            if(a < angle)
            {
                target = bpu;
                angle = a;
            }
        }
        return target;
    }

    /// <summary>
    /// マップから死亡ではない門までの角度が最大になるターゲットを探す
    /// </summary>
    protected IBattlePlayerUnit SearchEnemyFarestAngleFromGateOnMap(int ignoreEntryNumber = -1)
    {
        IBattlePlayerUnit target = null;
        // Starting from MinValue means the first eligible enemy is always taken. Strict > then
        // keeps the earliest of ties, and the winner is the enemy most nearly opposite self around
        // the gate.
        float angle =float.MinValue;

        Vector3 genPos = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
        // 自分から門へのベクトル
        Vector3 myToGenPos = playerUnit.Rigidbody.position - genPos;
        myToGenPos.y = 0;

        foreach(var bpu in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits){
            if(!(bpu.TeamMember.IsDown == false && bpu.TeamMember.Team != playerUnit.TeamMember.Team && bpu.EntryNumber != ignoreEntryNumber)) continue;
            
            Vector3 vec = bpu.Rigidbody.position - genPos;
            vec.y = 0;
    
            float a = Vector3.Angle(myToGenPos,vec);
            if(a > angle)
            {
                target = bpu;
                angle = a;
            }
        }
        return target;
    }
    /// <summary>
    /// 最も近い敵を視界内にいる敵から探す
    /// </summary>
    protected IBattlePlayerUnit SearchNearEnemyInSight(List<IBattlePlayerUnit> inSightEnemyList, float recognitionDistance)
    {
        IBattlePlayerUnit target = null;
        float temp = recognitionDistance * recognitionDistance;
        // An empty or null list returns null before any store is touched.
        if(inSightEnemyList == null || inSightEnemyList.Count() <= 0)
        {
            return null;
        }
        foreach(var bpu in inSightEnemyList)
        {
            // Unlike the map search, this has no ignore number and no HideMapEffect check.
            if(bpu.TeamMember.IsDown == false && bpu.TeamMember.Team != playerUnit.TeamMember.Team)
            {
                float a = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber,bpu.EntryNumber);
                // Because of <=, of equal distances the later enemy in the list wins.
                if(a <= temp)
                {
                    target = bpu;
                    temp = a;
                }
            }
        }
        return target;
    }
    /// <summary>
    /// ゲートからの角度が最も小さい敵を視界内の敵から探す
    /// </summary>
    protected IBattlePlayerUnit SearchEnemyMostNearAngleFromGateInSight(List<IBattlePlayerUnit> inSightEnemyList)
    {
        IBattlePlayerUnit target = null;
        float angle =float.MaxValue;
        // Returns null early, so the gate position is not read when there is nothing to compare.
        if(inSightEnemyList == null || inSightEnemyList.Count() <= 0)
        {
            return null;
        }
        Vector3 genPos = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
        // 自分から門へのベクトル
        Vector3 myToGenPos = playerUnit.Rigidbody.position - genPos;
        myToGenPos.y = 0;
        foreach(var bpu in inSightEnemyList)
        {
            if(bpu.TeamMember.IsDown == false && bpu.TeamMember.Team != playerUnit.TeamMember.Team)
            {
                Vector3 vec = bpu.Rigidbody.position - genPos;
                vec.y = 0;
                float temp = Vector3.Angle(myToGenPos,vec);
                // Strict < keeps the first of equal angles.
                if(temp < angle)
                {
                    target = bpu;
                    angle = temp;
                }
            }
        }
        return target;
    }

    /// <summary>
    /// ランダムにエネミー対象を選択します
    /// </summary>
    /// <returns>ランダムで選択されたターゲット</returns>
    protected IBattlePlayerUnit GetRandomEnemyBattlePlayerUnit(int ignoreEntryNumber = -1)
    {
        IBattlePlayerUnit target = null;
        // Candidates are all units off the caller's team other than the ignored one; down state is
        // not checked here.
        IEnumerable<IBattlePlayerUnit> targetList = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.Where(x => x.EntryNumber != ignoreEntryNumber && x.TeamMember.Team != playerUnit.TeamMember.Team);
        if(targetList != null && targetList.Count() > 0)
        {
            // Ordering by a fresh Guid per element shuffles the candidates, so each one is equally
            // likely to come first.
            targetList = targetList.OrderBy(x => Guid.NewGuid());
            target = targetList.First();
        }
        return target;
    }
    /// <summary>
    /// xz平面においてひずみ送るベクトルを生成
    /// </summary>
    /// <param name="noiseMaxDistance">ひずみの最大値</param>
    /// <returns>ひずみベクトル</returns>
    protected Vector3 PlaneNoise(float noiseMaxDistance)
    {
        // The length is a random factor in -1..1 times noiseMaxDistance, so a negative factor
        // points backward. The vector is then yawed by a whole-degree angle in 0..359, and y stays
        // 0. Example: factor 0.5 with max 4 gives length 2.
        Vector3 tNoise = Vector3.forward * UnityEngine.Random.Range(-1f,1f) * noiseMaxDistance;
        int angle = UnityEngine.Random.Range(0,360);
        tNoise = Quaternion.Euler(0, angle, 0)  * tNoise;
        return tNoise;
    }
    /// <summary>
    /// 距離用ベクトル評価
    /// </summary>
    protected bool InRange(Vector3 target,float MinDistance, float MaxDistance)
    {
        // Both bounds are exclusive and compared squared. Example with min 2 and max 5: distance 3
        // gives 9, which is between 4 and 25, so true. Distance exactly 5 gives 25, so false.
        float distance = Vector3.SqrMagnitude(target - this.playerUnit.Rigidbody.position);
        return (MinDistance*MinDistance < distance && distance <MaxDistance*MaxDistance);
    }

    /// <summary>
    /// 距離用ターゲット指定評価
    /// </summary>
    protected bool InRange(IBattlePlayerUnit target,float MinDistance, float MaxDistance)
    {
        // A null target is never in range. Otherwise this uses the same exclusive squared bounds
        // as the vector overload.
        if(target == null) return false;
        float temp = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber,target.EntryNumber);
        return(MinDistance*MinDistance < temp && temp < MaxDistance*MaxDistance);
    }

    /// <summary>
    /// 同じ高さにいる指定エネミーと自分が同じ高さにいることを判断
    /// </summary>
    protected bool IsSameHeight(IBattlePlayerUnit target, float tolerance)
    {
        // The tolerance is inclusive: a height difference equal to tolerance counts as the same
        // height.
        float differenceHeight = Math.Abs(playerUnit.Rigidbody.position.y - target.Rigidbody.position.y);
        return (tolerance >= differenceHeight);
    }

    /// <summary>
    /// 指定エネミーと対象の間、指定視覚の壁が間にないことを判断
    /// </summary>
    protected bool IsWallInSight(IBattlePlayerUnit target, float maxHitDistance = float.MaxValue, bool useHeight = false)
    {
        // The ray length comes from situationData, and the direction is flattened to XZ unless
        // useHeight is set.
        float distance = Mathf.Sqrt(situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber,target.EntryNumber));
        Vector3 direction = target.Rigidbody.position - playerUnit.Rigidbody.position;
        if(!useHeight)direction.y = 0;
        return IsWallInSight(distance, direction, maxHitDistance, useHeight);
    }

    /// <summary>
    /// 指定ベクトルに対して、指定視覚の壁が間にないことを判断
    /// </summary>
    protected bool IsWallInSight(Vector3 target, float maxHitDistance = float.MaxValue, bool useHeight = false)
    {
        float distance = Vector3.Magnitude(target - playerUnit.Rigidbody.position);
        // The ray length is the full 3D distance to the point.
        Vector3 direction = target - playerUnit.Rigidbody.position;
        if(!useHeight)direction.y = 0;
        return IsWallInSight(distance, direction, maxHitDistance);
    }


    protected bool IsWallInSight(float distance, Vector3 direction, float maxHitDistance = float.MaxValue, bool useHeight = false)
    {
        // Casts from own rigidbody position along direction, up to distance, against the layer
        // mask 512, and collects every hit rather than just the first.
        RaycastHit[] objectsUnTarget = Physics.RaycastAll(this.playerUnit.Rigidbody.position,direction,distance,512);
        if(objectsUnTarget.Length != 0)
        {
            foreach(var d in objectsUnTarget)
            {
                if(d.collider != null)
                {
                    // Hits beyond maxHitDistance are ignored, and so are colliders without a
                    // StageObjectAttribute.
                    if(d.distance <= maxHitDistance)
                    {
                        //障害物の場所から距離を判定
                        StageObjectAttribute component = StageObjectAttribute.FindStageObjectAttribute(d.collider.gameObject);
                        if(component != null && (component.type == StageObjectType.Wall || useHeight == true))
                        {
                            // Any qualifying hit typed Wall reports a wall, unless useHeight makes
                            // any attributed obstacle count.
                            return true;
                        }
                    }
                }
            }
        }
        // False when the ray hits nothing, or when no hit passes the distance and attribute
        // checks.
        return false;
    }

    /// <summary>
    /// エネミーのチャージをＣＨＥＣＫ
    /// </summary>
    protected bool IsEnemyChargingKeyPower()
    {
        // Polls entry indexes 0 through 5 in PlayerKeyPowerStore, with no team filter, and returns
        // at the first one that is charging.
        for(int i = 0;i < 6;i++)
        {
            if(gameMainDataStores.PlayerKeyPowerStore.IsCharging(i))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// エネミーのチャージをＣＨＥＣＫ+特定指定者
    /// </summary>
    protected bool IsEnemyChargingKeyPower(IBattlePlayerUnit bpu)
    {
        if(gameMainDataStores.PlayerKeyPowerStore.IsCharging(bpu.EntryNumber))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 自分のスキルが使えるかをＣＨＥＣＫ
    /// </summary>
    protected bool CanUseMyMainSkillGauge(ChaseGame.GameConstants.Skill skill)
    {
        return this.playerUnit.PlayerSkill.CanUse(skill); 
    }
    /// <summary>
    /// 敵のフルパワーをＣＨＥＣＫ
    /// </summary>
    protected bool IsEnemyTeamKeyPowerMax()
    {
        // Picks the opposing team: TeamA maps to TeamB, and any other value maps to TeamA.
        BattleTeamDefs.EntryTeam enemyTeam = playerUnit.TeamMember.Team == BattleTeamDefs.EntryTeam.TeamA ? BattleTeamDefs.EntryTeam.TeamB : BattleTeamDefs.EntryTeam.TeamA  ;
        // Strictly greater than 999, so a power of exactly 999 is not max.
        return gameMainDataStores.MasterKeyStore.MasterKeyPower(enemyTeam) > 999f;
    }

    /// <summary>
    /// 敵が死亡ではない門付近にいるか
    /// 足りないと判断すればfalse
    /// </summary>
    /// <param name="distance">基準距離</param>
    protected bool IsEnemyNearGoal(float distance)
    {
        for(int i = 0; i < 6; i++)
        {
            // Walks indexes 0..5 and returns true at the first unit off the caller's team that is
            // within distance of the gate. Down state is not checked.
            IBattlePlayerUnit bpu = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(i);
            if(bpu.TeamMember.Team != playerUnit.TeamMember.Team && this.IsTargetPlayerNearGoal(bpu, distance))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 特定指定者が門付近にいるかを計算
    /// 足りないと判断すればfalse
    /// </summary>
    /// <param name="distance">基準距離</param>
    protected bool IsTargetPlayerNearGoal(IBattlePlayerUnit bpu ,float distance)
    {
        // Strict squared comparison: with distance 10, a squared gate distance of 99.9 is near and
        // 100 is not.
        return (this.situationData.GetSqrDistanceBwCharaAndGate(bpu.EntryNumber) < (distance * distance));
    }
    
    /// <summary>
    /// 特定指定者がアイテムを所持しているか判定
    /// 足りないと判断すればfalse
    /// </summary>
    /// <param name="target">指定者</param>
    /// <param name="itemType">基準アイテム、ItemType型をindexで指定</param>
    protected bool IsTargetPlayersItem(IBattlePlayerUnit target, ChaseGame.GameConstants.ItemType itemType = ChaseGame.GameConstants.ItemType.NoItem)
    {
        int itemNumber = target.PlayerItem.PossessItemId;
        // With NoItem, the default, the check becomes whether the target holds any item, i.e. a
        // nonzero id; for example id 3 gives true. Any other itemType requires an exact id match.
        if(itemType == 0)// NoItem
        {
            return itemNumber != 0;
        }

        return itemNumber == (int)itemType;
    }
    
    protected bool IsTargetPlayerDoingNormalAction(IBattlePlayerUnit bpu)
    {
        // The animation state is compared against PlayerCharaStateKey hashes; only jumping or
        // sliding returns true.
        int state = bpu.Player.StateBehaviour.Output.animationState;

        if(state == PlayerCharaStateKey.STATE_HASH_JUMP || state == PlayerCharaStateKey.STATE_HASH_SLIDING)
        {
            return true;
        }
         return false;
    }

    
    /// <summary>
    /// ある特定の視線が特定ベクトルに対し特定角度にあると言えるか
    /// </summary>
    /// <param name="forward">視線となるベクトル</param>
    /// <param name="playerPos">視界もとになる座標(つまり自分)</param>
    /// <param name="targetPos">目標座標</param>
    /// <param name="min">評価最低角度</param>
    /// <param name="max">評価最大角度</param>
    protected bool InRangeAngler(Vector3 forward,Vector3 playerPos, Vector3 targetPos, float min, float max)
    {
        Vector3 targetDir = targetPos - playerPos;
        return InRangeAngler(forward, targetDir,min,max);
    }

    /// <summary>
    /// ある特定の視線が特定ベクトルに対し特定角度にあると言えるか
    /// </summary>
    /// <param name="vec1">視線となるベクトル</param>
    /// <param name="vec2">角度計算補正用(たいてい目標座標から自分の座標を引いたベクトル)</param>
    /// <param name="min">評価最低角度</param>
    /// <param name="max">評価最大角度</param>
    protected bool InRangeAngler(Vector3 vec1, Vector3 vec2, float min, float max)
    {
        float angle = Mathf.Abs(Vector3.Angle(vec1,vec2));
        // Both bounds are inclusive. Example with min 0 and max 30: an angle of exactly 30 passes.
        return (min <= angle  && max >= angle);
    }

    /// <summary>
    /// ソウル数が指定数と一致するか
    /// </summary>
    protected bool IsSoulCount(int count)
    {
        return situationData.GetSoulCount() == count;
    }

    /// <summary>
    /// Xz平面上での角度を調べる
    /// </summary>
    protected float CalcXZPlaneAngle(Vector3 from, Vector3 to)
    {
        // Drops y so the result is the unsigned angle (0..180) between the XZ projections.
        Vector2 v1 = new Vector2(from.x,from.z);
        Vector2 v2 = new Vector2(to.x,to.z);
        return Vector2.Angle(v1,v2);
    }

    /// <summary>
    /// ターン開始時間から現在までの経過時間を取得
    /// </summary>
    protected float GetTurnErapeTime()
    {
        // Positive while the timer counts down after OnRoleChange. Before OnRoleChange runs,
        // turnStartTime keeps its default of 0, so the result is negative.
        return this.turnStartTime - gameMainDataStores.BattleTimerStore.TimeLeft;
    }
    
    /// <summary>
    /// ダッシュ可能なモーション中かを判定
    /// </summary>
    protected bool InDashableMotion(bool dashableInAction)
    {
        // Returns true when the current animation is none of the listed states.
        int state = playerUnit.Player.StateBehaviour.Output.animationState;
        
        // With dashableInAction, jumping and sliding count as dashable; without it they are
        // excluded along with idle, dash, skill and the unique-skill start.
        if(dashableInAction)
        {
            return (state !=  PlayerCharaStateKey.STATE_HASH_IDLE &&
                    state !=  PlayerCharaStateKey.STATE_HASH_DASH &&
                    state !=  PlayerCharaStateKey.STATE_HASH_SKILL &&
                    state !=  PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START);
        }
        else
        {
            return (state !=  PlayerCharaStateKey.STATE_HASH_IDLE &&
                    state !=  PlayerCharaStateKey.STATE_HASH_DASH &&
                    state !=  PlayerCharaStateKey.STATE_HASH_JUMP &&
                    state !=  PlayerCharaStateKey.STATE_HASH_SLIDING &&
                    state !=  PlayerCharaStateKey.STATE_HASH_SKILL &&
                    state !=  PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START);

        }
    }
}
