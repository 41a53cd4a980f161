/*
 * Defines serializable progress records for single events, all built on EventDataBase, which
 * supplies progress, count and a dirty flag kept out of serialization. Each subclass adds its own
 * counters, flags and lists. Its constructor sets counters to 0 and lists to new empty lists, and
 * flags stay false, so a newly created record holds no null lists. CollectionEventData adds the
 * list of finished spot IDs, which Event2303Data and Event2306Data inherit next to their own
 * per-phase fields.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    /// <summary>
    /// イベント基底クラス
    /// </summary>
    public class EventDataBase
    {
        /// <summary>
        /// A const is static, so it belongs to the type rather than to a record and is not written
        /// out with it; each derived class shares this one value.
        /// </summary>
        public const int Version = 230217;

        /// <summary>進行度</summary>
        public float progress;

        /// <summary>
        /// 回収数
        /// コレクションイベント以外には直接関係ないが
        /// 汎用調査ゲームイベントで利用しているので共通＆クソ強クエストでも利用しているので消せない。
        /// </summary>
        public int count;

        /// <summary>データが変化したフラグ</summary>
        [global::System.NonSerialized]
        public bool dirty;
    }

    /// <summary>
    /// Base for events that track finished spots; its constructor resets count and creates an empty
    /// remains list.
    /// </summary>
    public class CollectionEventData : EventDataBase
    {
        public List<int> remains;     //実行済みのスポットID一覧

        /// <summary>
        /// Runs before the constructors of Event2303Data and Event2306Data, so their inherited
        /// count and remains are reset as well.
        /// </summary>
        public CollectionEventData()
        {
            this.count = 0;
            this.remains = new List<int>();
        }
    }

    /// <summary>
    /// 2201イベント保存用クラス
    /// </summary>
    [global::System.Serializable]
    public class Event2301Data : EventDataBase
    {
        /// <summary>
        /// Same fields as the nested Event2301Data in EventData220117, whose base has only Version
        /// and no progress, count or dirty.
        /// </summary>
        public int runDistance;        //ゲートボール飛ばした量
        public bool isStartEvent;           //イベントを開始しているか

        public Event2301Data()
        {
            this.runDistance = 0;
            this.isStartEvent = false;
        }
    }

    // 2202 Event Data
    [global::System.Serializable]
    public class Event2302Data : EventDataBase
    {
        /// <summary>
        /// numbers starts as an empty list rather than null, so callers can add to it straight
        /// away.
        /// </summary>
        public int bingoCard;
        public List<int> numbers;
        public Event2302Data()
        {
            this.bingoCard = 0;
            this.numbers = new List<int>();
        }
    }

    [global::System.Serializable]
    public class Event2303Data : CollectionEventData
    {
        /// <summary>
        /// Two phases each keep their own count and finished-spot list in addition to the inherited
        /// count and remains.
        /// </summary>
        public int first_count;             //第１弾獲得数
        public List<int> first_remains;     //第１弾実行済みのスポットID一覧

        public int second_count;            //第２弾獲得数
        public List<int> second_remains;    //第２弾実行済みのスポットID一覧

        public Event2303Data()
        {
            this.first_count = 0;
            this.second_count = 0;
            this.first_remains = new List<int>();
            this.second_remains = new List<int>();
        }
    }

    /// <summary>
    /// 2204 ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2304Data : EventDataBase
    {
        /// <summary>
        /// Same shape as Event2301Data: an int distance and a start flag that begins false.
        /// </summary>
        public int runDistance;        //マラソンの実施距離
        public bool isStartEvent;           //イベントを開始しているか

        public Event2304Data()
        {
            this.runDistance = 0;
            this.isStartEvent = false;
        }
    }

    /// <summary>
    /// 2205 ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2305Data : EventDataBase
    {
        /// <summary>
        /// acquiredRewardCount starts at 0, pointStatus as an empty list, and isStartEvent is set
        /// false explicitly.
        /// </summary>
        public int acquiredRewardCount;         // 入手しているQのかけらの数
        public List<int> pointStatus;           // イベントポイント画面の各ポイントの状態
        public bool isStartEvent;               // イベントを開始しているか   

        public Event2305Data()
        {
            this.acquiredRewardCount = 0;
            this.pointStatus = new List<int>();
            this.isStartEvent = false;
        }
    }

    /// <summary>
    /// 2206 ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2306Data : CollectionEventData
    {
        //第１弾データ
        public int firstWeddingCount;           //左下の通貨所持数
        /// <summary>
        /// Each phase pairs a currency count with a list of acquired-item entries; isStartEvent is
        /// not set in the constructor and keeps the C# default of false.
        /// </summary>
        public List<int> firstAcquiredItems;    //アイテムの獲得状態
        //第２弾データ
        public int secondWeddingCount;          //左下の通貨所持数
        public List<int> secondAcquiredItems;   //アイテムの獲得状態
        public bool isStartEvent;               // イベントを開始しているか

        public Event2306Data()
        { 
            this.firstWeddingCount = 0;
            this.secondWeddingCount = 0;
            this.firstAcquiredItems = new List<int>();
            this.secondAcquiredItems = new List<int>();
        }
    }

    /// <summary>
    /// 2207 ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2307Data : EventDataBase
    {
        /// <summary>
        /// Unlike Event2308Data and Event2309Data, each phase stores item progress as a single
        /// float rather than a list of item entries.
        /// </summary>
        public int firstIceCount;               // 第一弾の左下の通貨所持数
        public int secondIceCount;              // 第二弾の左下の通貨所持数
        public bool isStartEvent;               // イベントを開始しているか
        public float firstItemProgress;         // 第一弾の獲得済アイテムデータ
        public float secondItemProgress;        // 第二弾の獲得済アイテムデータ

        public Event2307Data()
        {
           this.firstIceCount = 0;
           this.secondIceCount = 0; 
           this.isStartEvent = false;
           this.firstItemProgress = 0;
           this.secondItemProgress = 0;
        }
    }

    /// <summary>
    /// 2307_QuizMontholyAdventure ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2307QMAData : EventDataBase
    {
        /// <summary>
        /// Only stampCount is added; Event2309TALBETOR2023Data has the same single field.
        /// </summary>
        public int stampCount;        //獲得スタンプ数

        public Event2307QMAData()
        {
            this.stampCount = 0;
        }
    }

    /// <summary>
    /// 2308 ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2308Data : EventDataBase
    {
        /// <summary>
        /// Event2308Data and Event2309Data share the same fields and initial values: two zero
        /// counters, two empty lists and a false start flag.
        /// </summary>
        public int firstCurrencyCount;               // 第一弾の左下の通貨所持数
        public List<int> firstAcquiredItems;         // 第一弾の獲得済アイテムデータ
        public int secondCurrencyCount;              // 第二弾の左下の通貨所持数
        public List<int> secondAcquiredItems;        // 第二弾の獲得済アイテムデータ
        public bool isStartEvent;               // イベントを開始しているか

        public Event2308Data()
        {
            this.firstCurrencyCount = 0;
            this.secondCurrencyCount = 0;
            this.firstAcquiredItems = new List<int>();
            this.secondAcquiredItems = new List<int>();
            this.isStartEvent = false;
        }
    }

    /// <summary>
    /// 2309 ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2309Data : EventDataBase
    {
        public int firstCurrencyCount;               // 第一弾の左下の通貨所持数
        public List<int> firstAcquiredItems;         // 第一弾の獲得済アイテムデータ
        public int secondCurrencyCount;              // 第二弾の左下の通貨所持数
        public List<int> secondAcquiredItems;        // 第二弾の獲得済アイテムデータ
        public bool isStartEvent;                    // イベントを開始しているか

        public Event2309Data()
        {
            this.firstCurrencyCount = 0;
            this.secondCurrencyCount = 0;
            this.firstAcquiredItems = new List<int>();
            this.secondAcquiredItems = new List<int>();
            this.isStartEvent = false;
        }
    }

    /// <summary>
    /// 2310 HalloweenEvent ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2310HalloweenData : EventDataBase
    {
        /// <summary>
        /// Event2310HalloweenData and Event2312ChristmasData share this layout: one chosen card
        /// number, a list of opened numbers and a list of acquired items.
        /// </summary>
        public int bingoCardNumber;                 // ビンゴの選択番号
        public List<int> openedNumbers;             // ビンゴ結果のフォルダー番号
        public List<int> acquiredItems;             // アイテムの獲得済アイテムデータ
        public bool isStartEvent;                   // イベントを開始しているか

        public Event2310HalloweenData()
        {
            this.bingoCardNumber = 0;
            this.openedNumbers = new List<int>();
            this.acquiredItems = new List<int>();
            this.isStartEvent = false;
        }
    }

    /// <summary>
    /// 2311 鬼のよっちんどイベント ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2311YocchandoData : EventDataBase
    {
        /// <summary>
        /// Single-phase record: one currency counter starting at 0, one item list starting empty
        /// and a false start flag.
        /// </summary>
        public int currencyCount;                   // チョコの通貨獲得数
        public List<int> acquiredItems;             // アイテムの獲得済アイテムデータ
        public bool isStartEvent;                   // イベントを開始しているか

        public Event2311YocchandoData()
        {
            this.currencyCount = 0;
            this.acquiredItems = new List<int>();
            this.isStartEvent = false;
        }
    }

    /// <summary>
    /// 2312 こころにあかりをともすクリスマスイベント ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2312ChristmasData : EventDataBase
    {
        public int bingoCardNumber;                 // ビンゴの選択番号
        public List<int> openedNumbers;             // ビンゴ結果のフォルダー番号
        public List<int> acquiredItems;             // アイテムの獲得済アイテムデータ
        public bool isStartEvent;                   // イベントを開始しているか

        public Event2312ChristmasData()
        {
            this.bingoCardNumber = 0;
            this.openedNumbers = new List<int>();
            this.acquiredItems = new List<int>();
            this.isStartEvent = false;
        }
    }

    /// <summary>
    /// 2312 1周年記念イベント ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2312FirstAnniversaryData : EventDataBase
    {
        /// <summary>
        /// There is no start flag here; both the count and the character ID start at 0.
        /// </summary>
        public int getCharaCount;      //キャラクター獲得回数
        public int getCharaId;         //キャラクターID
        

        public Event2312FirstAnniversaryData()
        {
            this.getCharaCount = 0;
            this.getCharaId = 0;
        }
        
    }

    /// <summary>
    /// 2309 鬼ごっこ入門ストーリー TALBETOR2023記念イベント ユーザー記録データ
    /// </summary>
    [global::System.Serializable]
    public class Event2309TALBETOR2023Data : EventDataBase
    {
        public int stampCount;        //獲得スタンプ数

        public Event2309TALBETOR2023Data()
        {
            this.stampCount = 0;
        }
    }
}
