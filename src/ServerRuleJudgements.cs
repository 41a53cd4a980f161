/*
 * Gathers the server-side rule judgements into one object whose properties the game reads. Most
 * properties start as No* placeholders and can be replaced through their setters. The constructor
 * itself creates the dash gauge, win/lose, client danger and three speed-rate judgements from the
 * shared stores. Dispose forwards to a fixed list of the held judgements, acting on whichever
 * instances are assigned at that moment.
 */
using ChaseGame;
using System;

/// <summary>
/// サーバー側のルール判定
/// </summary>
public class ServerRuleJudgements : IRuleJudgements
{
    /// <summary>
    /// サーバー側の判定に切り替わった
    /// </summary>
    public Action ChangedToServer { get; set; }

    /// <summary>ゲームフェーズの判定</summary>
    public IGameMainPhaseJudge Phase { get; set; } = new NoPhaseJudgement();

    /// <summary>ダッシュの判定</summary>
    public IDashGauge DashGauge { get; set; }

    /// <summary>ダウン時間の判定</summary>
    public ISpeedrateMultiplayUpJudgement SpeedrateMultiplayUpJudgement { get; set; }

    /// <summary>ダウン中の判定</summary>
    public ISpeedrateNonMultiplayUpJudgement SpeedrateNonMultiplayUpJudgement { get; set; }

    /// <summary>エリア効果中</summary>
    public ISpeedrateNonMultiplayUpJudgement SpeedRateByAreaEffect { get; set; }

    /// <summary>アタックの判定</summary>
    public IAttackJudgement Attack { get; set; } = new NoAttackJudgement();

    /// <summary>スタンの判定</summary>
    public IStunJudgement Stun { get; set; } = new NoStunJudgement();

    /// <summary>リスポーン判定</summary>
    public IRespawnJudgement Respawn { get; set; } = new NoRespawnJudgement();

    /// <summary>チェンジの判定</summary>
    public IRoleJudgement Role { get; set; } = new NoRoleJudgement();

    /// <summary>取得判定</summary>
    public IWinLoseTeamJudgement WinLoseTeamJudgement { get; set; }

    /// <summary>避難コイン取得判定</summary>
    public IChargePointJudgement ChargePoint { get; set; } = new NoChargePointJudgement();

    /// <summary>チェックポイント取得判定</summary>
    public ICheckPointJudgement CheckPoint { get; set; } = new NoCheckPointJudgement();

    /// <summary>シャッター判定</summary>
    public IShutterJudgement Shutter { get; set; } = new NoShutterJudgement();

    /// <summary>スキル判定</summary>
    public ISkillJudgement SkillJudgement { get; set; } = new NoSkillJudgement();

    /// <summary>アビリティ判定</summary>
    public IAbilityJudgement AbilityJudgement { get; set; } = new NoAbilityJudgement();

    /// <summary>操作キーパワー判定</summary>
    public IPlayerKeyPowerRuleJudgement PlayerKeyPowerRuleJudgement { get; set; } = new NoPlayerKeyPowerRuleJudgement();

    /// <summary>
    /// クライアント危機の判定
    /// </summary>
    public IClientDanger ClientDanger { get; set; }

    /// <summary>さかさま判定</summary>
    public ISakasamaJudgement SakasamaJudgement { get; set; }

    /// <summary>避難判定</summary>
    public IEscapeJudgement EscapeJudgement { get; set; } = new NoEscapeJudgement();

    /// <summary>
    /// アイテム
    /// </summary>
    public IItemJudgement ItemJudgement { get; set; } = new NoItemJudgement();

    /// <summary>
    /// 壊れるオブジェクトの判定
    /// </summary>
    public IBreakableObjectJudgement BreakableObject { get; set; } = new NoBreakableJudgement();

    /// <summary>アシストキル判定</summary>
    public IAssistKillJudgement AssistKillJudgement { get; set; } = new NoAssistKillJudgement();

    /// <summary>
    /// Only six judgements are built here. The rest keep their declared placeholder, or stay null
    /// for SakasamaJudgement, until something assigns them.
    /// </summary>
    public ServerRuleJudgements(IGameMainDataStores iGMDS)
    {
        DashGauge = new ServerDashGaugeJudgement(iGMDS);
        WinLoseTeamJudgement = new ServerWinLoseTeamJudgement(iGMDS);
        // ClientDanger receives only the phase, battle team and master key stores rather than the
        // whole stores object.
        ClientDanger = new ClientDanger(iGMDS.PhaseStore,iGMDS.BattleTeamStore,iGMDS.MasterKeyStore);
        SpeedrateMultiplayUpJudgement = new SpeedrateMultiplayUpJudgement(iGMDS);
        SpeedrateNonMultiplayUpJudgement = new SpeedrateNonMultiplayUpJudgement(iGMDS);
        SpeedRateByAreaEffect = new SpeedrateByAreaEffect(iGMDS);
    }

    public void Dispose()
    {
        // Each listed property is called directly, so every one must hold an instance by now. The
        // declared placeholders and the constructor cover this unless a setter stored null.
        Phase.Dispose();
        Stun.Dispose();
        Respawn.Dispose();
        Shutter.Dispose();
        // DashGauge and the three speed-rate judgements have no declared placeholder, so disposing
        // them relies on the constructor having set them.
        DashGauge.Dispose();
        ChargePoint.Dispose();
        CheckPoint.Dispose();
        SpeedrateMultiplayUpJudgement.Dispose();
        SpeedrateNonMultiplayUpJudgement.Dispose();
        SpeedRateByAreaEffect.Dispose();
        WinLoseTeamJudgement.Dispose();
        SkillJudgement.Dispose();
        PlayerKeyPowerRuleJudgement.Dispose();
        EscapeJudgement.Dispose();
        // Exactly these fifteen judgements are disposed. Role, Attack, AbilityJudgement,
        // ItemJudgement, BreakableObject, ClientDanger and SakasamaJudgement are not disposed by
        // this method.
        AssistKillJudgement.Dispose();
    }
}
