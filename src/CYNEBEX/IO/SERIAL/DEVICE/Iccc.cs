/*
 * Drives a serial IC card reader device: Setup sends an init command and a reader-initialize
 * command, each retried, then starts a background worker thread. While ReadEnable is true, the
 * worker loops: it asks the reader to read a card UID, fetches the status buffer, parses it into a
 * back CardStatusBuffer under m_Lock, and stamps it with a loop count. Callers call SwapBuffer to
 * bring the newest parse to the front and read it with GetBuffer. When ReadEnable turns false, the
 * worker sends a power-off command once. Dispose stops the worker by setting m_RequestQuit and
 * joining it.
 */
using System;
using System.Threading;

namespace CYNEBEX.IO.SERIAL.DEVICE
{
    public class Iccc : SioDeviceBase
    {
        public enum InitMode
        {
            Tenkey = 0,
            ButtonAndLed = 1,
        }

        /// <summary>
        /// Created and started only by Setup; Dispose joins it and sets it back to null.
        /// </summary>
        private Thread m_Worker = null; // thread of operation
        /// <summary>
        /// Set only by Dispose; the worker checks it at the top of each loop, so Join waits for the
        /// current pass (retries and sleeps included) to finish.
        /// </summary>
        private bool m_RequestQuit = false; // request to quit thread
        /// <summary>
        /// Guarded by m_Lock through the ReadEnable property; it gates whether the worker polls the
        /// reader.
        /// </summary>
        private bool m_ReadEnable = false;  // request to read card
        /// <summary>
        /// Guards m_ReadEnable, the swap of m_CardStatus and m_CardStatusBack, and the worker's
        /// writes into the back buffer.
        /// </summary>
        private object m_Lock = new object(); // lock for data protection
        private bool disposedValue = false;

        // カードの種類
        private const byte CARD_KIND_ISO15693   = 0;     // ICタグ規格 ISO15693
        /// <summary>
        /// Compared against the low two bits of status byte 7 in AnalyzeCardStatus; a value of 3
        /// falls to the default branch.
        /// </summary>
        private const byte CARD_KIND_FeliCa     = 1;     // ICタグ規格 FeliCa(フェリカ)
        private const byte CARD_KIND_Mifare     = 2;     // ICタグ規格 Mifare

        // エラー値
        private const byte ERROR_SUCCESS        = 0x03;     // 正常終了

        public Iccc(SerialManager sioman, byte deviceId) : base(sioman, deviceId) { }

        /// <summary>
        /// Front buffer, returned by GetBuffer; the worker writes only to m_CardStatusBack, and
        /// SwapBuffer exchanges the two.
        /// </summary>
        CardStatusBuffer m_CardStatus = new CardStatusBuffer();
        CardStatusBuffer m_CardStatusBack = new CardStatusBuffer();
        /// <summary>
        /// Static, so it is shared by every instance; the worker stores its loop count here just
        /// before incrementing it.
        /// </summary>
        public static int commandLoop = 0;
        /// <summary>
        /// Steps run in order and stop at the first failure, returning SetError with 100 (command
        /// not permitted), 101 (init failed) or 102 (reader initialize failed); the worker thread
        /// starts only after both commands succeed, and SetError(0) marks success.
        /// </summary>
        public Error Setup(InitMode mode)
        {
            UnityEngine.Debug.Log("iccc start");

            if (!PermitExecIoCommand()) { return SetError(100); }

            // Initコマンド発行
            if (!Init(mode)) { return SetError(101); }

            // ICチップ読み取り機器 初期化
            if (!IcCardRWInitialize()) { return SetError(102); }

            // start
            m_Worker = new Thread(CommandThreadMain);
            m_Worker.Start();

            return SetError(0);
        }
        public bool ReadEnable
        {
            get
            {
                lock (m_Lock)
                {
                    return m_ReadEnable;
                }
            }
            // Turning reading off clears both buffers inside the lock, so a later GetBuffer shows
            // an empty status instead of the last card read.
            set
            {
                lock (m_Lock)
                {
                    m_ReadEnable = value;
                    if (!m_ReadEnable)
                    {
                        m_CardStatus.Clear();
                        m_CardStatusBack.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Swaps only when the worker has stamped the back buffer with a new readCount. After the
        /// swap, the new back buffer takes the front's count, so nothing swaps again until the
        /// worker writes a newer one. Example: the front has 4 and the worker stamps the back with
        /// 5, so they swap; the front is now 5 and the back is set to 5, and the next swap waits
        /// for 6.
        /// </summary>
        public void SwapBuffer()
        {
            lock (m_Lock)
            {
                if (ReadEnable)
                {
                    if (m_CardStatus.readCount != m_CardStatusBack.readCount)
                    {
                        var tmp = m_CardStatus;
                        m_CardStatus = m_CardStatusBack;
                        m_CardStatusBack = tmp;
                        m_CardStatusBack.readCount = m_CardStatus.readCount;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the current front reference without taking m_Lock; call SwapBuffer first to pick
        /// up the latest parse.
        /// </summary>
        public CardStatusBuffer GetBuffer()
        {
            return m_CardStatus;
        }
        /// <summary>
        /// Makes up to 5 attempts with a 300 ms pause before each retry. success is set only when
        /// the transport reports no error, and it then takes the device's reply flag. WaitWhile
        /// blocks this thread until the callback sets finish, so the calls run strictly one after
        /// another.
        /// </summary>
        bool Init(InitMode mode)
        {
            bool success = false;
            int retry = 0;
            do
            {
                bool finish = false;
                if (retry > 0)
                {
                    UnityEngine.Debug.Log($"retry {retry}");
                    System.Threading.Thread.Sleep(300);
                }
                SendInit(mode, (err, _res) =>
                {
                    if (err == SerialManager.SendReceiveData.ErrorType.None)
                    {
                        success = _res;
                    }
                    finish = true;
                });
                SioUtil.WaitWhile(() => { return !finish; });
                retry++;
            } while (success == false && retry < 5);
            return success;

        }
        /// <summary>
        /// Uses the same retry pattern as Init: at most 5 attempts, 300 ms between them. It stops
        /// at the first attempt whose reply reports success.
        /// </summary>
        bool IcCardRWInitialize()
        {
            bool success = false;
            int retry = 0;
            do
            {
                bool finish = false;
                if (retry > 0)
                {
                    UnityEngine.Debug.Log($"retry {retry}");
                    System.Threading.Thread.Sleep(300);
                }
                SendIcCardRWInitialize((err, _res) =>
                {
                    if (err == SerialManager.SendReceiveData.ErrorType.None)
                    {
                        success = _res;
                    }
                    finish = true;
                });
                SioUtil.WaitWhile(() => { return !finish; });
                retry++;
            } while (success == false && retry < 5);
            return success;

        }

        /// <summary>
        /// Sends a one-byte payload, 0x00 for Tenkey and 0x01 for ButtonAndLed. Byte 6 of the reply
        /// being 0x00 counts as success; on a transport error the result stays false.
        /// </summary>
        void SendInit(InitMode mode, Action<SerialManager.SendReceiveData.ErrorType, bool> callback)
        {
            byte[] exe_data = new byte[] { (byte)((mode == InitMode.Tenkey) ? 0x00 : 0x01) };
            SendData(0x01, 0x00, exe_data, (srd) =>
            {
                var err = srd.GetError();
                bool result = false;
                if (err == SerialManager.SendReceiveData.ErrorType.None)
                {
                    // Index 6 of receive_data is read as the device's result code, the same
                    // position the other command handlers check.
                    result = (srd.receive_data[6] == 0x00) ? true : false;
                }
                SioUtil.Callback(callback, err, result);
            });
        }
        /// <summary>
        /// Sends a single 0x00 payload; success again rests on byte 6 of the reply being 0x00.
        /// </summary>
        void SendIcCardRWInitialize(Action<SerialManager.SendReceiveData.ErrorType, bool> callback)
        {
            byte[] exe_data = new byte[1] { 0x00 };
            SendData(0x01, 0x30, exe_data, (srd) =>
            {
                var err = srd.GetError();
                bool result = false;
                if (err == SerialManager.SendReceiveData.ErrorType.None)
                {
                    if (srd.receive_data[6] == 0x00)
                    {
                        result = true;
                    }
                }
                SioUtil.Callback(callback, err, result);
            });
        }
        /// <summary>
        /// Payload is 0x01 to turn card power on and 0x00 to turn it off; the worker calls this
        /// path only with false.
        /// </summary>
        void SendSetIcCardPowerSuppry(bool suppry, Action<SerialManager.SendReceiveData.ErrorType, bool> callback)
        {
            byte[] exe_data = new byte[] { (byte)(suppry ? 0x01 : 0x00) };
            SendData(0x01, 0x3A, exe_data, (srd) =>
            {
                var err = srd.GetError();
                bool result = false;
                if (err == SerialManager.SendReceiveData.ErrorType.None)
                {
                    if (srd.receive_data[6] == 0x00)
                    {
                        result = true;
                    }
                }
                SioUtil.Callback(callback, err, result);
            });
        }
        /// <summary>
        /// Up to 5 attempts with 300 ms between them; it returns true only when a reply arrives
        /// with no transport error and a success flag.
        /// </summary>
        bool SetIcCardPowerSuppry(bool suppry)
        {
            bool success = false;
            int retry = 0;
            do
            {
                bool finish = false;
                if (retry > 0)
                {
                    UnityEngine.Debug.Log($"retry {retry}");
                    System.Threading.Thread.Sleep(300);
                }
                SendSetIcCardPowerSuppry(suppry, (err, _res) =>
                {
                    if (err == SerialManager.SendReceiveData.ErrorType.None)
                    {
                        success = _res;
                    }
                    finish = true;
                });
                SioUtil.WaitWhile(() => { return !finish; });
                retry++;
            } while (success == false && retry < 5);
            return success;

        }

        /// <summary>
        /// The callback passes on only the transport error; the reply contents are not inspected,
        /// so any error-free reply counts as success.
        /// </summary>
        void SendReadIcCardUid(Action<SerialManager.SendReceiveData.ErrorType> callback)
        {
            byte[] exe_data = new byte[] { 0x00, 0x03, 0xFF, 0xFF };
            SendData(0x01, 0x61, exe_data, (srd) =>
            {
                var err = srd.GetError();
                SioUtil.Callback(callback, err);
            });
        }
        /// <summary>
        /// Makes at most 3 attempts, fewer than the setup commands. Any attempt without a transport
        /// error ends the loop with true.
        /// </summary>
        bool ReadIcCardUid()
        {
            int retry = 0;
            bool success = false;
            do
            {
                if (retry > 0)
                {
                    UnityEngine.Debug.Log($"retry {retry}");
                    System.Threading.Thread.Sleep(300);
                }
                bool finish = false;
                SendReadIcCardUid((err) =>
                {
                    if (err == SerialManager.SendReceiveData.ErrorType.None)
                    {
                        success = true;
                    }
                    finish = true;
                });
                SioUtil.WaitWhile(() => { return !finish; });
                retry++;
            } while (success == false && retry < 3);
            return success;
        }
        /// <summary>
        /// Requests the status buffer with the payload byte 23 and hands the whole raw reply to the
        /// callback, even on error, for the caller to check.
        /// </summary>
        void SendGetIcCardStatusBuffer(Action<SerialManager.SendReceiveData.ErrorType, byte[]> callback)
        {
            byte[] exe_data = new byte[] { 23 };
            SendData(0x01, 0x34, exe_data, (srd) =>
            {
                var err = srd.GetError();
                SioUtil.Callback(callback, err, srd.receive_data);
            });
        }

        /// <summary>
        /// Returns null when all 3 attempts fail; otherwise it returns the raw reply from the first
        /// error-free attempt, which AnalyzeCardStatus then parses by fixed offsets.
        /// </summary>
        byte[] GetIcCardStatusBuffer()
        {
            byte[] result = null;
            int retry = 0;
            bool success = false;
            do
            {
                if (retry > 0)
                {
                    UnityEngine.Debug.Log($"retry {retry}");
                    System.Threading.Thread.Sleep(300);
                }
                bool finish = false;
                SendGetIcCardStatusBuffer((err, _data) =>
                {
                    if (err == SerialManager.SendReceiveData.ErrorType.None)
                    {
                        success = true;
                        result = _data;
                    }
                    finish = true;
                });
                SioUtil.WaitWhile(() => { return !finish; });
                retry++;
            } while (success == false && retry < 3);
            return result;
        }


        // ICｶｰﾄﾞUID読み取り通知要求
        void SendIcCardReadUID()
        {
            // Fire and forget: nothing waits on this reply, and its outcome is only logged.
            byte[] exe_data = new byte[] { (byte)23 };
            SendData(0x01, 0x31, exe_data, (srd) =>
            {
                if (srd.GetError() == SerialManager.SendReceiveData.ErrorType.None)
                {
                    UnityEngine.Debug.Log("<color=green>SendIcCardReadUID OK</color>");
                }
                else
                {
                    UnityEngine.Debug.LogError("SendIcCardReadUID failed");
                }
            });
        }
        /// <summary>
        /// Sends the same command and payload as SendGetIcCardStatusBuffer, but only logs the
        /// outcome and discards the reply data.
        /// </summary>
        void SendGetStatusBuffer()
        {
            byte[] exe_data = new byte[] { (byte)23 };
            SendData(0x01, 0x34, exe_data, (srd) =>
            {
                if (srd.GetError() == SerialManager.SendReceiveData.ErrorType.None)
                {
                    UnityEngine.Debug.Log("<color=green>SendGetStatusBuffer OK</color>");
                }
                else
                {
                    UnityEngine.Debug.LogError("SendGetStatusBuffer failed");
                }
            });
        }

        /// <summary>
        /// Clears dst, then fills it from fixed offsets in the reply: status at byte 6, error code
        /// at byte 17, card kind in the low two bits of byte 7, UID from byte 8 onward, and four
        /// keypad bytes from byte 18. Keypad bytes are copied only in the Ready case.
        /// </summary>
        static void AnalyzeCardStatus(byte[] data, ref CardStatusBuffer dst)
        {
            dst.Clear();
            dst.status = (IcccStatus)data[6];
            if (dst.status == IcccStatus.Error)
            {
                dst.error = data[17];
                // The error field is logged only when it differs from ERROR_SUCCESS, so an Error
                // status carrying the success code passes without a log.
                if (dst.error != ERROR_SUCCESS)
                {
                    UnityEngine.Debug.LogError($"error : {dst.error}");
                }
            }
            else if (dst.status == IcccStatus.Ready)
            {
                // Only the low two bits pick the card kind. Example: byte 7 = 0x05 gives 5 & 3 =
                // 1, which is FeliCa.
                switch (data[7] & 3)
                {
                    case CARD_KIND_ISO15693:
                        dst.cardType = IcccCardType.Iso15693;
                        dst.uidLen = 8;
                        Array.Copy(data, 8, dst.uid, 0, 8);
                        break;
                    // ISO15693 and FeliCa both take a fixed 8-byte UID starting at byte 8.
                    case CARD_KIND_FeliCa:
                        dst.cardType = IcccCardType.FeliCa;
                        dst.uidLen = 8;
                        Array.Copy(data, 8, dst.uid, 0,8);
                        break;
                    case CARD_KIND_Mifare:
                        dst.cardType = IcccCardType.Mifare;
                        // For Mifare, byte 8 holds the UID length and the UID starts at byte 9;
                        // only lengths 4, 7 and 10 are copied.
                        dst.uidLen = data[8];
                        if (dst.uidLen == 4)
                        {
                            Array.Copy(data, 9, dst.uid, 0, 4);
                        }
                        else if (dst.uidLen == 7)
                        {
                            Array.Copy(data, 9, dst.uid, 0, 7);
                        }
                        else if (dst.uidLen == 10)
                        {
                            // A 10-byte UID is assembled from two places: 7 bytes from offset 9
                            // and the remaining 3 bytes from offset 22, stored at uid[7..9].
                            Array.Copy(data, 9, dst.uid, 0, 7);
                            Array.Copy(data, 22, dst.uid, 7, 3);
                        }
                        else 
                        {
                            // uidLen keeps the unsupported value read from byte 8, but no UID
                            // bytes are copied.
                            UnityEngine.Debug.LogError($"not support Mifare data uid length {dst.uidLen}");
                        }
                        break;
                    default:
                        UnityEngine.Debug.LogError($"unknown card type {dst.cardType}");
                        break;
                }
                Array.Copy(data, 18, dst.tenkey, 0, 4);
            }
            else
            {
                UnityEngine.Debug.LogWarning($"status not ready : {dst.status}");
            }
        }



        /// <summary>
        /// Catches and logs any exception so the worker thread ends quietly instead of ending the
        /// process.
        /// </summary>
        void CommandThreadMain()
        {
            try
            {
                CommandThread();
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
        }

        /// <summary>
        /// bone records that reading was active, so the power-off command is sent once, on the
        /// first pass after ReadEnable turns false. cnt counts passes that tried to read, and each
        /// parse is stamped with it so SwapBuffer can tell new data from old.
        /// </summary>
        void CommandThread()
        {
            UnityEngine.Debug.Log("CommandThread start");
            bool bone = false;
            int cnt = 0;
            while (!m_RequestQuit)
            {
                if (ReadEnable)
                {
                    bone = true;
                    commandLoop = cnt;
                    cnt++;
                    // On failure the error is recorded and continue restarts the loop right away,
                    // skipping the trailing 100 ms sleep; the retries inside the call still pause.
                    if (!ReadIcCardUid())
                    {
                        // IDｶｰﾄﾞ読み取り中取得実行
                        SetError(103);
                        continue;
                    }

                    // Gives the reader 150 ms after the read request before its status buffer is
                    // fetched.
                    System.Threading.Thread.Sleep(150);

                    var bin = GetIcCardStatusBuffer();
                    if (bin == null)
                    {
                        SetError(105);
                        continue;
                    }

                    lock (m_Lock)
                    {
                        // ReadEnable is checked again under the lock because it may have been
                        // cleared while the serial calls ran; in that case the back buffer stays
                        // empty but still gets the new count.
                        if (ReadEnable)
                        {
                            AnalyzeCardStatus(bin, ref m_CardStatusBack);
                        }
                        else
                        {
                            m_CardStatusBack.Clear();
                        }
                        m_CardStatusBack.readCount = cnt;
                    }
                }
                else
                {
                    if (bone)
                    {
                        // bone stays true when power-off fails, so the command is tried again on
                        // the next pass.
                        if (!SetIcCardPowerSuppry(false))
                        {
                            // 非接触IC電源OFF
                            SetError(104);
                            continue;
                        }
                        bone = false;
                    }
                }
                // Sets the polling period when no step failed: about 100 ms idle, or 150 ms plus
                // the serial round trips while reading.
                System.Threading.Thread.Sleep(100);
            }
            UnityEngine.Debug.Log("CommandThread end");
        }


        #region IDisposable Support
        /// <summary>
        /// Sets the quit flag and then blocks until the worker returns. Both the public Dispose and
        /// the finalizer reach this, and disposedValue makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (m_Worker != null)
                {
                    m_RequestQuit = true;
                    m_Worker.Join();
                    m_Worker = null;
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Calls Dispose(false), which takes the same stop-and-join path as the public Dispose.
        /// </summary>
        ~Iccc()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(false);
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        public new void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
            // The worker is stopped before base.Dispose runs, so the worker's command loop has
            // returned before base.Dispose is called.
            base.Dispose();
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
