/*
 * Keeps the coin options and saves them twice on each Save: once in the regular settings file and
 * once as a separate coin.xml in the typed-element layout that AVS reads. After coin.xml is
 * written, a reload event is posted so the new options take effect. The GetAvs methods turn each
 * enum setting into the integer code written to coin.xml.
 */
using CYNEBEX;
using System;
using System.Xml.Linq;
using TestModeSkeleton.CabinetDef;
using static TestModeSkeleton.CabinetSerializer;

namespace TestModeSkeleton
{
    // コインオプション
    public class CoinSettings : CabinetSettingsBase<CoinSettings.SaveData>
    {
        public class SaveData : CabinetSaveDataBase
        {
            public CoinOptionsDef.FreePlay FreePlay { get; set; }
            public CoinOptionsDef.CoinSlot CoinSlot { get; set; }
            public CoinOptionsDef.Start Start { get; set; }
            public CoinOptionsDef.Continuation Continuation { get; set; }

            public CoinOptionsDef.DressGacha DressGacha { get; set; }
            public CoinOptionsDef.DressGacha5 DressGacha5 { get; set; }

            public override void Default()
            {
                FreePlay = (CoinOptionsDef.FreePlay)CoinOptionsDef.FreePlaySetting.Default;
                CoinSlot = (CoinOptionsDef.CoinSlot)CoinOptionsDef.CoinSlotSetting.Default;
                Start = (CoinOptionsDef.Start)CoinOptionsDef.StartSetting.Default;
                Continuation = (CoinOptionsDef.Continuation)CoinOptionsDef.ContinuationSetting.Default;
                DressGacha = (CoinOptionsDef.DressGacha)CoinOptionsDef.DressGachaSetting.Default;
                DressGacha5 = (CoinOptionsDef.DressGacha5)CoinOptionsDef.DressGacha5Setting.Default;
            }

            /// <summary>
            /// Any value other than Off counts as free play and gives 1.
            /// </summary>
            public int GetAvsFreePlay() => FreePlay == CoinOptionsDef.FreePlay.Off ? 0 : 1;

            /// <summary>
            /// Maps each slot setting to the coin_credit code written in coin.xml; the codes are
            /// not the coin or credit counts.
            /// </summary>
            public int GetAvsCoinCredit()
            {
                switch (CoinSlot)
                {
                    case CoinOptionsDef.CoinSlot.Coin01Credit1: return 1;
                    case CoinOptionsDef.CoinSlot.Coin01Credit2: return 2;
                    case CoinOptionsDef.CoinSlot.Coin01Credit3: return 3;
                    case CoinOptionsDef.CoinSlot.Coin02Credit1: return 8;
                    case CoinOptionsDef.CoinSlot.Coin02Credit3: return 9;
                    case CoinOptionsDef.CoinSlot.Coin03Credit1: return 11;
                    case CoinOptionsDef.CoinSlot.Coin04Credit1: return 14;
                    case CoinOptionsDef.CoinSlot.Coin05Credit1: return 17;
                    case CoinOptionsDef.CoinSlot.Coin06Credit1: return 19;
                    case CoinOptionsDef.CoinSlot.Coin07Credit1: return 21;
                    case CoinOptionsDef.CoinSlot.Coin08Credit1: return 23;
                    case CoinOptionsDef.CoinSlot.Coin09Credit1: return 25;
                    case CoinOptionsDef.CoinSlot.Coin10Credit1: return 26;
                    // An unknown slot is logged and written as code 1.
                    default:
                        Logger.LogError("不正な値");
                        return 1;
                }
            }
            /// <summary>
            /// The enums count from 0 while the AVS codes count from 1, so the first option becomes
            /// 1.
            /// </summary>
            public int GetAvsStart() => (int)Start + 1;
            public int GetAvsContinuation() => (int)Continuation + 1;
            public int GetAvsDressGacha() => (int)DressGacha + 1;
            public int GetAvsDressGacha5() => (int)DressGacha5 + 1;
        }

        public override string Label { get { return "coin"; } }

        public override bool Save(DateTime time = new DateTime(), CoinSettings.SaveData coin = null)
        {
            // The && stops coin.xml from being written when the settings file fails, and the
            // result is true only if both succeed.
            return base.Save(time, coin) && this.NotifyToAvs();
        }

        private bool NotifyToAvs()
        {
            // A separate file from cb_coin.xml; the event posted below only happens after this
            // write succeeds.
            var fno = Avs.FsOpenW("/dev/nvram/coin.xml");
            if (!Avs.IsFsOpenSuccess(fno))
            {
                Logger.LogWarning("ファイルオープンエラー:coin.xml");
                return false;
            }
            var bytes = this.MakeXml();
            var writeCount = Avs.FsWrite(fno, bytes, bytes.Length);
            Avs.FsClose(fno);

            if (writeCount < 0)
            {
                Logger.LogWarning("ファイル書き込みエラー:coin.xml");
                return false;
            }

            // Posted only after a successful write, so AVS reloads the options from a complete
            // file.
            AvsEa3.Ea3PosevReport(@"/coin/reload_opt");

            return true;
        }
        
        private byte[] MakeXml()
        {
            // Each value is tagged with __type u8; event and pp_event are always 0 and slot1's
            // player is always 1, so only the option codes vary.
            var doc = new XDocument(
                new XElement("coin", 
                    new XElement("free", new XAttribute("__type", "u8"), this.Data.GetAvsFreePlay()),
                    new XElement("start", new XAttribute("__type", "u8"), this.Data.GetAvsStart()),
                    new XElement("continuation", new XAttribute("__type", "u8"), this.Data.GetAvsContinuation()),
                    new XElement("dress_gacha", new XAttribute("__type", "u8"), this.Data.GetAvsDressGacha()),
                    new XElement("dress_gacha5", new XAttribute("__type", "u8"), this.Data.GetAvsDressGacha5()),
                    new XElement("event", new XAttribute("__type", "u8"), 0),
                    new XElement("slot1",
                        new XElement("player", new XAttribute("__type", "u8"), 1),
                        new XElement("coin_credit", new XAttribute("__type", "u8"), this.Data.GetAvsCoinCredit())
                    ),
                    new XElement("pp_event", new XAttribute("__type", "u8"), 0)
                )
            );

            // Uses the UTF-8 writer so the XML header says utf-8, matching the bytes written to
            // the file.
            using var stringWriter = new EncodingStringWriter(new System.Text.StringBuilder(), System.Text.Encoding.UTF8);

            doc.Save(stringWriter);
            return System.Text.Encoding.UTF8.GetBytes(stringWriter.ToString());
        }

        // コインに関係なくゲーム開始できるかどうか
        public bool IsFreePlay()
        {
            // True only for On; any other FreePlay value counts as not free.
            return (Data.FreePlay == CoinOptionsDef.FreePlay.On);
        }
    }
}
