/*
 * Decides on the server whether a player may charge key power, and starts or stops manual and AI
 * charging through the key power store. CanCharge checks the game phase, the member's role and
 * whether the team's master key store is full, then defers to the store's own server check. The
 * Try methods consult only that store check and a charging flag, so callers that need the phase
 * and role rules must call CanCharge first. The stores object is held from construction until
 * Dispose clears it, and no method may be called after that.
 */
using ChaseGame;

/// <summary>
/// サーバー側の操作キーパワーの判定
/// </summary>
public class ServerPlayerKeyPowerRuleJudgement : IPlayerKeyPowerRuleJudgement
{
    /// <summary>ゲームメインデータストアたち</summary>
    private IGameMainDataStores gameMainDataStores;

    /// <summary>コンストラクタ</summary>
    /// <param name="iGMDS">ゲームメインデータストアたち</param>
    public ServerPlayerKeyPowerRuleJudgement(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
    }

    #region IDisposable Support
    /// <summary>破棄</summary>
    public void Dispose()
    {
        gameMainDataStores = null;
    }
    #endregion

    /// <summary>キーパワーチャージできるか</summary>
    /// <param name="entryNumber">エントリー番号</param>
    /// <returns>キーパワーチャージできるならtrue</returns>
    public bool CanCharge(int entryNumber)
    {
        // Charging is allowed only in Normal, OverTime and SuddenDeath, and in the two matchmaking
        // phases below. Every other phase falls through to false.
        if (gameMainDataStores.PhaseStore.Phase == GameMainPhaseDefine.Phase.Normal
        || gameMainDataStores.PhaseStore.Phase == GameMainPhaseDefine.Phase.OverTime
        || gameMainDataStores.PhaseStore.Phase == GameMainPhaseDefine.Phase.SuddenDeath)
        {
            IBattleTeamMember member = gameMainDataStores.BattleTeamStore.Member(entryNumber);
            // Only members in the Getter role may charge. Any other role is refused before the key
            // stores are consulted.
            if (member.Role != ChaseGame.GameConstants.Role.Getter) return false;
            // Once the master key store reports the member's team as full, no further charging is
            // allowed for that team's members.
            if (gameMainDataStores.MasterKeyStore.IsFull(member.Team)) return false;
            return gameMainDataStores.PlayerKeyPowerStore.ServerCanCharge(entryNumber);
        }
        else if (gameMainDataStores.PhaseStore.Phase == GameMainPhaseDefine.Phase.MatchMaking
        || gameMainDataStores.PhaseStore.Phase == GameMainPhaseDefine.Phase.MatchTeamMaking)
        {
            // The matchmaking phases apply the same three checks as the battle phases above, in
            // the same order.
            IBattleTeamMember member = gameMainDataStores.BattleTeamStore.Member(entryNumber);
            if (member.Role != ChaseGame.GameConstants.Role.Getter) return false;
            if (gameMainDataStores.MasterKeyStore.IsFull(member.Team)) return false;
            return gameMainDataStores.PlayerKeyPowerStore.ServerCanCharge(entryNumber);
        }

        return false;
    }

    /// <summary>キーパワーチャージ処理</summary>
    /// <param name="entryNumber">エントリー番号</param>
    public void TryCharge(int entryNumber)
    {
        IBattleTeamMember member = gameMainDataStores.BattleTeamStore.Member(entryNumber);
        bool can = gameMainDataStores.PlayerKeyPowerStore.ServerCanCharge(entryNumber);
        bool is_charging = gameMainDataStores.PlayerKeyPowerStore.IsCharging(entryNumber);
        // A charge starts only when the store allows it and the player is not already charging, so
        // repeated calls while a charge runs do not restart it.
        if (can && !is_charging)
            gameMainDataStores.PlayerKeyPowerStore.ServerStartCharge(entryNumber, member.Team);
    }

    /// <summary>キーパワーチャージキャンセル処理</summary>
    /// <param name="entryNumber">エントリー番号</param>
    public void TryCancel(int entryNumber)
    {
        // Stopping is delegated without any check; the store decides what happens when no charge
        // is running.
        gameMainDataStores.PlayerKeyPowerStore.ServerStopCharge(entryNumber);
    }

    /// <summary>AIがチャージ開始</summary>
    /// <param name="entryNumber">エントリー番号</param>
    public void TryAutoCharge(int entryNumber)
    {
        IBattleTeamMember member = gameMainDataStores.BattleTeamStore.Member(entryNumber);
        bool can = gameMainDataStores.PlayerKeyPowerStore.ServerCanCharge(entryNumber);
        bool is_charging = gameMainDataStores.PlayerKeyPowerStore.IsAutoCharging(entryNumber);
        // The AI path tests its own auto-charge flag, separate from the manual charging flag,
        // before starting an auto charge for the member's team.
        if (can && !is_charging)
            gameMainDataStores.PlayerKeyPowerStore.ServerStartAutoCharge(entryNumber, member.Team);
    }

    /// <summary>AIがチャージキャンセル</summary>
    /// <param name="entryNumber">エントリー番号</param>
    public void TryCancelAutoCharge(int entryNumber)
    {
        // The AI cancel mirrors TryCancel but stops only the auto charge.
        gameMainDataStores.PlayerKeyPowerStore.ServerStopAutoCharge(entryNumber);
    }
}
