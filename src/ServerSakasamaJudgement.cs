/// <summary>
/// サーバー側のさかさま判定
/// </summary>
public class ServerSakasamaJudgement : ISakasamaJudgement
{
    /// <summary>ゲームメインデータストア</summary>
    private IGameMainDataStores gameMainDataStores;

    /// <summary>コンストラクタ</summary>
    /// <param name="iGMDS">ゲームメインデータストア</param>
    public ServerSakasamaJudgement(IGameMainDataStores iGMDS)
    {
        // Holds the stores; IsClear reads the phase from them.
        this.gameMainDataStores = iGMDS;
    }

    /// <summary>ゲームが終了しているかどうか</summary>
    public bool IsClear => gameMainDataStores != null && GameMainPhaseDefine.Phase.BattleIsOver <= gameMainDataStores.PhaseStore.Phase;

    #region IDisposable Support
    /// <summary>破棄</summary>
    public void Dispose()
    {
        this.gameMainDataStores = null;
    }
    #endregion
}
