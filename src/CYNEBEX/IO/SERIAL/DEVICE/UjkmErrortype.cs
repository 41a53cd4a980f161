namespace CYNEBEX.IO.SERIAL.DEVICE
{
    /*----------------------
    ．UjkmDeviceエラー一覧
    -----------------------*/
    /// <summary>
    /// ⑥連携 ⑤操作 ④制御 ③アラーム　②機構
    /// </summary>
    public static class UjkmErrortype
    {
        /// <summary>
        /// Motor unit codes are in the 200 range, apart from the 100 range card reader codes.
        /// </summary>
        public const int Permit = 200; // COMポートが使用不可能。　　先頭から連携／操作／制御／アラーム／機構
        public const int Init = 201; // 初期化不良。ボード通電無し。
        public const int SearchOrigin = 202; // 原点ラベル未検出。
        /// <summary>
        /// Three separate motor error codes, 203 to 205.
        /// </summary>
        public const int MotorError1 = 203; // モータError1。
        public const int MotorError2 = 204; // モータError2。
        public const int MotorError3 = 205; // モータError3。
    }

    /// <summary>
    /// Jam sensor channels; added to SerialManager.ErrorType.NG_INTERNAL_ERROR_STATUS they give
    /// MotorError1 to MotorError3.
    /// </summary>
    public static class UjkmError
    {
        public enum BIT
        {
            Ch1 = 0,
            Ch2 = 1,
            Ch3 = 2,
        }
    }
}
