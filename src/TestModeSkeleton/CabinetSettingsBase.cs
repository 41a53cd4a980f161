/*
 * Sets the shared shape of every cabinet settings class: a data object that resets itself through
 * Default, and lifecycle hooks that CabinetManager calls in a fixed order. Save and Load go
 * through CabinetSerializer with the class's Label as the file name.
 */
using System;

namespace TestModeSkeleton
{
    // キャビネット設定が持つべきデータクラスの基底
    public abstract class CabinetSaveDataBase
    {
        /// <summary>
        /// Calling Default here means every new instance, including one made for deserialization,
        /// starts from the default values.
        /// </summary>
        public CabinetSaveDataBase()
        {
            Default();
        }

        // オプションの初期値をここに書き込んでや
        public abstract void Default();
    }

    // キャビネット設定の基底クラス
    public abstract class CabinetSettingsBase<T> : ICabinetSettings where T : CabinetSaveDataBase, new()
    {
        public abstract string Label { get; }

        public T Data { get => data; set => data = value; }
        /// <summary>
        /// Created at construction, so Data is never null before Load; a failed Load keeps this
        /// default object.
        /// </summary>
        private T data = new T();

        // 読み込み前処理(CabinetManager.Awake()の初め)
        public virtual void InitBeforeLoad() { }

        // 読み込み後処理（適切な時間の型が来る）
        public virtual void InitAfterLoad(DateTime time, ClockSettings.SaveData clock) { }

        // 読み込みが失敗した初回に呼び出される（ファイル生成どやられるまでに呼ばれる）
        public virtual void FirstTimeStartup() { }

        // 読み込みに失敗した際に呼び出される。初回時は呼ばれない
        public virtual void TryToFix(CabinetSerializer.Result result) { }

        // CabinetManager.Updateでフレーム更新する
        public virtual void Update(DateTime time) { }

        // 工場出荷状態にする
        public virtual void Factory() { Data.Default(); }

        // 必ず工場出荷状態にする
        public virtual void SuperFactory() { Data.Default(); }

        // 保存処理
        public virtual bool Save(DateTime time = new DateTime(), CoinSettings.SaveData coin = null)
        {
            return CabinetSerializer.Write(this.Label, this.Data, out _);
        }

        // 読み込み処理
        public virtual bool Load(out CabinetSerializer.Result result)
        {
            // Passes the field by ref so a successful read replaces the data object as a whole.
            return CabinetSerializer.Read(this.Label, ref this.data, out result);
        }
    }
}
