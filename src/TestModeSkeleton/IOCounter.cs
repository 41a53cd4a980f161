/*
 * Counts input events during one play and folds each finished play into saved per-kind totals.
 * Start opens a fresh OnePlayRecord, and Add raises its counters. EndAndSave adds every kind's
 * count to the sum, minimum and maximum in SaveData, increments the play count, saves at once and
 * drops the record. Records are indexed by the ordinal of Kind, so the saved array needs one entry
 * per Kind, which InitAfterLoad restores for older save files. Factory keeps the totals; only
 * SuperFactory clears them.
 */
using System.Linq;

using CYNEBEX;

namespace TestModeSkeleton
{
    public class IOCounter : CabinetSettingsBase<IOCounter.SaveData>
    {
        //カウント対象の入力演出の種別
        public enum Kind
        {
            AnalogStick_Op_U,
            AnalogStick_Op_D,
            AnalogStick_Op_L,
            AnalogStick_Op_R,
            JoyStickButton_Op,
            Trackball_Op_X,
            Trackball_Op_Y,
            Trackball_Mv_X,
            Trackball_Mv_Y,
        }

        //1プレイ中の各演出の記録
        public class OnePlayRecord
        {
            //種別から記録値へのアクセサ
            public uint this[Kind kind]
            {
                // Indexed by Kind's ordinal into an array sized to the enum length; every count
                // starts at zero.
                get { return counts[(int)kind]; }
                set { counts[(int)kind] = value; }
            }

            uint[] counts = new uint[TestModeUtility.EnumLength<Kind>()];
        }

        //各種別の記録値を管理するクラス
        public class SaveData : CabinetSaveDataBase
        {
            //プレイ回数 (int.Maxを超えることはさすがに無さそうだけど…)
            public ulong count;

            //個別の記録(一種別)
            public class Record
            {
                //合算値
                public ulong sum;

                //最小値
                public uint min;

                //最大値
                public uint max;

                //標準コンストラクタ
                public Record() { Default(); }

                //デフォルトの値にする
                public void Default()
                {
                    sum = 0;
                    // min starts at uint.MaxValue so the first Add replaces it; with no plays
                    // recorded, min reads uint.MaxValue and max reads 0.
                    min = uint.MaxValue;
                    max = 0;
                }

                //記録を追加する
                public void Add(uint value)
                {
                    // Example: adding 4 then 2 gives sum 6, min 2 and max 4.
                    sum += value;
                    min = System.Math.Min(min, value);
                    max = System.Math.Max(max, value);
                }
            }
            //共通の各種記録
            public Record[] records = 
                    new Record[] {
                        new Record(), new Record(), new Record(), new Record(), new Record(),
                        new Record(), new Record(), new Record(), new Record(),
                     };

            /// <summary>
            /// Resets each record in place; the ToList copy still holds the same Record objects.
            /// </summary>
            override public void Default()
            {
                records.ToList().ForEach( r => r.Default() );
                count = 0;
            }

            //１プレイの記録を追加する。
            //プレイ回数も++される。
            public void Add(OnePlayRecord oneplay)
            {
                // Every Kind value is added, zeros included, so a kind unused in a play pulls its
                // minimum down to 0.
                foreach (Kind kind in System.Enum.GetValues(typeof(Kind)))
                {
                    records[(int)kind].Add(oneplay[kind]);
                }
                ++count;
            }
        }

        //このクラスでデータの保存を行うための仮ID
        override public string Label { get { return "ioc"; } }

        override public void InitAfterLoad(System.DateTime time, ClockSettings.SaveData clock)
        {
            //セーブファイルの形式変更によるコレクションサイズの差を解消する
            if(Data.records.Length < TestModeUtility.EnumLength<Kind>())
            {
                // Array.Resize keeps the existing records and leaves the new slots null, which the
                // loop below fills.
                System.Array.Resize(ref Data.records, TestModeUtility.EnumLength<Kind>());
            }
            for(int i = 0; i < Data.records.Length; ++i)
            {
                if (Data.records[i] == null)
                {
                    Data.records[i] = new SaveData.Record();
                }
            }
        }

        //Playerごとの最小・平均・最大を記録するものなので
        //Playerごとの情報はリセットしてはいけない。
        override public void Factory() {}

        //これはリセットボタンでユーザが実行しうるもの
        override public void SuperFactory() { Data.Default(); }

        //集計を開始する。
        //集計終了前に複数回コールした場合はリセットされる。
        public void Start()
        {
            // Calling Start again before EndAndSave discards the counts gathered so far.
            if (current != null)
            {
                current = null;
                Logger.Log("集計データを破棄します。");
            }
            current = new OnePlayRecord();
        }

        //集計を終了し、その結果を保存する。
        public void EndAndSave()
        {
            // Without a prior Start this logs an error and records nothing.
            if (current == null)
            {
                Logger.LogError("Start()をコールする必要があります。");
                return;
            }
            Data.Add(current);
            //ゲームが異常終了しても発生した記録を無駄にしないように
            //即座にセーブする。
            Save();
            current = null;
        }

        //１プレイ中の記録を行う。
        public void Add(Kind kind, uint value = 1)
        {
            // Counts made outside a Start/EndAndSave pair are dropped with an error log.
            if (current == null)
            {
                Logger.LogError("Start()をコールする必要があります。");
                return;
            }
            current[kind] += value;
        }

        // プレイ毎の記録にある指定の入力演出の回数取得
        // (プレー中の値を取得するためのものです。集計データなどは含みません)
        public uint getIOCount(Kind kind)
        {
            // Only valid between Start and EndAndSave, since it reads the in-progress record
            // directly.
            return current[kind];
        }

        OnePlayRecord current;
    }
}
