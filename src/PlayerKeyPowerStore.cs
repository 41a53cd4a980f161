/*
 * Tracks each battle entry's key power, a per-player stock kept between 0 and 90, and turns it
 * into master-key charge for the team. The outer store owns one ByPlayer per team member, indexed
 * by entry number, and routes game events to it: server checks add power, downs, skill hits and a
 * full team stop charging, steals move power between players, and phase changes reset or carry
 * over stolen power. A manual or automatic charge runs as an async loop that drains one point per
 * tick and reports a multiplier to MasterKeyStore.ServerCharge until power runs out, a cancel flag
 * is set or charging is no longer enabled. Buff effects either change power directly or update
 * clamped rates that scale gains, losses, steals and tick length. Key power, enable and trigger
 * changes are raised as callbacks tagged with the entry number; Client* methods apply values sent
 * from the server.
 */
using System.Linq;
using System.Threading.Tasks;
using ChaseGame;
using ChaseGame.BattleBuffConstants;

public class PlayerKeyPowerStore : IPlayerKeyPowerStore, System.IDisposable
{
    /// <summary>
    /// Key power state of one entry; every callback it raises is wrapped by the outer constructor
    /// to add the entry number.
    /// </summary>
    private class ByPlayer : System.IDisposable
    {
        /// <summary>
        /// Reached for team membership, role, master-key fullness and unit visuals; cleared by
        /// Dispose.
        /// </summary>
        IGameMainDataStores _gameMainDataStores;
        int _entryNumber;
        int _keyPower;
        /// <summary>
        /// Running total of power gained by stealing in the current phase, capped at 90;
        /// ChangePhase moves it into KeyPower and clears it.
        /// </summary>
        int stealKeyPower;
        /// <summary>
        /// Charge point the player is standing on, or null; set only through Stay.
        /// </summary>
        IChargePoint _chargePoint;
        bool _enableCharge;
        /// <summary>
        /// One-shot flag raised when this player gained power themselves; the IsGetTrigger getter
        /// reads and clears it.
        /// </summary>
        bool _isGetTrigger;
        /// <summary>
        /// Set to end the manual charge loop at its next condition check; StartCharge clears it on
        /// entry and exit.
        /// </summary>
        bool _cancelCharge;
        /// <summary>
        /// Same as _cancelCharge but for the auto-charge loop.
        /// </summary>
        bool _cancelAutoCharge;

        //バフ用変数
        const float DEFAULT_RATE = 1f;
        float loseKeyPowerRate;         ///減ったキーパワー量を調整用
        float stealKeyPowerRate;        ///奪ったキーパワー量を調整用
        float chargeTimeRate;           ///チャージ速度を調整用 マイナスになると通常よりも早くなる
        float gainKeyPowerRate;         ///キーパワー増加量を調整用
        /// <summary>
        /// Multiplies tick length in the charge loops; the outer constructor sets it to 1, and
        /// DirectChangeChargeTimeRate stores the reciprocal of a speed factor here.
        /// </summary>
        public float directChargeRate;  //直接の値でチャージ速度を調整用。テクニック用
        /// <summary>
        /// Multiplies the power a player earns from their own server check, before the ability gain
        /// rate is applied; starts at 1.
        /// </summary>
        public float directGetPowerRate;//直接の値でキーパワー減少量を調整用。テクニック用


        //回す予定のブツ
        public float ChargeRequireNum;  //チャージ継続条件の最低キーパワー量
        /// <summary>
        /// A fraction of the 90 cap; Stop requests are ignored while KeyPower is at or below 90
        /// times this value, so 0 ignores them only at 0 power.
        /// </summary>
        public float ChargeCancelRequireRate;//チャージ途中で途切れる最低キーパワー量

        public int EntryNumber { get { return _entryNumber; } }
        /// <summary>
        /// Incremented by onServerCheck on the server and overwritten by ClientSetChainCount on
        /// clients.
        /// </summary>
        public int TotalChainCount { get; set; }

        /// <summary>
        /// Largest single scaled steal so far; it is not reset by ChangePhase or Reset.
        /// </summary>
        public int MaxStealKeyPower { get; private set; }
        public int ApplyMaxStealKeyPower { set { MaxStealKeyPower = value; } }
        /// <summary>
        /// Every change, including the intermediate clamps in the methods below, passes through
        /// this setter and raises OnChangingKeyPower only when the value really differs.
        /// </summary>
        public int KeyPower
        {
            get { return _keyPower; }
            private set
            {
                if (_keyPower != value)
                {
                    int oldValue = _keyPower;
                    _keyPower = value;
                    OnChangingKeyPower?.Invoke(oldValue, value);
                }
            }
        }

        public IChargePoint StayChargePoint { get { return _chargePoint; } }

        /// <summary>
        /// Raises OnChangeEnableCharge only on a real change; the charge loops read this flag, so
        /// turning it off also ends a running charge.
        /// </summary>
        public bool EnableCharge
        {
            get { return _enableCharge; }
            private set
            {
                if (_enableCharge != value)
                {
                    _enableCharge = value;
                    OnChangeEnableCharge?.Invoke(_enableCharge);
                }
            }
        }
        /// <summary>
        /// True while a StartCharge loop is active on the server, or as mirrored by ApplyKeyPower
        /// on clients.
        /// </summary>
        public bool IsCharging { get; private set; }
        /// <summary>
        /// Public setter: the outer store and ChangeAutoChargeState set it directly, without
        /// starting or stopping a loop themselves.
        /// </summary>
        public bool IsAutoCharging { get; set; }
        /// <summary>
        /// Set by the auto-charge buff; while true, ChangeAutoChargeState keeps IsAutoCharging in
        /// line with key power crossings.
        /// </summary>
        public bool IsReadyAutoCharge { get; set; }

        /// <summary>
        /// Reading consumes the trigger: the first read after a gain returns true and every later
        /// read returns false until the next gain.
        /// </summary>
        public bool IsGetTrigger
        {
            get
            {
                bool ret = _isGetTrigger;
                _isGetTrigger = false;
                return ret;
            }
            private set { _isGetTrigger = value; }
        }

        //減ったキーパワー量を調整用
        public float LoseKeyPowerRate
        {
            // Raw buff value clamped to -1..1, so the result is 0..2; a buff of 0.5 gives 1.5,
            // meaning a larger loss in Half.
            get
            {
                return DEFAULT_RATE + UnityEngine.Mathf.Clamp(loseKeyPowerRate, -1, 1);
            }
        }
        //奪ったキーパワー量を調整用
        public float StealKeyPowerRate
        {
            get
            {
                // Result 0..2, applied to each stolen amount before it is added to the thief's
                // total.
                return DEFAULT_RATE + UnityEngine.Mathf.Clamp(stealKeyPowerRate, -1, 1);
            }
        }
        //チャージ速度を調整用 マイナスになると通常よりも早くなる
        public float ChargeTimeRate
        {
            get
            {
                // Clamped to -0.5..1, so tick length ranges from half to double the normal; a buff
                // of -0.8 still gives 0.5.
                return DEFAULT_RATE + UnityEngine.Mathf.Clamp(chargeTimeRate, -0.5f, 1);
            }
        }
        //キーパワー増加量を調整用
        public float GainRate
        {
            get
            {
                // Clamped to -0.9..1, so gains never drop below a tenth; a buff of 0.5 turns a
                // gain of 10 into 15.
                return DEFAULT_RATE + UnityEngine.Mathf.Clamp(gainKeyPowerRate, -0.9f, 1);
            }
        }

        public ByPlayer(IGameMainDataStores iGMDS, int entryNumber)
        {
            _gameMainDataStores = iGMDS;
            _entryNumber = entryNumber;
        }

        /// <summary>
        /// Raising both cancel flags lets any running charge loop leave at its next condition
        /// check.
        /// </summary>
        public void Dispose()
        {
            _gameMainDataStores = null;
            _cancelCharge = true;
            _cancelAutoCharge = true;
        }

        /// <summary>
        /// Moving away from a charge point or onto a different one switches the old point's
        /// charging state off; the new point is shown charging if a manual or auto charge is
        /// already running. Passing null detaches the player, which makes CanUse false and so stops
        /// any running loop.
        /// </summary>
        public void Stay(IChargePoint cp)
        {
            if (_chargePoint != null && _chargePoint != cp)
            {
                _chargePoint.Charging(false);
            }
            _chargePoint = cp;
            if (_chargePoint != null)
            {
                _chargePoint.Charging(IsCharging || IsAutoCharging);
            }
            EnableCharge = CanUse();
        }

        public System.Action<bool> OnChangeEnableCharge { get; set; }

        /// <summary>
        /// Receives the old and new values; the setter has already stored the new value when this
        /// fires.
        /// </summary>
        public System.Action<int, int> OnChangingKeyPower { get; set; }

        public System.Action OnGetKeyPowerSelf { get; set; }

        /// <summary>
        /// Does nothing while the player's team has a full master key. With isAffectedAbility, p is
        /// scaled by GainRate and floored, so 7 at a rate of 1.5 becomes 10. Only positive amounts
        /// are added and the result is capped at 90: 85 plus 10 gives 90. With getSelf, the
        /// callback and trigger fire even when no power was added, as long as the team is not full.
        /// </summary>
        public void AddKeyPower(int p, bool getSelf, bool isAffectedAbility)
        {
            IBattleTeamMember btm = _gameMainDataStores.BattleTeamStore.Member(_entryNumber);
            if (_gameMainDataStores.MasterKeyStore.IsFull(btm.Team)) return;

            //アビリティの影響を受けるか
            if (isAffectedAbility)
            {
                p = UnityEngine.Mathf.FloorToInt(p * GainRate);
            }

            //キーパワー増加処理
            if (0 < p && KeyPower < 90)
            {
                if (KeyPower + p < 90)
                    KeyPower += p;
                else
                    KeyPower = 90;
            }
            //獲得したのは自分？
            if (getSelf)
            {
                OnGetKeyPowerSelf?.Invoke();
                IsGetTrigger = true;
            }
        }

        /// <summary>
        /// Client-side mirror of the server state. EnableCharge is applied before KeyPower, so
        /// listeners of the power change already see the new enable flag.
        /// </summary>
        public void ApplyKeyPower(int newKeyPower, bool enableCharge, bool isCharging, bool getTrigger)
        {
            EnableCharge = enableCharge;
            KeyPower = newKeyPower;
            // A value above 90 is stored first and then clamped, so the change callback fires
            // twice, for example 0 to 95 and then 95 to 90.
            if (KeyPower > 90) KeyPower = 90; //レベル１のバグ回避
            if (isCharging != IsCharging)
            {
                IsCharging = isCharging;
                // Ending a charge raises the cancel flag; starting one clears it, while the loop's
                // own start flag is set by StartCharge.
                _cancelCharge = !isCharging; //開始フラグは自分で
            }
            if (getTrigger)
            {
                OnGetKeyPowerSelf?.Invoke();
                IsGetTrigger = true;
            }
        }

        /// <summary>
        /// A LIBERO role can never charge. A new charge needs a charge point, at least 1 power and
        /// at least ChargeRequireNum; once IsCharging is true only the 1-point minimum applies, so
        /// a charge continues below the starting requirement.
        /// </summary>
        public bool CanUse()
        {
            if (_gameMainDataStores.BattleTeamStore.Member(_entryNumber).Role == GameConstants.Role.LIBERO) return false;
            if (_chargePoint == null) return false;
            if (KeyPower < 1) return false;
            if (!IsCharging && KeyPower < ChargeRequireNum) return false;
            return true;
        }

        /// <summary>
        /// Same power rules as CanUse without the role and charge-point checks; the auto-charge
        /// code uses it to decide IsAutoCharging.
        /// </summary>
        public bool HasKeyPower()
        {
            if (KeyPower < 1) return false;
            if (!IsCharging && KeyPower < ChargeRequireNum) return false;
            return true;
        }

        /// <summary>
        /// Marks the unit as charging, runs the drain loop and then holds the end back until at
        /// least 100 ms have passed since start: a loop that ends after 30 ms waits another 70 ms.
        /// The flags are cleared and EnableCharge is recalculated only after that, then onEnd runs.
        /// Unlike StartAutoCharge, EnableCharge is not recalculated at the start.
        /// </summary>
        public async Task StartCharge(BattleTeamDefs.EntryTeam team, System.Action onStart, System.Action<float> onCharge, System.Action onEnd)
        {
            UnityEngine.Debug.Log($"{GetType()} enter StartCharge {IsCharging}");
            _gameMainDataStores.BattlePlayerUnitRoot.KeyPowerCharging(_entryNumber, true);
            _cancelCharge = false;
            IsCharging = true;
            onStart?.Invoke();
            var startTime = System.DateTime.Now;
            await ASyncExceptionCatch.Await(taskStartCharge(team, onCharge));
            var timeSpan = System.DateTime.Now - startTime;
            const int LIMIT_MS = 100;

            if (timeSpan.TotalMilliseconds < LIMIT_MS)
            {
                int ms = (int)(LIMIT_MS - timeSpan.TotalMilliseconds);
                UnityEngine.Debug.Log($"{GetType()} StartCharge wait {ms}ms {timeSpan.TotalSeconds} {timeSpan.TotalSeconds}");
                await Task.Delay(ms);
            }

            IsCharging = false;
            _cancelCharge = false;
            _gameMainDataStores.BattlePlayerUnitRoot.KeyPowerCharging(_entryNumber, false);
            EnableCharge = CanUse();
            onEnd?.Invoke();
            UnityEngine.Debug.Log($"{GetType()} leave StartCharge {IsCharging}");
        }

        /// <summary>
        /// Auto-charge counterpart of StartCharge; it recalculates EnableCharge before starting the
        /// loop and does not call KeyPowerCharging on the unit.
        /// </summary>
        public async Task StartAutoCharge(BattleTeamDefs.EntryTeam team, System.Action onStart, System.Action<float> onCharge, System.Action onEnd)
        {
            UnityEngine.Debug.Log($"{GetType()} enter StartAutoCharge {IsAutoCharging}");
            _cancelAutoCharge = false;
            IsAutoCharging = true;
            EnableCharge = CanUse();
            onStart?.Invoke();
            var startTime = System.DateTime.Now;
            await ASyncExceptionCatch.Await(taskStartAutoCharge(team, onCharge));
            var timeSpan = System.DateTime.Now - startTime;
            //短時間（100ms未満）で終了は演出が正しくないので、
            const int LIMIT_MS = 100;

            if (timeSpan.TotalMilliseconds < LIMIT_MS)
            {
                int ms = (int)(LIMIT_MS - timeSpan.TotalMilliseconds);
                UnityEngine.Debug.Log($"{GetType()} StartCharge wait {ms}ms {timeSpan.TotalSeconds} {timeSpan.TotalSeconds}");
                await Task.Delay(ms);
            }

            IsAutoCharging = false;
            _cancelAutoCharge = false;
            EnableCharge = CanUse();
            onEnd?.Invoke();
            UnityEngine.Debug.Log($"{GetType()} leave StartAutoCharge {IsAutoCharging}");
        }

        /// <summary>
        /// The multiplier passed to onCharge is chosen once from the starting power and held for
        /// the whole loop: below 30 gives 1, below 60 gives 1.2, below 90 gives 1.4, and 90 gives
        /// 1.6. Starting at 45 therefore reports 1.2 on every tick even after power drops under 30.
        /// </summary>
        async Task taskStartCharge(BattleTeamDefs.EntryTeam team, System.Action<float> onCharge)
        {
            UnityEngine.Debug.Log($"{GetType()} enter taskStartCharge");

            float keyPowerForCharge = 1;
            float KeyPowerMag = 30;

            if (KeyPower < KeyPowerMag)
            {
                keyPowerForCharge = 1;
            }
            else if (KeyPower < KeyPowerMag * 2)
            {
                keyPowerForCharge = 1.2f;
            }
            else if (KeyPower < KeyPowerMag * 3)
            {
                keyPowerForCharge = 1.4f;
            }
            else
            {
                keyPowerForCharge = 1.6f;
            }

            // Each pass drains one point, reports one charge step and then waits; the cancel and
            // enable flags are only checked between passes.
            while (0 < KeyPower && !_cancelCharge && EnableCharge)
            {
                KeyPower -= 1;
                //チャージキーパワー減少時キーパワーマイナスになるのを防ぐ
                if (KeyPower < 1) KeyPower = 0;

                onCharge?.Invoke(keyPowerForCharge);

                // Tick length in ms: a Speed of 0.1 with both rates at 1 gives 100 ms; a
                // ChargeTimeRate of 0.5 halves it to 50 ms.
                int dt = (int)(_chargePoint.Speed * 1000f * ChargeTimeRate * directChargeRate);
                if (dt <= 0)
                {
                    UnityEngine.Debug.LogError($"{GetType()} dt error dt:{dt} _chargePoint.Speed:{_chargePoint.Speed} ChargeTimeRate:{ChargeTimeRate} directChargeRate:{directChargeRate}");
                    // A zero or negative tick would make the loop spin without delay, so it falls
                    // back to 10 ms.
                    dt = 10;
                }
                await Task.Delay(dt);
            }
            UnityEngine.Debug.Log($"{GetType()} leave taskStartCharge");
        }

        /// <summary>
        /// A stop request is ignored while power is at or below the cancel threshold: with
        /// ChargeCancelRequireRate 0.5 a charge at 45 or less keeps running until it is empty or
        /// disabled.
        /// </summary>
        public void StopCharge()
        {
            if (KeyPower <= 90 * ChargeCancelRequireRate) return;

            if (IsCharging && !_cancelCharge) _cancelCharge = true;
        }

        /// <summary>
        /// Same multiplier brackets and tick timing as taskStartCharge, but it keeps looping
        /// without draining while a manual charge is running, so the two loops never take the same
        /// point twice.
        /// </summary>
        async Task taskStartAutoCharge(BattleTeamDefs.EntryTeam team, System.Action<float> onCharge)
        {
            UnityEngine.Debug.Log($"{GetType()} enter taskStartCharge");

            float keyPowerForCharge = 1;
            float KeyPowerMag = 30;

            if (KeyPower < KeyPowerMag)
            {
                keyPowerForCharge = 1;
            }
            else if (KeyPower < KeyPowerMag * 2)
            {
                keyPowerForCharge = 1.2f;
            }
            else if (KeyPower < KeyPowerMag * 3)
            {
                keyPowerForCharge = 1.4f;
            }
            else
            {
                keyPowerForCharge = 1.6f;
            }
            
            while (0 < KeyPower && !_cancelAutoCharge && EnableCharge)
            {
                if (!IsCharging)
                {
                    KeyPower -= 1;
                    //チャージキーパワー減少時キーパワーマイナスになるのを防ぐ
                    if (KeyPower < 1) KeyPower = 0;

                    onCharge?.Invoke(keyPowerForCharge);
                }
                int dt = (int)(_chargePoint.Speed * 1000f * ChargeTimeRate * directChargeRate);
                if (dt <= 0)
                {
                    UnityEngine.Debug.LogError($"{GetType()} dt error dt:{dt} _chargePoint.Speed:{_chargePoint.Speed} ChargeTimeRate:{ChargeTimeRate} directChargeRate:{directChargeRate}");
                    dt = 10;
                }
                await Task.Delay(dt);
            }
            UnityEngine.Debug.Log($"{GetType()} leave taskStartAutoCharge");
        }

        /// <summary>
        /// Uses the same threshold as StopCharge before raising the auto-charge cancel flag.
        /// </summary>
        public void StopAutoCharge()
        {
            if (KeyPower <= 90 * ChargeCancelRequireRate) return;

            if (IsAutoCharging && !_cancelAutoCharge) _cancelAutoCharge = true;
        }

        public void KeyPowerEmpty()
        {
            KeyPower = 0;
        }

        /// <summary>
        /// Ignored while the thief's team master key is full. The amount is scaled by
        /// StealKeyPowerRate and truncated; if that leaves less than 1, the total still grows by 1.
        /// Example: 20 at rate 1.5 adds 30. KeyPower is then set to the running stolen total, not
        /// added to the current power, and ApplyKeyPower also switches EnableCharge and IsCharging
        /// off.
        /// </summary>
        public void Steal(int sKP)
        {
            IBattleTeamMember btm = _gameMainDataStores.BattleTeamStore.Member(_entryNumber);
            if (_gameMainDataStores.MasterKeyStore.IsFull(btm.Team)) return;

            sKP = (int)(sKP * StealKeyPowerRate);
            if (sKP < 1)
            {
                stealKeyPower++;
            }
            else
            {
                stealKeyPower += sKP;
            }

            if (stealKeyPower > 90) stealKeyPower = 90;
            // Records the scaled amount, which can be 0 even though the total grew by 1.
            if (MaxStealKeyPower < sKP)
            {
                MaxStealKeyPower = sKP;
            }
            ApplyKeyPower(stealKeyPower, false, false, false);
        }

        /// <summary>
        /// Halving uses integer division before LoseKeyPowerRate: 41 at rate 1.5 loses (int)(20 *
        /// 1.5) = 30 and keeps 11; at rate 2 it keeps 1. The stop calls come after the loss, so the
        /// cancel threshold is checked against the reduced power.
        /// </summary>
        public void Half()
        {
            int nkp = KeyPower - (int)((KeyPower / 2) * LoseKeyPowerRate);
            if (nkp < 1) nkp = 0;
            KeyPower = nkp;
            StopCharge();
            StopAutoCharge();
        }

        /// <summary>
        /// Removes a truncated share of current power: 40 at rate 0.25 becomes 30. A negative rate
        /// raises the value, and no 90 cap is applied in this method.
        /// </summary>
        public void ReduceKeyPowerBy(float rate)
        {
            int nkp = KeyPower - (int)(KeyPower * rate);
            if (nkp < 1) nkp = 0;
            KeyPower = nkp;
        }

        /// <summary>
        /// Subtracts a fixed amount and floors the result at 0.
        /// </summary>
        public void SubKeyPowerBy(int power)
        {
            int nkp = KeyPower - power;
            if (nkp < 0) nkp = 0;
            KeyPower = nkp;
        }

        /// <summary>
        /// ChangePhase runs first so charging stops and the charge point is released; the
        /// carried-over stolen total is then discarded by setting power to 0.
        /// </summary>
        public void Reset()
        {
            ChangePhase();
            KeyPower = 0;
        }

        /// <summary>
        /// Power stolen during the phase becomes the player's starting power for the next one, and
        /// the steal total is cleared. Stop requests are still subject to the cancel threshold, but
        /// Stay(null) disables charging, which ends any running loop.
        /// </summary>
        public void ChangePhase()
        {
            KeyPower = stealKeyPower;
            stealKeyPower = 0;
            StopCharge();
            StopAutoCharge();
            Stay(null);
        }

        /// <summary>
        /// Only ability buffs change the rates; skill, item and area sources only log an error.
        /// </summary>
        public void RenewEffect(BuffSource source, EffectKeyPowerType type, float val)
        {
            switch (source)
            {
                //スキルによる効果
                case BuffSource.SKILL:
                    UnityEngine.Debug.LogError("スキルによりキーパワーに影響を与える事は現在できません");
                    break;

                //アビリティによる効果
                case BuffSource.ABILITY:
                    RenewAbilityRate(type, val);
                    break;

                //アイテムによる効果
                case BuffSource.ITEM:
                    UnityEngine.Debug.LogError("アイテムによりキーパワーに影響を与える事は現在できません");
                    break;

                //特殊エリア効果
                case BuffSource.AREA:
                    UnityEngine.Debug.LogError("エリアによりキーパワーに影響を与える事は現在できません");
                    break;
            }
        }
        /// <summary>
        /// アビリティによる取得情報反映処理
        /// </summary>
        /// <param name="type"></param>
        /// <param name="val"></param>
        public void RenewAbilityRate(EffectKeyPowerType type, float val)
        {
            // Stores the raw value; clamping happens in the rate getters. The fixed and rate
            // change types are handled by the outer store before this point and are ignored here.
            switch (type)
            {
                //減ったキーパワー量を調整用
                case EffectKeyPowerType.LOST_KEYPOWER_RATE:
                    loseKeyPowerRate = val;
                    break;
                //奪ったキーパワー量を調整用
                case EffectKeyPowerType.CAPTURE_KEYPOWER_FIXED_VAL:
                    stealKeyPowerRate = val;
                    break;
                //チャージ速度を調整用 マイナスになると通常よりも早くなる
                case EffectKeyPowerType.CHARGE_SPEED_RATE:
                    chargeTimeRate = val;
                    break;
                //キーパワー増加量を調整用
                case EffectKeyPowerType.GET_KEYPOWER_RATE:
                    gainKeyPowerRate = val;
                    break;
                //現在使用できないのでログでエラーを出力する
                case EffectKeyPowerType.CHAIN_KEYPOWER_RATE:        //チェイン数増加などは外部処理
                    UnityEngine.Debug.LogError($"アビリティにより{type}効果を与える事は現在できません");
                    break;
                case EffectKeyPowerType.CHANGE_FIXED_VAL:
                case EffectKeyPowerType.CHANGE_VAL_RATE:
                default:
                    break;
            }
        }


    }

    /// <summary>
    /// Shared with every ByPlayer and set to null by Dispose.
    /// </summary>
    private IGameMainDataStores gameMainDataStores;
    /// <summary>
    /// Index is the entry number, sized from the team member count at construction.
    /// </summary>
    private ByPlayer[] byPlayers;
    /// <summary>
    /// Not read or written anywhere else in this class.
    /// </summary>
    private float[] directRate = new float[2];

    /// <summary>
    /// Arguments are entry number, old power and new power.
    /// </summary>
    public System.Action<int, int, int> OnChangingKeyPower { get; set; }

    public System.Action<int, bool> OnChargeEnabled { get; set; }

    /// <summary>
    /// Raised with the entry number and whether auto-charge became active or ready.
    /// </summary>
    public System.Action<int, bool>   OnAutoCharging { get; set; }

    public System.Action<int> OnGetKeyPower { get; set; }
    public System.Action<int, bool> OnChangeStateChargeKey { get; set; }
    /// <summary>
    /// Each closure captures its own copy of the index so it reports the right entry number. Event
    /// subscriptions are made later in onSetUpGameMainDataStore, once the data stores have run
    /// their setup.
    /// </summary>
    public PlayerKeyPowerStore(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        byPlayers = new ByPlayer[gameMainDataStores.BattleTeamStore.Members.Length];
        for (int i = 0; i < byPlayers.Length; i++)
        {
            int eNo = i;
            var bp = new ByPlayer(iGMDS, eNo);
            //ChargeEnabled - Table - UnitStateMenu
            bp.OnChangeEnableCharge += (bool enable) =>
            {
                OnChargeEnabled?.Invoke(eNo, enable);
            };
            //KeyPower -  Table - ?
            bp.OnChangingKeyPower += (int oldPowwer, int newPower) =>
            {
                OnChangingKeyPower?.Invoke(eNo, oldPowwer, newPower);
                // Every power change is also checked for auto-charge threshold crossings.
                ChangeAutoChargeState(eNo, oldPowwer, newPower);
            };
            //GetKeyPower - Table -　GetKeyPowerMark
            bp.OnGetKeyPowerSelf += () =>
            {
                OnGetKeyPower?.Invoke(eNo);
            };
            byPlayers[i] = bp;
            byPlayers[i].directChargeRate = 1f;
            byPlayers[i].directGetPowerRate = 1f;
        }

        gameMainDataStores.OnSetup += onSetUpGameMainDataStore;
    }

    private void onSetUpGameMainDataStore()
    {
        gameMainDataStores.PhaseStore.OnChange += onChangePhase;
        gameMainDataStores.CheckPointStore.OnServerCheck += onServerCheck;
        gameMainDataStores.BattleTeamStore.OnDown += onDown;
        gameMainDataStores.SkillDataStore.OnSuffer += OnSkillSuffer;
        gameMainDataStores.MasterKeyStore.OnTeamIsFull += OnTeamIsFull;
        gameMainDataStores.BattleBuffEffectStore.OnChangeKeyPowerBuff += OnChangeEnableKeyPowerEffect;
    }

    /// <summary>
    /// Disposes each player first so running loops see their cancel flags, then removes every
    /// subscription made in the constructor and the setup handler.
    /// </summary>
    public void Dispose()
    {
        foreach (var bp in byPlayers)
        {
            bp.Dispose();
        }
        gameMainDataStores.PhaseStore.OnChange -= onChangePhase;
        gameMainDataStores.CheckPointStore.OnServerCheck -= onServerCheck;
        gameMainDataStores.BattleTeamStore.OnDown -= onDown;
        gameMainDataStores.SkillDataStore.OnSuffer -= OnSkillSuffer;
        gameMainDataStores.MasterKeyStore.OnTeamIsFull -= OnTeamIsFull;
        gameMainDataStores.BattleBuffEffectStore.OnChangeKeyPowerBuff -= OnChangeEnableKeyPowerEffect;
        gameMainDataStores.OnSetup -= onSetUpGameMainDataStore;
        gameMainDataStores = null;
    }

    /// <summary>
    /// EntryDemoEnter clears all power, including stolen totals; RoleChangeEnter carries each
    /// player's stolen total over as their new power.
    /// </summary>
    private void onChangePhase(GameMainPhaseDefine.Phase befoPhase, GameMainPhaseDefine.Phase aftePhase)
    {
        switch (aftePhase)
        {
            case GameMainPhaseDefine.Phase.EntryDemoEnter:
                for (int i = 0; i < byPlayers.Length; i++)
                {
                    byPlayers[i].Reset();
                }
                break;
            case GameMainPhaseDefine.Phase.RoleChangeEnter:
                for (int i = 0; i < byPlayers.Length; i++)
                {
                    byPlayers[i].ChangePhase();
                }
                break;
        }
    }

    /// <summary>
    /// The checker earns rate times directGetPowerRate, floored, then scaled by GainRate: rate 5,
    /// direct rate 2 and GainRate 1.5 give 15. Then every member of the checker's team, the checker
    /// included, gains the chain count capped at 10 without any scaling. The chain total is only
    /// counted from RoleChangeEnter onward in the phase order, and only when the count is above 0.
    /// </summary>
    private void onServerCheck(int checkerEntryNumber, int rate)
    {
        UnityEngine.Debug.Log($"{GetType()} onServerCheck cEN:{checkerEntryNumber} r:{rate}");
        var cet = gameMainDataStores.BattleTeamStore.Member(checkerEntryNumber).Team;
        int c = gameMainDataStores.ChainScoreStore.ServerCountUp(cet);
        int chainNum = c;
        if (10 < chainNum) chainNum = 10;

        var bp = byPlayers[checkerEntryNumber];

        bp.AddKeyPower(UnityEngine.Mathf.FloorToInt(rate * bp.directGetPowerRate), true, true);

        for (int i = 0; i < byPlayers.Length; i++)
        {
            if (gameMainDataStores.BattleTeamStore.Members[i].Team == cet)
            {
                byPlayers[i].AddKeyPower(chainNum, false, false);
            }
        }

        if (GameMainPhaseDefine.Phase.RoleChangeEnter <= gameMainDataStores.PhaseStore.Phase)
        {
            bp.TotalChainCount += (0 < c) ? 1 : 0;
        }
    }

    /// <summary>
    /// When no downs remain, every player's charging is stopped; otherwise only the downed
    /// target's.
    /// </summary>
    private void onDown(int killerEntryNumber, int targetEntryNumber, int downRemain)
    {
        UnityEngine.Debug.Log($"{GetType()} onDown kEN:{killerEntryNumber} tEN:{targetEntryNumber} dr:{downRemain}");

        if (downRemain == 0)
        {
            foreach (var bp in byPlayers)
            {
                bp.StopCharge();
                bp.StopAutoCharge();
            }
        }
        else
        {
            var bp = byPlayers[targetEntryNumber];
            bp.StopCharge();
            bp.StopAutoCharge();
        }
    }

    /// <summary>
    /// Only the manual charge is stopped; auto-charge keeps running.
    /// </summary>
    private void OnSkillSuffer(int entryNumber)
    {
        var bp = byPlayers[entryNumber];
        bp.StopCharge();
    }

    /// <summary>
    /// Charging stops for all players, but only members of the full team lose their power.
    /// </summary>
    private void OnTeamIsFull(BattleTeamDefs.EntryTeam team)
    {
        foreach (var bp in byPlayers)
        {
            bp.StopCharge();
            bp.StopAutoCharge();
            if (gameMainDataStores.BattleTeamStore.Member(bp.EntryNumber).Team == team)
            {
                bp.KeyPowerEmpty();
            }
        }
    }


    /// <summary>
    /// バフから増減の通知
    /// </summary>
    /// <param name="source"></param>
    /// <param name="type"></param>
    /// <param name="target"></param>
    /// <param name="val"></param>
    private void OnChangeEnableKeyPowerEffect(BuffSource source, EffectKeyPowerType type, int target, float val)
    {

        // target is an entry number and indexes the player array directly.
        ByPlayer w_byPlayer = byPlayers[target];

        switch (type)
        {
            //定数でキーパワーを増減させる場合
            case EffectKeyPowerType.CHANGE_FIXED_VAL:
                // Casting truncates toward zero, so -2.7 removes 2; positive values are added
                // without ability scaling and without the self-gain trigger.
                if (val < 0) w_byPlayer.SubKeyPowerBy(-(int)val);
                else w_byPlayer.AddKeyPower((int)val, false, false);
                break;

            //増減を率で行う場合
            case EffectKeyPowerType.CHANGE_VAL_RATE:
                w_byPlayer.ReduceKeyPowerBy(val);
                break;

            //自動でキーパワー充填
            case EffectKeyPowerType.AUTO_CHARGE_KEYPOWER:
                // Any positive value turns the auto-charge buff on; auto-charge becomes active
                // only if the player also has enough power.
                bool in_enableAutoFill = val > 0;
                w_byPlayer.IsReadyAutoCharge = in_enableAutoFill;
                var chaserUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x.EntryNumber == target);
                OnAutoCharging?.Invoke(target, in_enableAutoFill);
                w_byPlayer.IsAutoCharging = in_enableAutoFill && w_byPlayer.HasKeyPower();
                break;

            //バフ・デバフ・効果エリアのレートの適用
            default:
                w_byPlayer.RenewEffect(source, type, val);
                break;
        }
    }

    /// <summary>
    /// 自動充填状態の更新が必要か
    /// </summary>
    /// <param name="oldKey"></param>
    /// <param name="newKey"></param>
    private void ChangeAutoChargeState(int entryNumber, int oldKey, int newKey)
    {
        // Both branches notify and set IsAutoCharging from HasKeyPower, which already sees the new
        // value. With ChargeRequireNum 30, moving from 29 to 31 sets it true and moving from 31 to
        // 29 sets it false; changes that cross no boundary are ignored.
        ByPlayer w_byPlayer = byPlayers[entryNumber];
        if (w_byPlayer.IsReadyAutoCharge)
        {
            bool w_enable = w_byPlayer.HasKeyPower() ;
            //0以下から上に上がる
            if (oldKey <= 0 && newKey > 0 ||
                //継続可能キーパワーを下回った状態から上に上がる
                (oldKey < w_byPlayer.ChargeRequireNum && newKey >= w_byPlayer.ChargeRequireNum)
                )
            {
                OnAutoCharging?.Invoke(entryNumber, w_enable);
                w_byPlayer.IsAutoCharging = w_enable;
            }
            //0以上から下に下がる
            else if (newKey <= 0 && oldKey > 0 ||
                //継続可能キーパワーを上回った状態から下に下がる
                (oldKey >= w_byPlayer.ChargeRequireNum && newKey < w_byPlayer.ChargeRequireNum)
                )
            {
                //充填主状態を解除する
                OnAutoCharging?.Invoke(entryNumber, w_enable);
                w_byPlayer.IsAutoCharging = w_enable;
            }
        }
    }

    /// <summary>
    /// チャージ時間の短縮倍率を取得（サイン用）
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    public float ServerGetChargeTimeRate(int entryNumber)
    {
        // Out-of-range entry numbers or an unbuilt array return the neutral rate 1 instead of
        // throwing.
        ByPlayer w_byPlyer = byPlayers != null && 0 <= entryNumber && entryNumber < byPlayers.Length ? byPlayers[entryNumber] : null;
        if (w_byPlyer == null) return 1f;

        //チャージ短縮率を取得
        return w_byPlyer.ChargeTimeRate;
    }
    public int ServerChainCount(int entryNumber)
    {
        return byPlayers[entryNumber].TotalChainCount;
    }

    public void ClientSetChainCount(int entryNumber, int count)
    {
        byPlayers[entryNumber].TotalChainCount = count;
    }

    public bool EnableCharge(int entryNumber)
    {
        return byPlayers[entryNumber].EnableCharge;
    }

    public bool IsCharging(int entryNumber)
    {
        return byPlayers[entryNumber].IsCharging;
    }

    public bool IsAutoCharging(int entryNumber)
    {
        return byPlayers[entryNumber].IsAutoCharging;
    }

    /// <summary>
    /// Reading this consumes the trigger, so two calls for the same gain return true and then
    /// false.
    /// </summary>
    public bool IsGetTrigger(int entryNumber)
    {
        return byPlayers[entryNumber].IsGetTrigger;
    }

    /// <summary>
    /// Entering, staying and leaving all go through Stay, so repeated stays on the same point only
    /// refresh its charging state and EnableCharge.
    /// </summary>
    public void ServerGetterEnterChargePoint(int entryNumber, IChargePoint cp)    //立ち入り判定
    {
        byPlayers[entryNumber].Stay(cp);
    }

    public void ServerGetterStayChargePoint(int entryNumber, IChargePoint cp)     //滞留判定
    {
        byPlayers[entryNumber].Stay(cp);
    }

    public void ServerGetterLeaveChargePoint(int entryNumber)                     //離れたとき
    {
        byPlayers[entryNumber].Stay(null);
    }

    public bool ServerCanCharge(int entryNumber)                                  //逃げ側が自身の状態を問う
    {
        return byPlayers[entryNumber].CanUse();
    }

    public void ServerStartCharge(int entryNumber, BattleTeamDefs.EntryTeam team) //安置まで行って充填ボタン押下
    {
        UnityEngine.Debug.Log($"{GetType()} en:{entryNumber} t:{team}");
        var bp = byPlayers[entryNumber];
        // The returned task is not awaited, so this returns while the loop runs. onStart marks the
        // charge point as charging, each tick passes the multiplier to
        // MasterKeyStore.ServerCharge, and onEnd uses ?. because the player may have left the
        // point by the time the loop ends.
        bp.StartCharge(team, () =>
        {
            bp.StayChargePoint.Charging(true);
            OnChangeStateChargeKey?.Invoke(entryNumber, true);
            UnityEngine.Debug.Log($"{GetType()} ServerStartCharge isCharging:{true}");
        },
        (float mag) =>
        {
            gameMainDataStores.MasterKeyStore.ServerCharge(team, entryNumber, mag);
        },
        () =>
        {
            bp.StayChargePoint?.Charging(false);
            OnChangeStateChargeKey?.Invoke(entryNumber, false);
            UnityEngine.Debug.Log($"{GetType()} ServerStartCharge isCharging:{false}");
        });
    }

    public void ServerStopCharge(int entryNumber)
    {
        var bp = byPlayers[entryNumber];
        bp.StopCharge();
    }

    public void ServerStartAutoCharge(int entryNumber, BattleTeamDefs.EntryTeam team)     //　自動充填開始
    {
        UnityEngine.Debug.Log($"{GetType()} en:{entryNumber} t:{team}");
        var bp = byPlayers[entryNumber];
        // Same wiring as ServerStartCharge, driving the auto-charge loop instead.
        bp.StartAutoCharge(team, () =>
        {
            bp.StayChargePoint.Charging(true);
            OnChangeStateChargeKey?.Invoke(entryNumber, true);
            UnityEngine.Debug.Log($"{GetType()} ServerStartCharge isCharging:{true}");
        },
        (float mag) =>
        {
            gameMainDataStores.MasterKeyStore.ServerCharge(team, entryNumber, mag);
        },
        () =>
        {
            bp.StayChargePoint?.Charging(false);
            OnChangeStateChargeKey?.Invoke(entryNumber, false);
            UnityEngine.Debug.Log($"{GetType()} ServerStartCharge isCharging:{false}");
        });
    }

    public void ServerStopAutoCharge(int entryNumber)
    {
        var bp = byPlayers[entryNumber];
        bp.StopAutoCharge();
    }

    public int ServerGetKeyPower(int entryNumber)
    {
        return byPlayers[entryNumber].KeyPower;
    }

    /// <summary>
    /// The unit's charging visual is updated only on a transition, and before ApplyKeyPower changes
    /// IsCharging, so the comparison sees the old state.
    /// </summary>
    public void ClientSetKeyPower(int entryNumber, int keyPower, bool enableCharge, bool isCharging, bool getTrigger)
    {
        var bp = byPlayers[entryNumber];
        if (bp.IsCharging != isCharging)
        {
            gameMainDataStores.BattlePlayerUnitRoot?.KeyPowerCharging(entryNumber, isCharging);
            UnityEngine.Debug.Log($"{GetType()} ClientSetKeyPower isCharging:{isCharging}");
        }
        bp.ApplyKeyPower(keyPower, enableCharge, isCharging, getTrigger);
    }

    public int ServerGetMaxStealKeyPower(int entryNumber)
    {
        return byPlayers[entryNumber].MaxStealKeyPower;
    }

    public void ClientSetMaxStealKeyPower(int entryNumber, int keyPower)
    {
        byPlayers[entryNumber].ApplyMaxStealKeyPower = keyPower;
    }

    /// <summary>
    /// The thief gets half the target's power, rounded down, before the target is halved: a target
    /// at 41 gives 20 before scaling and keeps 41 - (int)(20 * LoseKeyPowerRate).
    /// </summary>
    public void ServerStealPlayerKeyPower(int stealEntryNumber, int targetEntryNumber)
    {
        ByPlayer SBP = byPlayers[stealEntryNumber];
        ByPlayer TBP = byPlayers[targetEntryNumber];
        int KP = TBP.KeyPower / 2;
        SBP.Steal(KP);
        TBP.Half();
    }

    public void ServerGainPlayerKeyPower(int entryNumber, int keyPower, bool getSelf)
    {
        var bp = byPlayers[entryNumber];
        // Gains given here are never scaled by the ability gain rate.
        bp.AddKeyPower(keyPower, getSelf, false);
    }

    public void DirectChangeChargeTimeRate(int entryNumber, float rate)
    {
        var bp = byPlayers[entryNumber];
        // Stores the reciprocal, so a rate of 2 halves every charge tick.
        bp.directChargeRate = 1f / rate;
    }

    public void ChangeStateAutoChange(int entryNumber, bool enable)
    {
        var bp = byPlayers[entryNumber];
        // Sets only the flag; no loop is started or stopped here.
        bp.IsAutoCharging = enable;
    }

    public void DirectSubKeyPower(int entryNumber, int power)
    {
        var bp = byPlayers[entryNumber];
        bp.SubKeyPowerBy(power);
    }

    public void SakasamaRuleGetKeypowerRate(int entryNumber, float rate)
    {
        var bp = byPlayers[entryNumber];
        bp.directGetPowerRate = rate;
    }

    public void SakasamaRuleChargeMinimumRequireKeyPower(int entryNumber, float rate)
    {
        var bp = byPlayers[entryNumber];
        // Scales the rate by 30: a rate of 2 requires 60 power before a charge can start.
        bp.ChargeRequireNum = rate * 30; //検証機３体分の値
    }
    /// <summary>
    /// Sets the fraction of 90 at or below which stop requests are ignored.
    /// </summary>
    public void SakasamaRuleChargeNotAllowedCancel(int entryNumber, float rate)
    {
        var bp = byPlayers[entryNumber];
        bp.ChargeCancelRequireRate = rate;
    }
}
