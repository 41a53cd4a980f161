/*
 * Runs every cabinet settings object through one shared lifecycle from a single persistent Unity
 * object. Startup creates that object once; its Awake calls InitBeforeLoad on every entry, then
 * Load, with a first-run or repair hook on failure, then InitAfterLoad with the current clock
 * time. Update passes the clock time to every entry each frame. The two factory methods reset
 * every entry and then save them all, passing the coin data along.
 */
using System.Collections.Generic;
using CYNEBEX;
using UnityEngine;
using Logger = CYNEBEX.Logger;

namespace TestModeSkeleton
{
    public class CabinetManager : SingletonBehaviour<CabinetManager>
    {
        public static bool IsStartup { get; private set; } = false;

        public static bool IsQCMode { get; set; } = false;

        public static bool IsEventMode => Game.unSaveData.PrivateMatch == CabinetDef.GameOptionsDef.PrivateMatch.On;

        // 各設定クラス
        public static AnalogStickCalibration AStick { get; private set; } = new AnalogStickCalibration();

        public static SoundSettings Sound { get; private set; } = new SoundSettings();

        public static GameSettings Game { get; private set; } = new GameSettings();

        public static CoinSettings Coin { get; private set; } = new CoinSettings();

        public static NetworkSettings NetWork { get; private set; } = new NetworkSettings();

        public static LanguageSettings Lang { get; private set; } = new LanguageSettings();

        public static BookKeepingSettings Book { get; private set; } = new BookKeepingSettings();

        public static ClockSettings Clock { get; private set; } = new ClockSettings();

        public static VirtualCoinSettings VirtualCoin { get; private set; } = new VirtualCoinSettings();

        public static IOCounter IOCounter { get; private set; } = new IOCounter();

        public static ServiceButtonLogSettings ServiceButtonLog { get; private set; } = new ServiceButtonLogSettings();

        private static string delconfPath = "/dev/raw/delconf";

        public static IReadOnlyDictionary<string, CabinetSerializer.Result> LoadResult => loadResult;

        /// <summary>
        /// Load outcomes are keyed by each settings object's ToString(). Static initializers run in
        /// textual order, so any property placed in the settings list below must be declared above
        /// it, or its entry would still be null.
        /// </summary>
        private static Dictionary<string, CabinetSerializer.Result> loadResult = new Dictionary<string, CabinetSerializer.Result>();

        // 新しい設定クラスを追加して所属させるしたらここに登録してね
        private static readonly List<ICabinetSettings> settings = new List<ICabinetSettings>()
        {
            AStick,
            Sound,
            Game,
            Coin,
            NetWork,
            Lang,
            Book,
            Clock,
            VirtualCoin,
            IOCounter,
            ServiceButtonLog
        };

        // DonotDestroyOnLoadされたCabinetManagerを生成する
        public static void Startup()
        {
            // The flag makes repeated calls harmless, so only one manager object is ever created
            // this way.
            if (!IsStartup)
            {
                // Adding the component builds the manager, and Unity calls its Awake at that
                // point.
                DontDestroyOnLoad(new GameObject(nameof(CabinetManager), typeof(CabinetManager)));
                IsStartup = true;
            }
        }

        // 起動時の読み込み処理
        protected override void Awake()
        {
            // Every InitBeforeLoad runs before any Load, so defaults that depend on the cabinet,
            // such as the clock offset, are set before saved files override them.
            settings.ForEach(v => v.InitBeforeLoad());
            settings.ForEach(v =>
            {
                // On any failure Read leaves the object's Data as it was, so it keeps its
                // defaults. A missing file counts as first startup; any other error goes to
                // TryToFix.
                if (!v.Load(out var result))
                {
                    if (result == CabinetSerializer.Result.FileOpenError)
                        v.FirstTimeStartup();
                    else
                        v.TryToFix(result);
                }
                loadResult[v.ToString()] = result;
            });

            // Taken after all loads, so the loaded clock offset is already applied to the time.
            var time = Clock.GetTime();

            // 読み込んだ後に初期化を必要とするクラスへの対応
            settings.ForEach(v => v.InitAfterLoad(time, Clock.Data));
        }

        // 保存処理は適宜必要なクラスが対応してどうぞ
        private void Update()
        {
            var time = Clock.GetTime();

            settings.ForEach(v => v.Update(time));
        }

        // 呼び出された瞬間に全てを工場出荷状態にして保存する
        public static void AllFactoryAndSave()
        {
            // ClockSettings and BookKeepingSettings override Factory with empty bodies, so this
            // reset leaves the clock and the counters alone.
            settings.ForEach(v => v.Factory());

            var time = Clock.GetTime();

            // Save results are ignored; a failed write only shows in the log.
            settings.ForEach(v => v.Save(time, Coin.Data));
        }

        // 呼び出された瞬間に 絶対に全てを工場出荷状態にして保存する
        public static void SuperAllFactoryAndSave()
        {
            // SuperFactory also resets the clock data and clears the AVS bookkeeping store.
            settings.ForEach(v => v.SuperFactory());

            var time = Clock.GetTime();

            settings.ForEach(v => v.Save(time, Coin.Data));

            // delconfを置いて保存されなかった値覚えてる系の物を一掃してもらう
            var fno = Avs.FsOpenW(delconfPath);
            // The file is only created and closed; nothing is written into it.
            if (!Avs.IsFsOpenSuccess(fno))
            {
                Logger.LogWarning("FileOpenErro:" + delconfPath);
                return;
            }
            Avs.FsClose(fno);
        }
    }
}
