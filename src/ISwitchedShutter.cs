using System;
using UnityEngine;

/// <summary>
/// Switched shutter. It goes Show, then Closed, then Crashed. The server drives it, and clients
/// apply the NetState and hit count it sends. ServerAddDamage returns false when no damage is
/// applied, and forceBreak deals enough damage to break it. OnStateChange passes the previous
/// state, the new state and an int.
/// </summary>
public interface ISwitchedShutter
{
    /// <summary>
    /// 同期用に必要な番号
    /// </summary>
    int Id { get; set; }
    
    /// <summary>
    /// 被弾ルール上でのダメージ量
    /// </summary>
    int Damage { get; }

    /// <summary>
    /// シャッターが通知される起爆処理 シャッターに入るとShutterCloseShockが別途持つOnEnterPlayerが発火する。
    /// </summary>
    IShutterCloseShock CloseShock { get; }

    /// <summary>
	/// シャッターの状態
    /// </summary>
    ISwitchedShutter.State ShutterState { get; }

    /// <summary>
    /// シャッターが閉じるのと同時に挟まった人
    /// </summary>
    int CloseCrashEntryNumver { get; }

    /// <summary>
	/// ステージ配置時の動き
    /// </summary>
    void ServerStay();
    
    /// <summary>
	/// 指定したプレイヤーによってシャッターが閉まる
    /// </summary>
    void ServerClose(int wakeupEntryNumber);

    /// <summary>
    /// ダメージを付与する
    /// </summary>
    /// <param name="attackEn">リザルトの統計用処理</param>
    /// <param name="forceBreak">強制的に破壊じょうだいのダメージを与える</param>
    /// <returns>付与出来たらtrue</returns>
    bool ServerAddDamage(int attackEn, bool forceBreak = false);
    
    /// <summary>
    /// サーバーから受け取った情報をクライアントに適応させる
    /// </summary>
    void ClientApply(NetState state, int hitCount);

    /// <summary>
	/// ロールが切り替わった時にもMethod
    /// </summary>
    void RoleChange();

    /// <summary>
    /// シャッターの上に居続けるプレイヤー、
    /// </summary>
    /// <returns></returns>
    Action<ISwitchedShutter, Collider> OnTriggerStayPlayer { get; set; }
    
    /// <summary>
    /// シャッターの上に居続けるプレイヤー、
    /// </summary>
    /// <returns></returns>
    Action<ISwitchedShutter, Collider> OnTriggerExitPlayer { get; set; }
    
    /// <summary>
    /// シャッターの状態を切り替える時 previous, newState
    /// </summary>
    /// <returns></returns>
    Action<ISwitchedShutter, ISwitchedShutter.State, ISwitchedShutter.State, int> OnStateChange { get; set; }
    
    /// <summary>
    /// Position of the shutter.
    /// </summary>
    Transform Transform { get; }
    
    #region Enum
    /// <summary>
    /// Compact sync form combining the state with the hit count: Show, then Closed and Crashed each
    /// with 0 to 5. The values are sent, so they must stay fixed.
    /// </summary>
    public enum NetState
    {
        /// <summary>
        /// Shutter open, with no hits.
        /// </summary>
        Show = 0,
        /// <summary>
        /// Closed with 0.
        /// </summary>
        Closed0 = 1,
        /// <summary>
        /// Closed with 1.
        /// </summary>
        Closed1 = 2,
        /// <summary>
        /// Closed with 2.
        /// </summary>
        Closed2 = 3,
        /// <summary>
        /// Closed with 3.
        /// </summary>
        Closed3 = 4,
        /// <summary>
        /// Closed with 4.
        /// </summary>
        Closed4 = 5,
        /// <summary>
        /// Closed with 5.
        /// </summary>
        Closed5 = 6,
        /// <summary>
        /// Crashed with 0.
        /// </summary>
        Crashed0 = 7,
        /// <summary>
        /// Crashed with 1.
        /// </summary>
        Crashed1 = 8,
        /// <summary>
        /// Crashed with 2.
        /// </summary>
        Crashed2 = 9,
        /// <summary>
        /// Crashed with 3.
        /// </summary>
        Crashed3 = 10,
        /// <summary>
        /// Crashed with 4.
        /// </summary>
        Crashed4 = 11,
        /// <summary>
        /// Crashed with 5.
        /// </summary>
        Crashed5 = 12
    } 
    
    /// <summary>
    /// Logical shutter state.
    /// </summary>
    public enum State
    {
        /// <summary>
        /// Shutter open.
        /// </summary>
        Show = 0,
        /// <summary>
        /// Shutter closed.
        /// </summary>
        Closed = 1,
        /// <summary>
        /// Shutter destroyed.
        /// </summary>
        Crashed = 2
    }
    
    #endregion
}
