/*
 * Holds integer error codes for the IC card reader board, kept in the 100 range.
 */
namespace CYNEBEX.IO.SERIAL.DEVICE
{
    /*----------------------
    ．IcccDeviceエラー一覧
    ------------------------*/
    public static class IcccErrortype
    {
        public const int Permit = 100; // COMポートが使用不可能
        public const int Init = 101; // 初期化不良。ボード通電無し。
        public const int IcCardRwInit = 102; // カードR/W初期化不良。
        public const int ReadUid = 103; // カード読み取り失敗。
        public const int PowerSuppuryOff = 104; // カードR/W電源断失敗。
        /// <summary>
        /// Values run one after another from 100 to 105 with no gaps.
        /// </summary>
        public const int GetStausBuffer = 105; // ステータス取得失敗。
    }
}
