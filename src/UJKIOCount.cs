using CYNEBEX;
using TestModeSkeleton;
using UnityEngine;

/// <summary>
/// UJKキャビの筐体IO使用状況管理
/// </summary>
public class UJKIOCount : MonoBehaviour {
    private static UJKIOCount _instance;

    public static UJKIOCount instance {
        get { return _instance; }
    }

    // IO使用状況計測をスタートさせた時間
    public System.DateTime StartTime {
        get; protected set;
    }

    private void Start() {
        _instance = this;

        // Counting only runs when CYNEBEX is active; StartTime stays default otherwise.
        if (CynebexInstance.isActive) {
            CabinetManager.IOCounter.Start();
            StartTime = Avs.GetDateTime(CYNEBEX.AvsTypes.AVS_CLOCK.STBCLOCK);
        }
    }

    private void OnDestroy() {
        _instance = null;
    }

    public void Add(IOCounter.Kind kind, uint cnt) {
        if (CynebexInstance.isActive) {
            CabinetManager.IOCounter.Add(kind, cnt);
        }
    }

    /// <summary>
    /// ゲームプレイ終了時に呼び出してください。
    /// </summary>
    public void EndAndSave() {
        if (CynebexInstance.isActive) {
            CabinetManager.IOCounter.EndAndSave();
        }
    }

    /// <summary>
    /// 各種IO操作実行回数計測管理用インスタンスから
    /// 指定したIOカウント種別のカウント値を返す
    /// </summary>
    /// <param name="kind">カウント種別</param>
    /// <returns>カウント値(回)</returns>
    public uint getIOCount(IOCounter.Kind kind) {
        // Unlike the other members, this reads the counter even when CYNEBEX is inactive.
        return CabinetManager.IOCounter.getIOCount(kind);
    }
}
