/*
 * Extension method that turns a ConsumeItemID into a string: "CONS" plus the enum's integer value,
 * zero-padded to eight digits.
 */
namespace ChaseGame
{
    /// <summary>
    /// GameConstants.ConsumeItemID と対応するIDの文字列を変換するためのUtility
    /// </summary>
    public static class ConsumeItemSupport
    {
        /// <summary>
        /// ConsumeItemID を一意な識別文字列に変換する
        /// </summary>
        public static string ToIdentifier(this GameConstants.ConsumeItemID consumeItem)
        {
            // For example, a value of 12 gives "CONS00000012".
            return string.Format("{0}{1:D8}", "CONS", (int)consumeItem);
        }
    }
}
