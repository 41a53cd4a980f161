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
        // Holds the stores only; nothing else is done with them.
        this.gameMainDataStores = iGMDS;
    }

    #region IDisposable Support
    /// <summary>破棄</summary>
    public void Dispose()
    {
        this.gameMainDataStores = null;
    }
    #endregion
}
