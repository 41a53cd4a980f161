/*
 * Runs a framed request and reply protocol with a chain of devices over a serial port. Startup
 * opens the port, starts a read thread and a timeout thread, sends a break and a start-mark
 * handshake, has the devices number themselves, and then asks each numbered device for its
 * version, board product number and microcontroller info. SendData escapes and checksums each
 * request and parks it in one of 256 pooled slots indexed by its one-byte tag. The read thread
 * rebuilds incoming frames and completes the slot whose tag matches, while the timeout thread
 * fails slots left waiting over 100 ms. The blocking helpers wrap these callbacks in up to five
 * attempts, and Dispose stops both threads and closes the port.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System;
using UnityEngine;

namespace CYNEBEX.IO.SERIAL
{
    /// <summary>
    /// 接続中のデバイス情報
    /// </summary>
    public class SerialManager : System.IDisposable
    {
        /// <summary>
        /// Device error codes: a status error of a device is this code plus its channel.
        /// </summary>
        public enum ErrorType
        {
            /// <summary>
            /// Its value is taken from DEVICE.UjkmErrortype.MotorError1, so it follows that enum
            /// rather than holding a number of its own.
            /// </summary>
            NG_INTERNAL_ERROR_STATUS = DEVICE.UjkmErrortype.MotorError1,
        }

        // 接続中のデバイス情報
        List<DeviceInfo> m_DeviceInfoList = new List<DeviceInfo>();

        /// <summary>
        /// 接続中のデバイス
        /// </summary>
        public int deviceCount { get { return m_DeviceInfoList.Count; } }

        /// <summary>
        /// デバイスの情報
        /// </summary>
        /// <returns></returns>
        public DeviceInfo GetDeviceInfo(byte deviceId)
        {
            // Device ids are 1-based because StartupMain numbers devices from 1, so id 1 reads
            // entry 0; id 0 or an id above deviceCount makes the List indexer throw
            // ArgumentOutOfRangeException.
            return m_DeviceInfoList[deviceId - 1];
        }

        #region Serialport
        // シリアルポート
        private SerialPort serialPort;

        // スタートマーク
        private const byte startMark = 0xAA;

        // エスケープマーク
        private const byte escapeMark = 0xFF;

        // シリアルスレッド
        private Thread m_TimeoutThread;
        /// <summary>
        /// Runs ReadThreadMain, which feeds received bytes to the frame parser.
        /// </summary>
        private Thread m_Worker;
        /// <summary>
        /// Stop flag polled by both the read loop and the timeout loop; it is set before each Join
        /// so the loop being joined can exit.
        /// </summary>
        private bool m_RequestQuit;

        #endregion

        #region Start

        /// <summary>
        /// Before each retry it stops both threads, closes the port and waits, so the next
        /// StartupMain starts from a fresh port and fresh threads. Only the result of the last
        /// attempt is returned: either the final failure's error or code 0.
        /// </summary>
        public Error Startup(string portName, int baudRate)
        {
            var err = StartupMain(portName, baudRate);
            // The condition is tested after each retried StartupMain, so at most 11 attempts run
            // in total.
            for (int i = 0; err.isError && i < 10; err = StartupMain(portName, baudRate), ++i)
            {
                if (m_Worker != null)
                {
                    m_RequestQuit = true;
                    m_Worker.Join();
                    m_Worker = null;
                }
                if (m_TimeoutThread != null)
                {

                    m_RequestQuit = true;
                    m_TimeoutThread.Join();
                    m_TimeoutThread = null;
                }
                if (serialPort != null)
                {
                    serialPort.Close();
                    serialPort = null;
                }
                // Gives the port and the devices 3 seconds to settle before the next attempt
                // reopens the port.
                Thread.Sleep(3000);
            }
            return err;
        }

        /// <summary>
        /// Runs the bring-up once, in an order that matters because the handshake and id assignment
        /// depend on the threads started here. The second Error argument tells which stage failed:
        /// 1 opening the port, 2 the baud-rate handshake, 3 id assignment; 0 means success.
        /// </summary>
        public Error StartupMain(string portName, int baudRate)
        {
            // 8 data bits, no parity, one stop bit.
            serialPort = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One);
            Exception ex = null;
            try
            {
                serialPort.Open();
            }
            catch (Exception e)
            {
                // The exception is kept and handed to the returned Error instead of being thrown.
                ex = e;
            }


            if (serialPort == null || serialPort.IsOpen == false)
            {
                return new Error(0, 1, ex);
            }

            // The 256 tag slots must exist before the threads start, because both threads and
            // SendData index them by tag.
            InitializeSendReceiveData();

            // スレッド初期化
            m_RequestQuit = false;
            // Both threads start before any request is sent: SetBaudRate polls a count built by
            // the read thread, and the retry loops rely on the timeout thread to end requests that
            // get no reply.
            m_TimeoutThread = new Thread(TimeoutThread);
            m_TimeoutThread.Start();
            m_Worker = new Thread(ReadThreadMain);
            m_Worker.Start();

            // ブレーク信号送信
            serialPort.BreakState = true;
            // The line is held in the break state for 250 ms before the start-mark handshake.
            Thread.Sleep(250);
            serialPort.BreakState = false;

            // ボーレートの設定
            Debug.Log("SetBaudRate");
            // Returns at the first failed stage with the threads still running; Startup stops them
            // before it retries.
            if (SetBaudRate() == false)
            {
                return new Error(0, 2, null);
            }

            // Idの設定
            Debug.Log("SetDeviceId");
            // A negative count means all five id-assignment attempts failed.
            int deviceCount = SetDeviceId();
            if (deviceCount < 0)
            {
                return new Error(0, 3, null);
            }

            // デバイスの情報取得
            m_DeviceInfoList.Clear();
            // Devices are numbered 1 through deviceCount, matching the deviceId - 1 lookup in
            // GetDeviceInfo; with a count of 0 the list stays empty.
            for (int i = 1; i <= deviceCount; ++i)
            {
                DeviceInfo di = new DeviceInfo();
                di.deviceId = (byte)i;

                // ファームウェアのバージョン
                Debug.Log("GetVersion");
                // Each query can return null after five failed attempts; the entry is still added
                // with that field null.
                di.firmVersion = GetVersion(di.deviceId);

                // 基盤の品番
                di.boardProductNumber = GetBoardProductNumber(di.deviceId);

                // マイコンのユニークID
                di.micomInfo = GetMicomInfo(di.deviceId);
                m_DeviceInfoList.Add(di);
            }

            return new Error(0, 0, null);
        }

        /// <summary>
        /// ボーレートの設定
        /// </summary>
        /// <returns></returns>
        private bool SetBaudRate()
        {
            // 0xAAを10回送るとボーレートの切り替え
            byte[] data = {
                                startMark,
                                startMark,
                                startMark,
                                startMark,
                                startMark,
                                startMark,
                                startMark,
                                startMark,
                                startMark,
                                startMark,
                            };
            // i holds the latest start-mark run count from the read thread; the ten 0xAA bytes are
            // resent about every 10 ms until that count reaches 10 or the 5-second timer fires.
            int i = 0;
            int startErrCount = serialPort.statistics.errorCount;

            bool timeout = false;
            // The timer's Elapsed handler only flips timeout, which the loop checks on each pass.
            using (System.Timers.Timer tm = new System.Timers.Timer(5000))
            {
                tm.Elapsed += delegate {
                    timeout = true;
                };
                tm.AutoReset = false;
                tm.Start();
                while (i < 10 && !timeout)
                {
                    serialPort.Write(data, 0, data.Length);
                    // The count grows by one for each received 0xAA that directly follows another
                    // 0xAA, so reaching 10 needs a run of 11 consecutive start marks; because
                    // batches go out back to back, one run can span two writes.
                    i = GetReceiveStartMarkCount();
                    Thread.Sleep(10);
                }
            }
			// False when the 5-second timer fired before the run grew long enough.
			return (i >= 10);
        }

        /// <summary>
        /// Idの設定
        /// </summary>
        /// <returns></returns>
        int SetDeviceId()
        {
            // Stays -1 unless a reply arrives without error, so after five failed attempts the
            // caller gets -1.
            int ret = -1;
            int retry = 0;
            do
            {
                bool finish = false;
                // Pauses 300 ms before each retry but not before the first attempt.
                if (retry > 0)
                {
                    Debug.Log(String.Format("retry {0}", retry));
                    Thread.Sleep(300);
                }
                // The slot's callback fires once, with either the reply or the timeout result, so
                // finish is set on both paths and the wait below ends either way.
                SendCommandSetId((err, _deviceCount) =>
                {
                    if (err == SendReceiveData.ErrorType.None)
                    {
                        ret = _deviceCount;
                    }
                    finish = true;
                });
                // Blocks the calling thread until the callback has run; that callback is reached
                // from the read thread or the timeout thread.
                SioUtil.WaitWhile(() => { return !finish; });
                ++retry;
            } while (ret < 0 && retry < 5);

            return ret;
        }

        /// <summary>
        /// ファームウェアバージョンの取得
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        DeviceFirmVersion GetVersion(byte deviceId)
        {
            // Same five-attempt pattern as SetDeviceId, with null marking failure, so the first
            // successful reply ends the loop.
            DeviceFirmVersion ret = null;
            int retry = 0;
            do
            {
                bool finish = false;
                if (retry > 0)
                {
                    Debug.Log(String.Format("retry {0}", retry));
                    Thread.Sleep(300);
                }
                SendGetVersion(deviceId, (err, _version) =>
                {
                    if (err == SendReceiveData.ErrorType.None)
                    {
                        ret = _version;
                    }
                    finish = true;
                });
                SioUtil.WaitWhile(() => { return !finish; });
                ++retry;
            } while (ret == null && retry < 5);

			return ret;
        }

        /// <summary>
        /// 基板品番の取得
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        byte[] GetBoardProductNumber(byte deviceId)
        {
            // Retries until a 10-byte product number arrives or five attempts pass, and returns
            // null on failure.
            byte[] ret = null;
            int retry = 0;
            do
            {
                bool finish = false;
                if (retry > 0)
                {
                    Debug.Log(String.Format("retry {0}", retry));
                    Thread.Sleep(300);
                }
                SendGetBoardProductNumber(deviceId, (err, _data) =>
                {
                    if (err == SendReceiveData.ErrorType.None)
                    {
                        ret = _data;
                    }
                    finish = true;
                });
                SioUtil.WaitWhile(() => { return !finish; });
                ++retry;
            } while (ret == null && retry < 5);

            return ret;
        }

        /// <summary>
        /// マイコン基板情報の取得
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        byte[] GetMicomInfo(byte deviceId)
        {
            // Same pattern; the length of the returned array comes from the reply's own length
            // byte.
            byte[] ret = null;
            int retry = 0;
            do
            {
                bool finish = false;
                if (retry > 0)
                {
                    Debug.Log(String.Format("retry {0}", retry));
                    Thread.Sleep(300);
                }
                SendGetMicomInfo(deviceId, (err, _data) =>
                {
                    if (err == SendReceiveData.ErrorType.None)
                    {
                        ret = _data;
                    }
                    finish = true;
                });
                SioUtil.WaitWhile(() => { return !finish; });
                ++retry;
            } while (ret == null && retry < 5);

            return ret;
        }

        /// <summary>
        /// IO制御の許可
        /// </summary>
        /// <returns></returns>
        public bool PermitExecIoCommand(byte deviceId)
        {
            // True only when the device answers with a permit byte of 0; a refusal is retried like
            // a missing reply, for up to five attempts.
            bool ret = false;
            int retry = 0;
            do
            {
                bool finish = false;
                if (retry > 0)
                {
                    Debug.Log(String.Format("retry {0}", retry));
                    Thread.Sleep(300);
                }
                SendPermitExecIoCommand(deviceId, (err, _res) =>
                {
                    if (err == SendReceiveData.ErrorType.None)
                    {
                        ret = _res;
                    }
                    finish = true;
                });
                SioUtil.WaitWhile(() => { return !finish; });
                ++retry;
            } while (!ret && retry < 5);
            return ret;
        }

        /// <summary>
        /// エコーコマンド送信
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public bool Echo(byte deviceId)
        {
            // Any error-free reply counts as success; after five attempts without one the result
            // is false.
            bool ret = false;
            int retry = 0;
            do
            {
                bool finish = false;
                if (retry > 0)
                {
                    Debug.Log(String.Format("retry {0}", retry));
                    Thread.Sleep(300);
                }
                SendEcho(deviceId, (err, _res) =>
                {
                    if (err == SendReceiveData.ErrorType.None)
                    {
                        ret = _res;
                    }
                    finish = true;
                });
                SioUtil.WaitWhile(() => { return !finish; });
                ++retry;
            } while (!ret && retry < 5);
            return ret;
        }

        #endregion

        #region send data

        /// <summary>
        /// IDを割り振るコマンド
        /// </summary>
        /// <param name="callback"></param>
        void SendCommandSetId(Action<SendReceiveData.ErrorType, int> callback)
        {
            // A single payload byte of 0 goes to id 0 with command 0x00 and sub command 0x01.
            byte[] data = new byte[1];
            data[0] = 0;
            SendData(0, 0x00, 0x01, data, 0, data.Length, (srd) =>
            {
                SendReceiveData.ErrorType err = srd.GetError();
                if (err == SendReceiveData.ErrorType.None)
                {
                    // receive_data[6] is the first payload byte of the reply, read here as the
                    // number of devices.
                    SioUtil.Callback(callback, err, srd.receive_data[6]);
                }
                else
                {
                    UnityEngine.Debug.LogError("SendCommandSetId error");
                    // The 0 passed on failure is ignored by SetDeviceId, which only keeps the
                    // count when err is None.
                    SioUtil.Callback(callback, err, 0);
                }
            });
        }

        /// <summary>
        /// バージョン情報取得コマンドを送信
        /// </summary>
        /// <param name="deviceId"></param>
		void SendGetVersion(byte deviceId, Action<SendReceiveData.ErrorType, DeviceFirmVersion> callback)
        {
            // No payload: a null array with offset and length 0 passes SendData's checks.
            SendData(deviceId, 0x00, 0x02, null, 0, 0, (srd) =>
            {
                SendReceiveData.ErrorType err = srd.GetError();
                if (err == SendReceiveData.ErrorType.None)
                {
                    DeviceFirmVersion version = new DeviceFirmVersion();
                    // The payload starts after the six header bytes: start mark, id, command, sub
                    // command, tag and length.
                    int idx = 6;
                    // Reads 44 payload bytes in order: 4 type bytes, flag, major, minor, revision,
                    // 4 product-code bytes, 16 date bytes and 16 time bytes, ending at index 50.
                    // The arrays inside DeviceFirmVersion must already exist with at least those
                    // lengths for Array.Copy to succeed.
                    Array.Copy(srd.receive_data, idx, version.type, 0, 4); idx += 4;
                    version.flag = srd.receive_data[idx]; ++idx;
                    version.versionMajor = srd.receive_data[idx]; ++idx;
                    version.versionMinor = srd.receive_data[idx]; ++idx;
                    version.versionRevision = srd.receive_data[idx]; ++idx;
                    Array.Copy(srd.receive_data, idx, version._productCode, 0, 4); idx += 4;
                    Array.Copy(srd.receive_data, idx, version._date, 0, 16); idx += 16;
                    Array.Copy(srd.receive_data, idx, version._time, 0, 16); idx += 16;
                    SioUtil.Callback(callback, err, version);
                }
                else
                {
                    UnityEngine.Debug.Log("SendCommandSetId error");
                    SioUtil.Callback(callback, err, (DeviceFirmVersion)null);
                }
            });
        }

        /// <summary>
        /// IO制御の許可コマンドを送信
        /// </summary>
        public void SendPermitExecIoCommand(byte deviceId, Action<SendReceiveData.ErrorType, bool> callback)
        {
            SendData(deviceId, 0x00, 0x03, null, 0, 0, (srd) =>
            {
                SendReceiveData.ErrorType err = srd.GetError();
                if (err == SendReceiveData.ErrorType.None)
                {
                    // A payload byte of 0 means permitted; any other value is reported as false
                    // while err is still None.
                    bool permit = (srd.receive_data[6] == 0) ? true : false;
                    SioUtil.Callback(callback, err, permit);
                }
                else
                {
                    SioUtil.Callback(callback, err, false);
                }
            });
        }

        /// <summary>
        /// 基板品番取得コマンドを送信
        /// </summary>
        /// <param name="deviceId"></param>
		void SendGetBoardProductNumber(byte deviceId, Action<SendReceiveData.ErrorType, byte[]> callback)
        {
            SendData(deviceId, 0x00, 0x30, null, 0, 0, (srd) =>
            {
                SendReceiveData.ErrorType err = srd.GetError();
                if (err == SendReceiveData.ErrorType.None)
                {
                    byte[] bytes = new byte[10];
                    // Copies a fixed 10 bytes from the payload, whatever the reply's length byte
                    // says.
                    Array.Copy(srd.receive_data, 6, bytes, 0, 10);
                    SioUtil.Callback(callback, err, bytes);
                }
                else
                {
                    SioUtil.Callback(callback, err, (byte[])null);
                }
            });
        }

        /// <summary>
        /// マイコン基板情報の取得
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="callback"></param>
        void SendGetMicomInfo(byte deviceId, Action<SendReceiveData.ErrorType, byte[]> callback)
        {
            SendData(deviceId, 0x00, 0x31, null, 0, 0, (srd) =>
            {
                SendReceiveData.ErrorType err = srd.GetError();
                if (err == SendReceiveData.ErrorType.None)
                {
                    // receive_sizeをここで使っちゃいかん。
                    // 前の返事が遅れて帰ってきたときに間違った値になる。
                    byte micomInfoSize = srd.receive_data[5];
                    // For example a length byte of 12 copies receive_data[6] through [17]; a
                    // length of 0 gives an empty array rather than null, which still ends
                    // GetMicomInfo's retries.
                    byte[] bytes = new byte[micomInfoSize];
                    Array.Copy(srd.receive_data, 6, bytes, 0, micomInfoSize);
                    SioUtil.Callback(callback, err, bytes);
                }
                else
                {
                    SioUtil.Callback(callback, err, (byte[])null);
                }
            });
        }

        /// <summary>
        /// エコー
        /// </summary>
        void SendEcho(byte deviceId, Action<SendReceiveData.ErrorType, bool> callback)
        {
            SendData(deviceId, 0x00, 0x80, null, 0, 0, (srd) =>
            {
                SendReceiveData.ErrorType err = srd.GetError();
                if (err == SendReceiveData.ErrorType.None)
                {
                    // The reply payload is not inspected; GetError alone decides success.
                    SioUtil.Callback(callback, err, true);
                }
                else
                {
                    SioUtil.Callback(callback, err, false);
                }
            });
        }

        /// <summary>
        /// send data
        /// </summary>
        /// <param name="id">device id</param>
        /// <param name="command">command byte</param>
        /// <param name="sub_command">sub command byte</param>
        /// <param name="data">send data</param>
        /// <param name="offset">send data offset</param>
        /// <param name="length">send data length</param>
        /// <param name="callback">receive callback</param>
        /// <returns></returns>
        public byte SendData(byte id, byte command, byte sub_command, byte[] data, int offset, int length, Action<SendReceiveData> callback = null)
        {
            // The checks run before the lock is taken: the length must fit the one-byte length
            // field, a null array must come with zero offset and length, and any other array must
            // hold offset + length bytes.
            if (length > 0xFF)
            {
                throw new ArgumentException();
            }
            else if (data == null)
            {
                if (offset != 0 || length != 0)
                {
                    throw new ArgumentException();
                }
            }
            else if (data.Length < offset + length)
            {
                throw new ArgumentOutOfRangeException();
            }

            // sendLock serialises tag allocation, framing and writing, so concurrent senders get
            // distinct tags and their frames are not interleaved on the port.
            lock (sendLock)
            {
                // sendId is a byte, so it wraps from 255 to 0; it starts at 0xFF, which makes the
                // first tag 0.
                ++sendId;
                // Can block while the slot for this tag is still waiting on the request sent 256
                // tags earlier.
                var srd = GetSendReceiveFromPool(id, sendId);
                var buff = srd.send_data;

                // Index 0 holds the raw start mark; every later byte goes through StoreSendData,
                // so it is escaped and added to the checksum.
                int idx = 1;
                int sum = 0;
                buff[0] = startMark;
                StoreSendData(buff, ref idx, ref sum, id);
                StoreSendData(buff, ref idx, ref sum, command);
                StoreSendData(buff, ref idx, ref sum, sub_command);
                StoreSendData(buff, ref idx, ref sum, sendId);
                StoreSendData(buff, ref idx, ref sum, (byte)length);
                for (int i = 0; i < length; ++i)
                {
                    StoreSendData(buff, ref idx, ref sum, data[offset + i]);
                }
                // The checksum is the low byte of the sum of the unescaped id, command, sub
                // command, tag, length and payload bytes. For example id 1, command 0, sub command
                // 2, tag 5 and no payload sum to 8, giving the frame AA 01 00 02 05 00 08.
                StoreSendData(buff, ref idx, ref sum, (byte)sum);
                srd.send_size = idx;
                // Clear emptied the slot's callback, so this registers the only handler for the
                // request.
                srd.callback += callback;
                // Status becomes Wait before the write so that a fast reply finds the slot
                // waiting; a reply that reached an Idle slot would only log a status error.
                srd.status = SendReceiveData.Status.Wait;
                srd.send_time = DateTime.Now;
                serialPort.Write(buff, 0, idx);
                // Publishes the newest tag for TimeoutCheckCallback, which scans up to this index.
                sendIndex = sendId;
                // The returned tag lets a caller match the reply.
                return sendId;
            }
        }


        /// <summary>
        /// シリアル送る前にエスケープかける
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="idx"></param>
        /// <param name="data"></param>
        void StoreSendData(byte[] buff, ref int idx, ref int sum, byte data)
        {
            // Raw 0xAA or 0xFF can't travel as data, because the receiver treats every raw 0xAA as
            // a new frame and 0xFF as an escape. They go out as 0xFF followed by the bitwise
            // complement, so 0xAA becomes FF 55 and 0xFF becomes FF 00.
            if (data == startMark || data == escapeMark)
            {
                buff[idx] = escapeMark;
                buff[idx + 1] = (byte)~data;
                idx += 2;
            }
            else
            {
                buff[idx] = data;
                idx += 1;
            }
            // The checksum adds the original byte, not the escaped pair.
            sum += data;
        }


        #endregion

        #region timeout

        /// <summary>
        /// タイムアウト用のスレッド
        /// </summary>
        void TimeoutThread()
        {
            // Checks about once a millisecond until m_RequestQuit is set.
            while (!m_RequestQuit)
            {
                Thread.Sleep(1);
                TimeoutCheckCallback();
            }
        }

        /// <summary>
        /// タイムアウトチェック
        /// </summary>
        void TimeoutCheckCallback()
        {
            var now = DateTime.Now;
            int recvIndex = 0;
            int sendIndex = 0;
            // Both indices are read under both locks, sendLock first, so the scan works from one
            // snapshot; sends or replies that come later are picked up on the next pass.
            lock (sendLock)
            {
                lock (receiveLock)
                {
                    recvIndex = receiveIndex;
                    sendIndex = this.sendIndex;
                }
            }
            // Walks each tag from the last received one up to, but not including, the newest sent
            // one, wrapping after 255. For example with recvIndex 250 and sendIndex 3 it checks
            // 250 to 255 and then 0 to 2.
            for (int i = recvIndex; i != sendIndex; )
            {
                var srd = m_SendReceiveData[i];
                TimeoutCheck((byte)i, srd, now);
                ++i;
                if (i > 255)
                {
                    i = 0;
                }
            }
            // The loop stops before the newest tag, so it is checked here; when the two indices
            // are equal it is only checked while still waiting.
            if (recvIndex != sendIndex || m_SendReceiveData[sendIndex].status == SendReceiveData.Status.Wait)
            {
                var srd = m_SendReceiveData[sendIndex];
                TimeoutCheck((byte)sendIndex, srd, now);
            }

        }

        void TimeoutCheck(byte tag, SendReceiveData srd, DateTime now)
        {
            // The slot lock is the same one SetReceiveData takes on the read thread, and both only
            // act on a slot in Wait, so a request ends as Finish or FinishTimeout but not both.
            lock (srd.lock_obj)
            {
                if (srd.status == SendReceiveData.Status.Wait)
                {
                    var time = now - srd.send_time;
                    // 100 ms is the reply limit. The slot was cleared when it was taken, so its
                    // receive_size is 0 and GetError in the callback reports NoReceive.
                    if (time.TotalMilliseconds > 100)
                    {
                        Debug.LogWarning(String.Format("timeout {0}ms tag:{1}", time.TotalMilliseconds, tag));
                        srd.status = SendReceiveData.Status.FinishTimeout;
                        srd.InvokeCallack();
                    }
                }
            }
        }
        #endregion


        #region receive
        void ReadThreadMain()
        {
            try
            {
                // Any exception from the read loop is logged and ends the thread instead of
                // escaping it.
                ReadThread();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// 受信用のスレッド
        /// </summary>
        void ReadThread()
        {
            UnityEngine.Debug.Log("read thread start");
            // At most 256 bytes are taken per pass.
            byte[] readBuff = new byte[256];
            int prevErrorCount = serialPort.statistics.errorCount;
            while (!m_RequestQuit)
            {

                // The loop ends for good once the port is closed.
                if (!serialPort.IsOpen)
                {
                    Debug.LogWarning("port not open");
                    break;
                }
                SerialPort.Statistics st = serialPort.statistics;
                // A change in the port's error count restarts the start-mark run, so SetBaudRate
                // only succeeds on a run that arrived without serial errors.
                if (st.errorCount != prevErrorCount)
                {
                    // シリアルエラーが発生したので成功カウントを0にしてやり直し
                    prevErrorCount = st.errorCount;
                     lock (receiveLock)
                     {
                        receiveStartMarkCount = 0;
                    }
                }

                int size = (int)st.comstat.cbInQue;

                // Sleeps 1 ms when nothing is queued instead of blocking in Read.
                if (size == 0)
                {
                    Thread.Sleep(1);
                    continue;
                }
                // Reads the smaller of the queued count and the buffer size; anything left is
                // taken on later passes.
                int len = readBuff.Length < size ? readBuff.Length : size;
                UInt32 size2 = serialPort.Read(readBuff, 0, len);
                if (size2 != len)
                {
                    Debug.LogWarning(String.Format("read length unmatch {0} {1}", len, size2));
                }
                // The parser state, receiveStartMarkCount and receiveIndex only change under
                // receiveLock, the same lock GetReceiveStartMarkCount and TimeoutCheckCallback
                // take to read them.
                lock (receiveLock)
                {
                    for (int i = 0; i < size2; ++i)
                    {
                        ConstructReceivData(readBuff[i]);
                    }
                }
            }
            UnityEngine.Debug.Log("read thread end");
        }

        /// <summary>
        /// Called by SetBaudRate on the starting thread while the read thread updates the count.
        /// </summary>
        int GetReceiveStartMarkCount()
        {
            lock (receiveLock)
            {
                return receiveStartMarkCount;
            }
        }

        /// <summary>
        /// Holds the unescaped frame being assembled: start mark, id, command, sub command, tag,
        /// length, payload and checksum.
        /// </summary>
        byte[] receiveBuff = new byte[300];
        int idxReceiveDst = 0;
        /// <summary>
        /// Parser state: 0 waits for a start mark, 1 collects the five header bytes after it, 2
        /// collects payload and checksum, 3 ignores bytes until the next start mark.
        /// </summary>
        int receiveMode = 0;
        /// <summary>
        /// Set after an escape byte so the next byte is complemented.
        /// </summary>
        bool receiveEscapeFlag = false;
        /// <summary>
        /// Previous decoded byte, used to count back-to-back start marks.
        /// </summary>
        byte receivePrevData;
        /// <summary>
        /// The current run of received start marks less one, so 11 consecutive 0xAA give 10.
        /// </summary>
        int receiveStartMarkCount = 0;
        /// <summary>
        /// Tag of the last matched reply; TimeoutCheckCallback begins its scan here and
        /// SetReceiveData starts its catch-up from it.
        /// </summary>
        int receiveIndex = 0;
        /// <summary>
        /// 受信データを組み立てる
        /// </summary>
        /// <param name="data"></param>
        void ConstructReceivData(byte data)
        {
            // エスケープ処理(送る前にエスケープしているので戻す処理)
            if (data == startMark)
            {
                // A raw 0xAA always drops any partial frame and starts a new one, even
                // mid-payload; the switch below then stores it at index 0.
                idxReceiveDst = 0;
                receiveMode = 0;
                receiveEscapeFlag = false;
                // Only an 0xAA directly after another 0xAA extends the run; any other byte before
                // it restarts the count at 0.
                if (receivePrevData == startMark)
                {
                    ++receiveStartMarkCount;
                }else
                {
                    receiveStartMarkCount = 0;
                }
            }
            else if (receiveEscapeFlag)
            {
                // リセットしておく（途中でスタートバイトになった場合の対策）
                receiveStartMarkCount = 0;
                // Undoes the sender's complement, so FF 55 decodes to 0xAA and FF 00 to 0xFF.
                data = (byte)~data;
                receiveEscapeFlag = false;
            }
            else if (data == escapeMark)
            {
                receiveStartMarkCount = 0;
                // 受信データには含まれないので無視する
                receiveEscapeFlag = true;
                // The escape byte itself is not stored and does not advance the parser.
                receivePrevData = data;
                return;
            }

            switch (receiveMode)
            {
                case 0:
                    if (data == startMark)
                    {
                        // デバイスID + product code
                        receiveBuff[idxReceiveDst] = data;
                        ++idxReceiveDst;
                        receiveMode = 1;
                    }
                    break;
                case 1:
                    receiveBuff[idxReceiveDst] = data;
                    ++idxReceiveDst;
                    // Index 6 means the start mark and the id, command, sub command, tag and
                    // length bytes are in, so the length at index 5 is now known.
                    if (idxReceiveDst == 6)
                    {
                        receiveMode = 2;
                    }
                    break;
                case 2:
                    {
                        // data size
                        int dataSize = receiveBuff[5] + 7;
                        // A full frame is length + 7 bytes: six header bytes, the payload and one
                        // checksum byte. With a length of 0, the first byte in this mode is the
                        // checksum at index 6.
                        receiveBuff[idxReceiveDst] = data;
                        ++idxReceiveDst;
                        if (idxReceiveDst == dataSize)
                        {
                            // 受信データ終わり
                            int checksum = 0;
                            // Sums indexes 1 through dataSize - 2, the same bytes the sender
                            // summed, and compares the low byte with the last one; for AA 01 00 02
                            // 05 00 08 the sum is 8 and matches.
                            for (int i = 1; i < dataSize - 1; ++i)
                            {
                                checksum += receiveBuff[i];
                            }
                            byte checksumByte = (byte)checksum;
                            if (checksumByte == receiveBuff[dataSize - 1])
                            {
                                // チェックサム ok
                                // 受領確認バイトから受信データセット
                                byte tag = receiveBuff[4];
                                // The high bit of the id byte is masked off, but only the tag
                                // picks the slot. A frame with a bad checksum is dropped, and its
                                // request is left to time out.
                                var srd = FindSendReceive((byte)(receiveBuff[1] & 0x7F), tag);
                                SetReceiveData(srd, receiveBuff, dataSize);
                            }
                            else
                            {
                                Debug.LogError(String.Format("sum error {0} {1}", checksumByte, receiveBuff[dataSize - 1]));
                            }
                            // Bytes after a complete frame are ignored until the next start mark.
                            receiveMode = 3;
                        }
                    }
                    break;
                case 3:
                    break;
            }
            // Stored after decoding, so an escaped value is recorded as its decoded byte.
            receivePrevData = data; 
        }

        /// <summary>
        /// 受信結果格納
        /// </summary>
        /// <param name="srd"></param>
        /// <param name="data"></param>
        void SetReceiveData(SendReceiveData srd, byte[] data, int dataLen)
        {
            // Runs on the read thread while receiveLock is held by ReadThread.
            lock (srd.lock_obj)
            {
                // tag
                byte tag = data[4];

                // status
                if (srd.status == SendReceiveData.Status.FinishTimeout)
                {
                    // A reply arriving after its timeout was already reported is dropped; its
                    // callback was cleared when it fired.
                    Debug.LogWarning(String.Format("receive after timeout {0}ms", (DateTime.Now - srd.send_time).TotalMilliseconds));
                }
                else if (srd.status == SendReceiveData.Status.Wait)
                {
                    // The whole frame, header and checksum included, is copied, so the payload
                    // starts at receive_data[6].
                    Array.Copy(data, 0, srd.receive_data, 0, dataLen);
                    srd.receive_size = dataLen;
                    srd.receive_time = DateTime.Now;
                    srd.status = SendReceiveData.Status.Finish;
                    srd.InvokeCallack();
                }
                else
                {
                    // Reached when the slot is Idle or already Finish, such as a reply for a tag
                    // not in use or a second reply to one request.
                    Debug.LogError(String.Format("status error {0}", srd.status));
                }

                // 抜けていた受信データのタイムアウト処理
                for (int index = receiveIndex; index != tag; )
                {
                    // Any tag still waiting between the last reply and this one is failed at once
                    // instead of waiting out the 100 ms. For example with receiveIndex 7 and tag
                    // 10, tags 7, 8 and 9 are checked; tag 7 was already answered, so only 8 and 9
                    // can change.
                    srd = FindSendReceive(0, (byte)index);
                    lock (srd.lock_obj)
                    {
                        if (srd.status == SendReceiveData.Status.Wait)
                        {
                            srd.status = SendReceiveData.Status.FinishTimeout;
                            srd.InvokeCallack();
                        }
                    }
                    ++index;
                    if (index > 0xFF)
                    {
                        index = 0;
                    }
                }
                // 受信したことのあるタグを更新
                receiveIndex = tag;
            }
        }
        #endregion

        #region send receive

        /// <summary>
        /// 送受信データ
        /// </summary>
        public class SendReceiveData
        {
            /// <summary>
            /// Guards status and the callback between the sending, read and timeout threads.
            /// </summary>
            public object lock_obj = new object();
            public enum ErrorType
            {
                None,		// エラーなし
                Undefined,		// 未定義のコマンドを検出した
                NotExecutable, // コマンドは正常に受信したが、実行条件を満たさないために実行できなかった
                DataSize,       // パケットのサイズ指定が規格の範囲外か、受信パケットの受信データ数が規格より大きい
                Checksum,       // 受信したパケットのチェックサムに異常がある
                PacketAbort,    // パケットの処理中にエラーが発生した
                PacketDataError,// パケット内にあるデータに異常がある場合
                Fatal,          // 内部処理の障害が発生した
                NoReceive,      // 返事がなかった
                Unknown,        // 想定外の値が返ってきた
            };
            public enum Status
            {
                Idle,           // 未使用状態
                Wait,           // 送信して受信待ち
                Finish,         // 受信完了
                FinishTimeout,  // 受信データ前にタイムアウトした
            }

            /// <summary>
            /// 送信データ
            /// 0xAA + ID + コマンド + サブコマンド + 送信タグ(連番) + データ長 + データ + checksum
            /// スタートマーク以外はエスケープ処理
            /// </summary>
            public byte[] send_data = new byte[262];
            /// <summary>
            /// Number of escaped bytes actually written from send_data.
            /// </summary>
            public int send_size = 0;
            public DateTime send_time;

            /// <summary>
            /// 受信データ
            /// </summary>
            public byte[] receive_data = new byte[262];
            /// <summary>
            /// 0 means no reply is stored; GetError reads that as NoReceive.
            /// </summary>
            public int receive_size = 0;
            public DateTime receive_time;

            /// <summary>
            /// Cleared in InvokeCallack right after it fires, so each request's handler runs at
            /// most once.
            /// </summary>
            public event Action<SendReceiveData> callback;

            public Status status = Status.Idle;

            /// <summary>
            /// クリア
            /// </summary>
            public void Clear()
            {
                // Called from GetSendReceiveFromPool before a slot is reused; receive_data is not
                // zeroed, only receive_size.
                status = Status.Idle;
                send_size = 0;
                send_time = DateTime.MinValue;
                receive_size = 0;
                send_time = DateTime.MaxValue;
                callback = null;
            }

            /// <summary>
            /// 戻り地判定 (NGならエラー)
            /// </summary>
            /// <returns></returns>
            public ErrorType GetError()
            {
                if (receive_size == 0)
                {
                    return ErrorType.NoReceive;
                }

                // An error reply is recognised by command 0x00, sub command 0x00 and a one-byte
                // payload holding the error code. For example a payload of 0x03 gives DataSize,
                // while an unlisted value such as 0x07 gives Unknown. Any other reply counts as
                // None, whatever its payload.
                if ((receive_data[2] == 0x00) && (receive_data[3] == 0x00) && (receive_data[5] == 1))
                {
                    if (receive_data[6] == 0x01)
                    {
                        return ErrorType.Undefined;
                    }
                    else if (receive_data[6] == 0x02)
                    {
                        return ErrorType.NotExecutable;
                    }
                    else if (receive_data[6] == 0x03)
                    {
                        return ErrorType.DataSize;
                    }
                    else if (receive_data[6] == 0x04)
                    {
                        return ErrorType.Checksum;
                    }
                    else if (receive_data[6] == 0x05)
                    {
                        return ErrorType.PacketAbort;
                    }
                    else if (receive_data[6] == 0x06)
                    {
                        return ErrorType.PacketDataError;
                    }
                    else if (receive_data[6] == 0xFF)
                    {
                        return ErrorType.Fatal;
                    }
                    return ErrorType.Unknown;
                }
                return ErrorType.None;
            }

            public void InvokeCallack()
            {
                // The callback is dropped after the call, so a later InvokeCallack on the same
                // request cannot reach this handler again.
                SioUtil.Callback(callback, this);
                callback = null;
            }
        }

        /// <summary>
        /// 送受信データの状態管理
        /// 送信 → 受信待ち → 受信完了
        /// 送信 → 受信待ち → 受信待ちタイムアウト(時間が遅れてきても受け取らない仕様)
        /// </summary>
        List<SendReceiveData> m_SendReceiveData = new List<SendReceiveData>();
        byte sendId = 0xFF;    // 送信タグ番号(ポインタのようなもの)
        /// <summary>
        /// Int copy of the newest tag, read by the timeout thread under sendLock.
        /// </summary>
        int sendIndex = 0;
        /// <summary>
        /// Held by SendData for a whole send; TimeoutCheckCallback takes it before receiveLock.
        /// </summary>
        object sendLock = new object();
        /// <summary>
        /// Guards the receive parser, the start-mark count and receiveIndex.
        /// </summary>
        object receiveLock = new object();

        /// <summary>
        /// 送受信データの初期化
        /// </summary>
        void InitializeSendReceiveData()
        {
            // Creates one slot for each of the 256 possible tags, so a tag is its slot's index.
            for (int i = 0; i <= 0xFF; ++i)
            {
                m_SendReceiveData.Add(new SendReceiveData());
            }
        }

        /// <summary>
        /// Only the tag picks the slot; deviceId is not used.
        /// </summary>
        SendReceiveData GetSendReceiveFromPool(byte deviceId, byte tag)
        {
            var ret = m_SendReceiveData[tag];
            SendReceiveData.Status status = SendReceiveData.Status.Idle;
            lock (ret.lock_obj)
            {
                status = ret.status;
            }
            // A slot still waiting belongs to the request sent 256 tags earlier; the caller waits
            // here for as long as its status stays Wait.
            if (status == SendReceiveData.Status.Wait)
            {
                Debug.LogWarning(String.Format("wait receive data {0}", tag));
                SioUtil.WaitWhile(() =>
                {
                    lock (ret.lock_obj)
                    {
                        status = ret.status;
                    }
                    return (status) == SendReceiveData.Status.Wait;
                });
            }
            // Cleared under the slot lock, the same lock the read and timeout threads take before
            // reading its status.
            lock (ret.lock_obj)
            {
                ret.Clear();
            }
            return ret;
        }

        /// <summary>
        /// deviceId is not used; the tag alone selects the slot.
        /// </summary>
        SendReceiveData FindSendReceive(byte deviceId, byte tag)
        {
            return m_SendReceiveData[tag];
        }

        #endregion

        #region dispose

        /// <summary>
        /// シリアルスレッドの終了
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Does its work only once. The disposing argument is not consulted, so the finalizer
            // path also sets the stop flag, joins both threads and closes the port.
            if (!disposedValue)
            {
                if (m_Worker != null)
                {
                    // The flag is set before Join so the read loop exits at its next check.
                    m_RequestQuit = true;
                    m_Worker.Join();
                    m_Worker = null;
                }
                if (m_TimeoutThread != null)
                {

                    m_RequestQuit = true;
                    m_TimeoutThread.Join();
                    m_TimeoutThread = null;
                }
                if (serialPort != null)
                {
                    serialPort.Close();
                    serialPort = null;
                }
                disposedValue = true;
            }
        }

        ~SerialManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // After the threads and port are released here, the finalizer would only repeat that
            // work, so it is suppressed.
            System.GC.SuppressFinalize(this);
        }


        private bool disposedValue = false;
        #endregion
    }
}
