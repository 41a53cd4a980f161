/*
 * Prices each kind of play from the coin settings, checks those prices against a per-play cap, and
 * keeps the game settings behind the closing-time schedule. GameContentsInfo turns a content's
 * coin count into a price through the coin slot's coin-to-credit ratio. It can scale that price by
 * a per-mille rate and clamp it, and the over-price checks test all four contents for real coins
 * and for each scheduled virtual-coin pattern. GameSettings turns the saved closing time of day
 * into an absolute epoch deadline on every load and save, and derives the current closing phase
 * from the time left before that deadline.
 */
using System;
using CYNEBEX;
using UnityEngine;
using TestModeSkeleton;
using TestModeSkeleton.TestModeExtensions;
using System.Collections.Generic;
using System.Linq;


/*------------------------------------------------------------------
                 機種依存の定数・空き領域データ等
--------------------------------------------------------------------*/
namespace TestModeSkeleton
{
    //-------------------------------
    //       料金計算系ヘルパー
    //-------------------------------
    /**
     * 料金接近警告の状態取得用ヘルパー
     */
    public class GameContentsInfo
    {
        //1プレイで許容される上限金額
        public static readonly int PayablePrice = 500;

        //1Coinは100円
        public static readonly int PricePerCoin = 100;


        /// <summary>
        /// The four contents that are priced and checked below; GetCoinSettingPrice and
        /// IsStandardContents throw ArgumentException for any other value.
        /// </summary>
        public enum GameContents
        {
            Start,
            Continuation,
            DressGacha,
            DressGacha5,
        };


        //------------ 料金接近警告に関する判定ロジック ------------
        public static bool IsOverPrice_Coin( CoinSettings.SaveData coin )
        {
            //日本仕向け以外は生涯判定しない (CoinCountの計算にTESTやServiceBTNが絡むので細心の注意が必要)
            if ( CabinetUtility.IsJapanDestCode() == false ) { return false; }

            //フリープレイ中は判定しない
            if ( coin.FreePlay == CabinetDef.CoinOptionsDef.FreePlay.On) { return false; }


            int coinBase   = CabinetUtility.ExtractCoinNum  (coin.CoinSlot);
            int creditBase = CabinetUtility.ExtractCreditNum(coin.CoinSlot);

            System.Func<int,bool> isOverPrice = p =>
                    p > PayablePrice;

            // Each price is 100 × coins for the content × coinBase / creditBase, evaluated left to
            // right so the division comes last. Example: 3 coins per start with a 2-coin-1-credit
            // slot gives 100*3*2/1 = 600, above the 500 cap, so the method returns true.
            return new List<int>()
            {
                PricePerCoin*coin.GetAvsStart()           * coinBase/creditBase,
                PricePerCoin*coin.GetAvsContinuation()    * coinBase/creditBase,
                PricePerCoin*coin.GetAvsDressGacha()      * coinBase/creditBase,
                PricePerCoin*coin.GetAvsDressGacha5()     * coinBase/creditBase,

            }.Any(isOverPrice);
        }
        /// <summary>
        /// The same cap check applied to the virtual-coin price of each content. GetBasicPrice
        /// supplies each value, so it is the rated and clamped price, or 0 for a content set to no
        /// coins. Only the destination gate applies here.
        /// </summary>
        public static bool IsOverPrice_VirtualCoin( CoinSettings.SaveData coin, int basicRate, CabinetDef.VirtualCoinDef.BalanceOfCredit balaceOfCredit )
        {
            //日本仕向け以外は生涯判定しない (CoinCountの計算にTESTやServiceBTNが絡むので細心の注意が必要)
            if ( CabinetUtility.IsJapanDestCode() == false ) { return false; }


            System.Func<int,bool> isOverPrice = p =>
                p > PayablePrice;

            return new List<int>()
            {
                GetBasicPrice( GameContents.Start,        coin, basicRate, balaceOfCredit ),
                GetBasicPrice( GameContents.Continuation, coin, basicRate, balaceOfCredit ),
                GetBasicPrice( GameContents.DressGacha,   coin, basicRate, balaceOfCredit ),
                GetBasicPrice( GameContents.DressGacha5,  coin, basicRate, balaceOfCredit ),
            }.Any(isOverPrice);
        }
        public static bool IsOverPrice_VirtualCoin( CoinSettings.SaveData coin, VirtualCoinSettings.SaveData vcoin )
        {
            // A pattern is tested only if its position in Patterns, cast to the Patterns enum, is
            // listed in Schedules. The first scheduled pattern whose prices exceed the cap ends
            // the loop with true.
            foreach (var (pattern, index) in vcoin.Patterns.Indexed())
            {
                //バランシング設定
                var balanceOfCredit = pattern.BalanceOfCredit;
                //このスケジュールで包含されているか
                if ( vcoin.Schedules.Contains((CabinetDef.VirtualCoinDef.Patterns)index) 
                     && IsOverPrice_VirtualCoin( coin, pattern.BasicRate, balanceOfCredit) )
                {
                    return true;
                }
            }
            return false;
        }
        public static bool IsOverPrice_All( CoinSettings.SaveData coin, VirtualCoinSettings.SaveData vcoin )
        {
            // Short-circuits, so the virtual-coin patterns are evaluated only when the coin prices
            // are within the cap.
            return IsOverPrice_Coin( coin ) || IsOverPrice_VirtualCoin(coin,vcoin);
        }


        //------------ 料金計算の静的ヘルパー ------------

        //最低金額
        private static readonly int MinPrice = 10;

        //最大金額
        private static readonly int MaxPrice = 1000;

        //1000分率
        private static readonly int Permil1000 = 1000;

        /**
         * 1プレイの条件ごとの最終価格を返す
         *
         * @param contents     条件(スタート、コンティニュー等)
         * @param balanceOfCredit クレジット数補正レート
         * @return 指定の条件の最終価格
         */
        public static int GetBasicPrice(GameContents contents, CoinSettings.SaveData coin, int basicRate, CabinetDef.VirtualCoinDef.BalanceOfCredit balanceOfCredit, out bool isLimitOrReferCredit )
        {
            // The flag starts false and is raised in three cases: the returned price is the
            // unscaled setting price, standard content is priced under MoreImbalance, or the rate
            // pushes the price outside 10..1000.
            isLimitOrReferCredit = false;

            int settingPrice = GetCoinSettingPrice(contents, coin);
            // A content that costs nothing returns 0 before the clamp, so it is not lifted to
            // MinPrice, and the flag stays false.
            if ( settingPrice == 0 ) { return 0; }

            //その他バランシング値での価格
            int targetPrice = 0;
            // basicRate is per mille: 1000 keeps the price unchanged, and 1500 turns 200 into 300.
            switch (balanceOfCredit)
            {
                case CabinetDef.VirtualCoinDef.BalanceOfCredit.Normal:
                    isLimitOrReferCredit = true;
                    targetPrice = settingPrice;
                    break;
                case CabinetDef.VirtualCoinDef.BalanceOfCredit.Imbalance:
                    if (IsStandardContents(contents))
                    {
                        isLimitOrReferCredit = true;
                        targetPrice = settingPrice;
                    }
                    else
                    {
                        targetPrice = settingPrice * basicRate / Permil1000;
                    }
                    break;
                case CabinetDef.VirtualCoinDef.BalanceOfCredit.MoreImbalance:
                    if (IsStandardContents(contents))
                    {
                        isLimitOrReferCredit = true;
                    }
                    // Example: settingPrice 200 with basicRate 30 gives 200*30/1000 = 6, which the
                    // range check below flags and the clamp raises to 10.
                    targetPrice = settingPrice * basicRate / Permil1000;
                    break;
                // An unlisted balance leaves targetPrice at 0, which the range check flags and the
                // clamp turns into MinPrice.
                default:
                    break;
            }

            //レートを考慮した結果、最低額・最大額の範囲外になったとき
            if (targetPrice < MinPrice || MaxPrice < targetPrice)
            {
                isLimitOrReferCredit = true;
            }

            // For any non-zero setting price the result always lies within 10..1000.
            return Mathf.Clamp(targetPrice, MinPrice, MaxPrice);
        }
        /// <summary>
        /// Overload that discards the out flag.
        /// </summary>
        public static int GetBasicPrice(GameContents contents, CoinSettings.SaveData coin, int basicRate, CabinetDef.VirtualCoinDef.BalanceOfCredit balanceOfCredit )
        {
            bool IsLimitOrReferCredit;
            return GetBasicPrice( contents, coin, basicRate, balanceOfCredit, out IsLimitOrReferCredit );
        }
        /**
         * 1プレイの条件とサービスタイムに基づく最終価格を返す
         *
         * @param contents     条件(スタート、コンティニュー等)
         * @param serviceValue サービスタイム値
         * @return 指定された条件とサービスタイムに基づく最終価格
         */
        public static int GetServiceTimePrice(GameContents contents, CoinSettings.SaveData coin, int basicRate, CabinetDef.VirtualCoinDef.BalanceOfCredit balanceOfCredit, int serviceValue, out bool isLimitOrReferCredit )
        {
            // GetBasicPrice overwrites this flag, so a flag it raises carries into this result.
            isLimitOrReferCredit = false;

            int basic = GetBasicPrice(contents, coin, basicRate, balanceOfCredit, out isLimitOrReferCredit);
            // Free content stays free, and service time is not applied to it.
            if ( basic == 0 ) { return 0; }

            //半額の値
            int halfBasic = basic / 2;

            // Service time is subtracted, then the result is floored at half the basic price
            // (integer division) and at MinPrice. Example: basic 300 with serviceValue 200 gives
            // 100, below the half of 150, so the flag is raised and 150 is returned.
            int price = basic - serviceValue;

            //半額を下回ったとき
            if (price < halfBasic || price < MinPrice)
            {
                isLimitOrReferCredit = true;
            }

            price = Mathf.Max(price, halfBasic);
            price = Mathf.Max(price, MinPrice);

            return price;
        }
        public static int GetServiceTimePrice(GameContents contents, CoinSettings.SaveData coin, int basicRate, CabinetDef.VirtualCoinDef.BalanceOfCredit balanceOfCredit, int serviceValue )
        {
            bool IsLimitOrReferCredit;
            return GetServiceTimePrice( contents, coin, basicRate, balanceOfCredit, serviceValue, out IsLimitOrReferCredit );
        }


        /// <summary>
        /// Raw price of one content before rating: its coin count times 100, scaled by the slot's
        /// coin/credit ratio with truncating division. Example: 1 coin with a 1-coin-2-credit slot
        /// gives 100*1/2 = 50.
        /// </summary>
        private static int GetCoinSettingPrice(GameContents contents, CoinSettings.SaveData coin)
        {
            //クレジット数・スケール・サービスタイムなどを考慮しない、生のコイン設定での価格
            int settingPrice = 0;
            switch (contents)
            {
                case GameContents.Start:
                    settingPrice = coin.GetAvsStart() * PricePerCoin;
                    break;
                case GameContents.Continuation:
                    settingPrice = coin.GetAvsContinuation() * PricePerCoin;
                    break;
                case GameContents.DressGacha:
                    settingPrice = coin.GetAvsDressGacha() * PricePerCoin;
                    break;
                case GameContents.DressGacha5:
                    settingPrice = coin.GetAvsDressGacha5() * PricePerCoin;
                    break;
                default:
                    throw new System.ArgumentException("不正な値");
            }

            int coinBase = CabinetUtility.ExtractCoinNum(coin.CoinSlot);
            int creditBase = CabinetUtility.ExtractCreditNum(coin.CoinSlot);
            return settingPrice * coinBase / creditBase;
        }

        /// <summary>
        /// All four contents count as standard; any other value throws.
        /// </summary>
        private static bool IsStandardContents(GameContents contents)
        {
            switch (contents)
            {
                case GameContents.Start:        return true;
                case GameContents.Continuation: return true;
                case GameContents.DressGacha:   return true;
                case GameContents.DressGacha5:  return true;
                default:                        break;
            }

            throw new System.ArgumentException("不正な値");
        }
    }



    /// <summary>
    /// Game options saved under the "game" label, an unsaved in-memory part, and the closing
    /// deadline derived from them.
    /// </summary>
    public class GameSettings : CabinetSettingsBase<GameSettings.SaveData>
	{
        #region Loadデータにないけど、大事なアレじゃ
		/// <summary>
		/// Both factory levels reset the saved options and the unsaved match settings; the deadline
		/// is recomputed only on the next load or save.
		/// </summary>
		override public void Factory(){ Data.Default(); unSaveData.Default(); }
		override public void SuperFactory(){ Factory(); } // GameSettingsはSuperFactoryカットしない
		

		#endregion
		
        override public string Label { get { return "game"; } }
        
        
        /// <summary>
        /// Recomputes the closing deadline from the loaded time of day, so phases are correct
        /// straight after startup.
        /// </summary>
        override public void InitAfterLoad(System.DateTime time, ClockSettings.SaveData clock){
            ModifyShopCloseTime(time);
        }

        override public bool Save(System.DateTime time, CoinSettings.SaveData coin)
        {
            // The deadline is recomputed before saving, so a changed ShopCloseTime takes effect
            // whenever the settings are saved.
            ModifyShopCloseTime(time);
            return base.Save(time, coin);
        }


        #region --- 店終い機能 ---
        /// <summary>
        /// Ordered from furthest to nearest to closing. IsEntryAcceptable and IsAfterNoticePhase
        /// compare the ordinals, so this order must be kept.
        /// </summary>
        public enum ShopClosePhase
        {
        	 Normal         //! 通常 (残り30分より前)
            ,Notice         //! 告知期 (残り30分~10分)
            ,Enforce        //! 強制ON期 (最後の10分)
            ,Final          //! 閉店時刻以降
        };

        //告知期の長さ(分)
        const double ShopCloseNoticeSpanMinutes = 30;

        //強制ON期の長さ(分)
        const double ShopCloseEnforceSpanMinutes = 10;


        /**
         * その時刻での店終いフェーズを取得
         *
         * @param now 現在時刻
         * @return 店終いフェーズ
         */
        public ShopClosePhase GetShopClosePhase(System.DateTime now)
        {
            //機能がオフの場合は普通。
            if (Data.ShopClose == CabinetDef.GameOptionsDef.ShopClose.Off)
            {
                return ShopClosePhase.Normal;
            }
            

            // Phase spans in seconds: 1800 for the notice phase and 600 for the enforce phase.
            var noticeSpan = (long)TimeSpan.FromMinutes(ShopCloseNoticeSpanMinutes).TotalSeconds;
            var enforceSpan = (long)TimeSpan.FromMinutes(ShopCloseEnforceSpanMinutes).TotalSeconds;

            // Seconds left until the stored deadline. Example: 20 minutes left gives 1200, which
            // is not above 1800 but is above 600, so the phase is Notice. At or past the deadline
            // the span is 0 or less, and the phase stays Final until the deadline is recomputed.
            var span = (long)(shopCloseEpochTime - CabinetManager.Clock.ToEpochTime(now));

            //購入開始猶予時間
            if (span > noticeSpan)    { return ShopClosePhase.Normal; }

            //強制ON②猶予時間
            if (span > enforceSpan)   { return ShopClosePhase.Notice; }

            //強制ON②猶予終了後
            if (span > 0)  { return ShopClosePhase.Enforce; }
            
            //サービスタイムデフォ料金開始猶予切れ後
            else           { return ShopClosePhase.Final; }
        }


        /**
         * 現在時刻での店じまいフェーズを取得
         *
         * @return 店終いフェーズ
         */
        public ShopClosePhase GetShopClosePhase()
        {
            return GetShopClosePhase( CabinetManager.Clock.GetTime() );
        }

        /**
         * 新規Playerエントリの受付可否取得
         *
         * @return 新規Playerエントリ可否
         */
        public bool IsEntryAcceptable()
        {
            // Entries are accepted only in Normal and Notice.
            return (int)GetShopClosePhase() < (int)ShopClosePhase.Enforce;
        }

        /**
         * 告知期以降か
         *
         * @return 告知期以降か
         */
        public bool IsAfterNoticePhase()
        {
            // True in Notice, Enforce and Final.
            return (int)GetShopClosePhase() >= (int)ShopClosePhase.Notice;
        }

        #endregion //--- 店終い機能 ---




        /**
         * セーブしない設定
         */
        public UnSaveData unSaveData = new UnSaveData();
        /// <summary>
        /// Private-match settings held only in memory; the constructor and Factory reset them to
        /// their defaults.
        /// </summary>
        public class UnSaveData
        {
            public UnSaveData(){ Default(); }

            public CabinetDef.GameOptionsDef.PrivateMatch PrivateMatch { get; set; }
            public int                  MatchCode       { get; set; }
            public CabinetDef.GameOptionsDef.Team         Team            { get; set; }

            public void Default()
            {
                PrivateMatch        = (CabinetDef.GameOptionsDef.PrivateMatch   )CabinetDef.GameOptionsDef.PrivateMatchSetting.Default;
                MatchCode           = CabinetDef.GameOptionsDef.MatchCodeSetting.Default;
                Team                = (CabinetDef.GameOptionsDef.Team           )CabinetDef.GameOptionsDef.TeamSetting.Default;
            }
        }

        #region --- 店終い機能 ---
        /// <summary>
        /// Absolute closing deadline in epoch seconds, set only by ModifyShopCloseTime.
        /// </summary>
        ulong shopCloseEpochTime;
        void ModifyShopCloseTime(System.DateTime now){
            // ShopCloseTime is in minutes after midnight. The time of day of now is subtracted,
            // and a negative result rolls over to the next day. Example: 1380 (23:00) at 23:30:00
            // gives -30 minutes, plus one day is 23.5 hours, so the deadline is the next 23:00. At
            // exactly 23:00:00 the difference is 0 and the phase is already Final.
            var t = (TimeSpan.FromMinutes(Data.ShopCloseTime)).Subtract(new System.TimeSpan(now.Hour, now.Minute, now.Second));
            if (t.TotalSeconds < 0) { t = t.Add(TimeSpan.FromDays(1)); }
            shopCloseEpochTime = (ulong)(CabinetManager.Clock.ToEpochTime(now) + t.TotalSeconds);
        }
        #endregion //--- 店終い機能 ---


        #region --- セーブデータ定義 ---
        /// <summary>
        /// Persisted options; ModifyShopCloseTime reads ShopCloseTime in minutes.
        /// </summary>
        public class SaveData : CabinetSaveDataBase
        {
            public CabinetDef.GameOptionsDef.ShopClose ShopClose { get; set; }
            public int ShopCloseTime { get; set; }

            public override void Default()
            {
                ShopClose        = (CabinetDef.GameOptionsDef.ShopClose     )CabinetDef.GameOptionsDef.ShopCloseSetting.Default;
                ShopCloseTime    = CabinetDef.GameOptionsDef.ShopCloseTimeSetting.Default;
            }
        }
        #endregion //--- セーブデータ定義 ---
	}
}
