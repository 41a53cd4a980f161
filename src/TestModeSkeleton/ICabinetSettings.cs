using System;

namespace TestModeSkeleton
{
    /// <summary>
    /// Cabinet setting lifecycle: InitBeforeLoad, then Load, then InitAfterLoad, with TryToFix if
    /// Load reported damage.
    /// </summary>
    public interface ICabinetSettings
    {
        /// <summary>
        /// セーブデータをロードする前に行う初期化。
        /// </summary>
        void InitBeforeLoad();

        /// <summary>
        /// 時間、コインのセーブデータをロードした後に行う初期化。
        /// </summary>
        void InitAfterLoad(DateTime time, ClockSettings.SaveData clock);

        /// <summary>
        /// 初回起動時に行う処理。
        /// </summary>
        void FirstTimeStartup();

        /// <summary>
        /// セーブファイルのが壊れていた時は結果に応じて修正する。
        /// </summary>
        void TryToFix(CabinetSerializer.Result result);

        /// <summary>
        /// 1秒毎に更新する処理。
        /// 日付が変わった時の処理もここで行う。
        /// </summary>
        void Update(DateTime time);

        /// <summary>
        /// ゲーム演出等を一通り確認する時に行う処理。
        /// </summary>
        void Factory();

        /// <summary>
        /// 確認、ロケテスト(S1)の前に出荷して検証する時に行う処理。
        /// </summary>
        void SuperFactory();

        /// <summary>
        /// 各設定を保存する。
        /// </summary>
        /// <returns>保存に成功したらtrue。</returns>
        bool Save(DateTime time, CoinSettings.SaveData coin);

        /// <summary>
        /// 全ての設定をロードする。
        /// </summary>
        /// <returns>ロードに成功したらtrue。</returns>
        bool Load(out CabinetSerializer.Result result);
    }
}
