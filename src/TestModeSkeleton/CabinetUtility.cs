/*
 * Derives cabinet and coin facts from fixed tables. The destination code is one character of the
 * AVS soft ID. Each coin-slot setting is split into a coin count and a credit count by a switch
 * per value, and any value not in the switch logs an error and falls back to 1.
 */
using CYNEBEX;

namespace TestModeSkeleton
{
    public static class CabinetUtility
    {
        public static char GetDestCode()
        {
            // Takes the fifth character of the soft ID string; the string must be at least five
            // characters long.
            return Avs.GetSoftIdCode()[4];
        }

        public static bool IsJapanDestCode()
        {
            return GetDestCode() == 'J';
        }
        
        /// <summary>
        /// Returns the coin part of the slot setting, e.g. Coin02Credit3 gives 2.
        /// </summary>
        public static int ExtractCoinNum(CabinetDef.CoinOptionsDef.CoinSlot coinSlot)
        {
            switch (coinSlot)
            {
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin01Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin01Credit2: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin01Credit3: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin02Credit1: return 2;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin02Credit3: return 2;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin03Credit1: return 3;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin04Credit1: return 4;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin05Credit1: return 5;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin06Credit1: return 6;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin07Credit1: return 7;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin08Credit1: return 8;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin09Credit1: return 9;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin10Credit1: return 10;
                // Any unlisted value is logged and treated as 1 coin, so callers always get a
                // positive count.
                default:
                    Logger.LogError("不正な値");
                    return 1;
            }
        }

        /// <summary>
        /// Returns the credit part, e.g. Coin02Credit3 gives 3 and Coin05Credit1 gives 1; unlisted
        /// values are logged and give 1.
        /// </summary>
        public static int ExtractCreditNum(CabinetDef.CoinOptionsDef.CoinSlot coinSlot)
        {
            switch (coinSlot)
            {
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin01Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin02Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin03Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin04Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin05Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin06Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin07Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin08Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin09Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin10Credit1: return 1;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin01Credit2: return 2;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin01Credit3: return 3;
                case CabinetDef.CoinOptionsDef.CoinSlot.Coin02Credit3: return 3;
                default:
                    Logger.LogError("不正な値");
                    return 1;
            }
        }
    }
}
