namespace CYNEBEX.IO.SERIAL.DEVICE
{
    /// <summary>
    /// ステータス
    /// </summary>
    public enum IcccStatus {
        /// <summary>
        /// Dni 0, Busy 1, Ready 2, then a jump: Error is 4 and StsClr 5, so 3 is unused.
        /// </summary>
        Dni,	// 未検知
        Busy,	// 正常(処理中)
        Ready,	// 正常(可動中)
        Error = 4,	// 不良(要調査)
        StsClr,	// 不良(エラー退避中)
    }
}
