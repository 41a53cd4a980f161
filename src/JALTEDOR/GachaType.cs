/*
 * Gacha constants: an enum for the draw count kind and string codes naming gacha types and states.
 */
namespace JALTEDOR
{
    public static class GachaType
    {
        public enum KAISU
        {
            SINGLE,
            GOREN,
        }

        /// <summary>
        /// LATEST and NORMAL hold numeric strings, unlike the word codes below, so they must be
        /// compared as strings and not as numbers.
        /// </summary>
        public const string LATEST = "1"; // 最新
        public const string NORMAL = "2"; // 通常
        public const string OMAKE = "OMAKE"; // おまけ
        public const string OMAKE5 = "OMAKE5"; // おまけ5（仕様変更前の名残）
        public const string OMAKEFULL = "OMAKEFULL"; // おまけFULL
        public const string OMAKEFULLED = "OMAKEFULLED"; // おまけFULL交換済み
        public const string EXCHANGE_BEFORE = "EXCHANGED"; // 交換（交換前）
        public const string EXCHANGE_AFTER = "EXCHANGE"; // 交換（交換後）
        public const string LOGIN_BONUS = "LOGIN_BONUS";
    }
}
