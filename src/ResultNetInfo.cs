using ChaseGame;

/// <summary>
/// リザルト時のネットワーク情報のコレクション。
/// 1バイトを超えるデータは送れない。
/// </summary>
public class ResultNetInfo
{
    /// <summary>
    /// リザルト時のネットワーク情報
    /// </summary>
    public ResultPlayerNetInfo[] PlayerNetInfos;
    /// <summary>
    /// リザルト確定しているか
    /// </summary>
    public bool IsFixed { get; set; }
    /// <summary>
    /// 引き分けかどうか
    /// </summary>
    public bool IsDraw { get; set; }
    /// <summary>
    /// 勝ったチーム
    /// </summary>
    public BattleTeamDefs.EntryTeam WinTeam { get; set; }
    /// <summary>
    /// エントリーチーム毎の役割（ゲッター・キーラ同じならイーブン）
    /// </summary>
    public GameConstants.Role[] TeamRoles { get; set; }

    /// <summary>
    /// mvpのエントリー番号（見つからない場合は-1）
    /// </summary>
    public int MvpEntryNumber;

    /// <summary>
    /// コンストラクタ。初期化する。
    /// </summary>
    public ResultNetInfo()
    {
        // Index 0 and 1 are the two entry teams; Serialize reads both slots, so the array must
        // always have two entries.
        TeamRoles = new GameConstants.Role[2];
        // 生成時に参照を作ってしまうので注意する必要がある。
        PlayerNetInfos = new ResultPlayerNetInfo[6];
        for (int ii = 0; ii < PlayerNetInfos.Length; ++ii)
        {
            PlayerNetInfos[ii] = new ResultPlayerNetInfo();
        }

    }
    /// <summary>
    /// このリザルト情報をシリアライズして、バイナリに変換して返す。
    /// </summary>
    /// <returns></returns>
    public byte Serialize()
    {
        // Bit layout: 0 IsFixed, 1 IsDraw, 2 WinTeam is TeamB, 3 and 4 each team's role is Getter,
        // and 5 to 7 the low three bits of MvpEntryNumber. An MVP of -1 is masked to 7, and
        // Deserialize turns 7 back into -1.
        return (byte)((IsFixed ? 1 : 0)
            | ((IsDraw ? 1 : 0) << 1)
            | (((WinTeam == BattleTeamDefs.EntryTeam.TeamB) ? 1 : 0) << 2)
            | (((TeamRoles[0] == GameConstants.Role.Getter) ? 1 : 0) << 3)
            | (((TeamRoles[1] == GameConstants.Role.Getter) ? 1 : 0) << 4)
            | ((MvpEntryNumber & 7) << 5));
    }
    /// <summary>
    /// バイナリから情報を復元する。
    /// </summary>
    /// <param name="val"></param>
    public void Deserialize(byte val)
    {
        IsFixed = ((val >> 0) & 1) != 0;
        IsDraw = ((val >> 1) & 1) != 0;
        // Rebuilds the enums from a single bit, so this assumes the enum values for these are 0
        // and 1 and that they match the Serialize test. Any other role comes back as the value 0.
        WinTeam = (BattleTeamDefs.EntryTeam)((val >> 2) & 1);
        TeamRoles[0] = (GameConstants.Role)((val >> 3) & 1);
        TeamRoles[1] = (GameConstants.Role)((val >> 4) & 1);
        int mvp = (val >> 5) & 7;
        MvpEntryNumber = (mvp == 7) ? -1 : mvp;
    }
}
