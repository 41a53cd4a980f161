/*
 * Drives a card reader over a serial link. Setup grants I/O permission, initializes the device,
 * starts a background polling thread and then runs an origin search, recording the outcome through
 * SetError. The thread polls status on every pass and caches it under m_Lock. It is also where
 * queued origin-search and move commands are sent, at most one of each per pass and only while the
 * status isn't busy. Callers enqueue moves with Move and read the cached status with GetStatus(),
 * and Update turns the cached sensor bits into jam errors.
 */
using CYNEBEX.IO.SERIAL;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace CYNEBEX.IO.SERIAL.DEVICE
{
    /////////////////////////////////////////////////////////////////////////
    // UJKMカードリーダー
    /////////////////////////////////////////////////////////////////////////

    public struct UjkmStatus
    {
        /// <summary>
        /// Stamped from m_GetStatusCount on each successful poll and wraps from 255 to 0;
        /// SearchOrigin compares it to tell a fresh poll from an older one.
        /// </summary>
        public byte getCount;
        public byte status;
        public byte taskNumber;
        public byte taskStatus;
        public int current;

        // busy : マイコン動作中
        public bool busy
        {
            get
            {
                return (status & 0x01) == 0x01;
            }
        }

        // init : 初期化完了
        public bool init
        {
            get
            {
                return (status & 0x02) == 0x02;
            }
        }

        // adj : 微調整完了
        public bool adj
        {
            get
            {
                return (status & 0x04) == 0x04;
            }
        }

        // move : 搬送中
        public bool move
        {
            get
            {
                return (status & 0x08) == 0x08;
            }
        }

        // ph1 : 前層カードセンサ部1(0mm)　センサ検出有り
        public bool ph1
        {
            get
            {
                return (status & 0x10) == 0x10;
            }
        }

        // ph2 : 前層カードセンサ部2(30mm) センサ検出有り
        public bool ph2
        {
            get
            {
                return (status & 0x20) == 0x20;
            }
        }

        // lo1 : 層内カードセンサ部1(88mm) センサ検出有り
        public bool lo1
        {
            get
            {
                return (status & 0x40) == 0x40;
            }
        }

        // lo2 : 層内カードセンサ部2(118mm) センサ検出有り
        public bool lo2
        {
            get
            {
                return (status & 0x80) == 0x80;
            }
        }
    }

    public class Ujkm : SioDeviceBase
    {
        /// <summary>
        /// Setup results, with the codes of UjkmErrortype.
        /// </summary>
        public enum ErrorType
        {
            NONE = 0,
            NG_IO_INIT = UjkmErrortype.Permit,
            NG_INIT = UjkmErrortype.Init,
            NG_SEARCH_ORIGIN = UjkmErrortype.SearchOrigin,
        }

        #region 構造体定義
        /// <summary>
        /// Validated arguments of one public Move call, held in the queue until UpdateThread sends
        /// them; callback runs once the reply arrives.
        /// </summary>
        struct MoveCommand
        {
            public short speed;
            public short length;
            public Action callback;
        }
        /// <summary>
        /// Carries the callback SearchOrigin waits on; UpdateThread invokes it with the send error
        /// and whether reply byte 6 was zero.
        /// </summary>
        struct SearchOriginCommand
        {
            public Action<SerialManager.SendReceiveData.ErrorType, bool> callback;
        }
        #endregion

        #region メンバ変数
        /// <summary>
        /// The public Move enqueues from the caller's thread while UpdateThread dequeues, and
        /// both sides lock on the queue itself.
        /// </summary>
        private Queue<MoveCommand> moveCommand = new Queue<MoveCommand>();
        /// <summary>
        /// Filled by SearchOrigin and drained by UpdateThread.
        /// </summary>
        private Queue<SearchOriginCommand> searchOriginCommand = new Queue<SearchOriginCommand>();
        /// <summary>
        /// Last successfully polled status; written by UpdateThread and read through GetStatus(),
        /// both under m_Lock.
        /// </summary>
        private UjkmStatus m_Status;

        /// <summary>
        /// Guards m_Status only; the base class has its own private lock for the error.
        /// </summary>
        object m_Lock = new object();

        private Thread m_UpdateThread;
        /// <summary>
        /// Set by Dispose to end the UpdateThread loop.
        /// </summary>
        private bool m_Abort;
        /// <summary>
        /// Advances only on successful status replies and is copied into getCount.
        /// </summary>
        private byte m_GetStatusCount;

        #endregion

        #region 基本処理
        public Ujkm(SerialManager sioMan, byte deviceId) : base(sioMan, deviceId)
        {
        }

        /// <summary>
        /// The steps must run in this order: the polling thread has to be running before
        /// SearchOrigin, because SearchOrigin only enqueues its command and waits for UpdateThread
        /// to send it. Each failure returns at once with its own code, and a thread started before
        /// a search-origin failure keeps running until Dispose.
        /// </summary>
        public Error Setup()
        {
            Debug.Log("Setup");
            if (!PermitExecIoCommand())
            {
                Debug.LogError("PermitExecIoCommand error");
                return SetError((int)ErrorType.NG_IO_INIT);
            }

            Debug.Log("init");
            if (!Init())
            {
                Debug.LogError("init error");
                return SetError((int)ErrorType.NG_INIT);
            }

            m_UpdateThread = new Thread(UpdateThread);
            m_UpdateThread.Start();

            Debug.Log("search origin");
            if(!SearchOrigin())
            {
                Debug.LogError("search origin error");
                return SetError((int)ErrorType.NG_SEARCH_ORIGIN);
            }

            Debug.Log("success");
            return SetError((int)ErrorType.NONE);
        }

        /// <summary>
        /// Returns a copy of the cached status without any serial I/O, so it reflects the latest
        /// successful poll and is default until the first one.
        /// </summary>
        public UjkmStatus GetStatus()
        {
            lock(m_Lock)
            {
                return m_Status;
            }
        }
        #endregion
        #region サブ命令
        /// <summary>
        /// Command_Low is the command byte for every request here; it is nonzero, which the base's
        /// offset/length SendData overload requires.
        /// </summary>
        private static class SubCommand
        {
            // コマンド
            public static readonly byte Command_Low = 0x01;     // 下位コマンド 全てのメイン命令で共通
            // サブコマンド
            public static readonly byte Init = 0x00;           // サブコマンド 初期化指示
            public static readonly byte Move = 0x20;            // サブコマンド 移動指示
            public static readonly byte SearchOrigin = 0x10;    // サブコマンド 原点サーチ指示
            public static readonly byte GetStatus = 0x30;       // サブコマンド 状態取得
        }
        #endregion
        #region サブ命令:搬送
        /// <summary>
        /// Only validates and enqueues; UpdateThread sends the move later, when the device isn't
        /// busy, and callback runs after the reply whether or not the move was accepted. An
        /// out-of-range speed or len throws ArgumentException.
        /// </summary>
        public void Move(
            short speed, // 搬送速度 mm/秒
            short len,   // 搬送長 -740～+740mm 搬送の方向は原点サーチと逆方向が正
            Action callback
        )
        {
            if (speed < 1 || speed > 1300)
            {
                throw new ArgumentException();
            }
            if (len < -740 || len > 740)
            {
                throw new ArgumentException();
            }

            // 送りすぎダメ
            if (speed > 1200)
            {
                // Speeds of 1201 to 1300 pass validation but are clamped, so 1250 is sent as 1200.
                speed = 1200;
            }

            MoveCommand cmd = new MoveCommand
            {
                speed = speed,
                length = len,
                callback = callback
            };
            // Locked because UpdateThread dequeues from the same queue on its own thread.
            lock (moveCommand)
            {
                moveCommand.Enqueue(cmd);
            }
        }

        /// <summary>
        /// Sends speed and length as big-endian 16-bit values: speed 1200 becomes 0x04 0xB0, and
        /// len -100 (0xFF9C as a short) becomes 0xFF 0x9C.
        /// </summary>
        private void Move(MoveCommand cmd, Action callback)
        {
            byte[] cmdbuf = new byte[4];
            cmdbuf[0] = (byte)((cmd.speed >> 8) & 0xFF);
            cmdbuf[1] = (byte)((cmd.speed >> 0) & 0xFF);
            cmdbuf[2] = (byte)((cmd.length >> 8) & 0xFF);
            cmdbuf[3] = (byte)((cmd.length >> 0) & 0xFF);

            SendData(SubCommand.Command_Low, SubCommand.Move, cmdbuf, (r) =>
            {
                var error = r.GetError();
                bool completeOk = false;
                if (error == SerialManager.SendReceiveData.ErrorType.None)
                {
                    // A zero first data byte means the device accepted the move; completeOk is
                    // only logged, and both callbacks run regardless.
                    completeOk = r.receive_data[6] == 0x00 ? true : false;
                }
                else
                {
                    Debug.LogWarning($"Move error : {error}");
                }
                Debug.Log($"Move ret : {completeOk}");
                // callback releases UpdateThread's wait; cmd.callback is the caller's.
                callback.Callback();
                cmd.callback.Callback();
            });
        }
        #endregion
        #region サブ命令:ステータス取得
        /// <summary>
        /// Asynchronous poll used by UpdateThread; on any transfer error it reports false with a
        /// default status, and it never writes m_Status itself.
        /// </summary>
        public void GetStatus(Action<bool, UjkmStatus> callback)
        {
            SendData(SubCommand.Command_Low, SubCommand.GetStatus, (r) =>
            {
                var error = r.GetError();
                if (error == SerialManager.SendReceiveData.ErrorType.None)
                {
                    // 1 byte目（recvd[6]） ステータス
                    // 2 byte目（recvd[7]） 電流ch1
                    // 3 byte目（recvd[8]） 電流ch2
                    // 4 byte目（recvd[9]） 実行中タスク番号
                    // 5 byte目（recvd[10]） 指定タスクの実行状況
                    var status = new UjkmStatus();
                    // Advancing only on good replies means a changed getCount proves a fresh read.
                    m_GetStatusCount++;
                    status.getCount = m_GetStatusCount;
                    status.status = r.receive_data[6];
                    // Bytes 7 and 8 form a big-endian value, so 0x01 and 0x2C give 300.
                    status.current = (r.receive_data[7] << 8) + r.receive_data[8];
                    status.taskNumber = r.receive_data[9];
                    status.taskStatus = r.receive_data[10];
                    callback(true, status);
                }
                else
                {
                    callback(false, default(UjkmStatus));
                    Debug.LogWarning($"status read error {error}");
                }
            });
        }
        #endregion
        #region サブ命令:初期化
        /// <summary>
        /// Sends the init command synchronously up to 5 times, pausing 300 ms before each retry,
        /// and stops at the first reply whose result byte is 0. A transfer error leaves ret false,
        /// so it counts as a failed attempt.
        /// </summary>
        private bool Init()
        {
            bool ret = false;
            int itry = 0;
            do
            {
                bool finish = false;
                if (itry > 0)
                {
                    Debug.Log($"retry {itry}");
                    Thread.Sleep(300);
                }
                SendInit((err, _res) =>
                {
                    if (err == SerialManager.SendReceiveData.ErrorType.None)
                    {
                        ret = _res;
                    }
                    finish = true;
                });
                // Blocks the caller until the reply callback sets finish.
                SioUtil.WaitWhile(() => !finish);
                itry++;
            }
            while (ret == false && itry < 5);
            return ret;
        }

        private void SendInit(Action<SerialManager.SendReceiveData.ErrorType, bool> callback)
        {
            // A single zero parameter byte; success is judged from reply byte 6 alone.
            byte[] send_data = new byte[1] { 0x00 };
            // 初期化は完了通知がない。初期化コマンド送信時のレスポンスを正常に受信できていれば良い。
            SendData(SubCommand.Command_Low, SubCommand.Init, send_data, (r) =>
            {
                var error = r.GetError();
                bool completeOk = false;
                if (error == SerialManager.SendReceiveData.ErrorType.None)
                {
                    completeOk = r.receive_data[6] == 0x00 ? true : false
                        ;
                }
                SioUtil.Callback(callback, error, completeOk);
            });
        }
        #endregion

        #region サブ命令:原点サーチ
        /// <summary>
        /// Runs on the Setup caller's thread but sends nothing itself: each attempt enqueues a
        /// command for UpdateThread and waits. A rejected or failed send counts toward 5 tries. An
        /// accepted one resets that count, waits for the device to finish, then checks the adj bit:
        /// set means repeat, up to 10 times, and clear means success. For example, accepted with
        /// adj set and then accepted with adj clear returns true after two sends.
        /// </summary>
        private bool SearchOrigin()
        {
            bool ret = false;
            int itry = 0;
            int itryAdj = 0;
            do
            {
                bool finish = false;
                ret = false;
                if (itry > 0)
                {
                    Debug.Log($"retry {itry}");
                    Thread.Sleep(300);
                }

                SearchOriginCommand cmd = new SearchOriginCommand();
                cmd.callback = (err, _res) =>
                {
                    if (err == SerialManager.SendReceiveData.ErrorType.None)
                    {
                        ret = _res;
                    }
                    finish = true;
                };
                searchOriginCommand.Enqueue(cmd);
                SioUtil.WaitWhile(() => !finish);
                // カードリーダー上のカードが1mm以上ずれているか判定できないらしい
                // なのでエラーになればやりなおすしかない
                if (ret == false)
                {
                    itry++;
                    // In a do-while, continue jumps to the condition, so this retries while fewer
                    // than 5 sends have failed.
                    continue;
                }

                // itry counts consecutive send failures, so it restarts after an accepted command.
                ret = false;
                itry = 0;
                // Snapshot of the counter so the wait below ignores any status polled before this
                // point.
                int cntPrev = GetStatus().getCount;
                // 再送の必要があるか
                SioUtil.WaitWhile(() =>
                {
                    UjkmStatus status = GetStatus();
                    // 前回送信した搬送命令への応答か確認
                    if (cntPrev == status.getCount)
                    {
                        return true;
                    }
                    if(status.busy)
                    {
                        return true;
                    }
                    return false;
                });
                // Reads the cached status again after the wait; the adj bit alone decides between
                // repeating and finishing.
                if (GetStatus().adj)
                {
                    Debug.Log($"原点サーチリトライ");
                    itryAdj++;
                }
                else
                {
                    ret = true;
                    Debug.Log($"原点サーチ完了");
                }
            }
            while (ret == false && itry < 5 && itryAdj < 10);
            Debug.Log($"原点サーチ終了 {ret}");

            return ret;
        }

        /// <summary>
        /// Called only from UpdateThread; it reports the transfer error and whether reply byte 6
        /// was zero, which SearchOrigin treats as acceptance.
        /// </summary>
        private void SendSearchOrigin(Action<SerialManager.SendReceiveData.ErrorType, bool> callback)
        {
            // 原点サーチは完了通知がない。原点サーチコマンド送信時のレスポンスを正常に受信できていれば良い。
            byte[] send_data = new byte[1] { 0x00 };
            SendData(SubCommand.Command_Low, SubCommand.SearchOrigin, send_data, (r) =>
            {
                var error = r.GetError();
                bool completeOk = false;
                if (error == SerialManager.SendReceiveData.ErrorType.None)
                {
                    completeOk = r.receive_data[6] == 0x00 ? true : false;
                    Debug.Log("search origin " + r.receive_data[6].ToString("X02"));
                }
                SioUtil.Callback(callback, error, completeOk);
            });
        }
        #endregion
        #region 一定周期処理
        /// <summary>
        /// ステータスのチェックを行います
        /// </summary>
        public void Update()
        {
            // Judges only the status cached by UpdateThread. Each lo1/lo2 combination other than
            // both clear sets its own error, offset from NG_INTERNAL_ERROR_STATUS by a
            // UjkmError.BIT value; both clear leaves any earlier error unchanged.
            UjkmStatus status = GetStatus();
            if((status.lo1 == false) && (status.lo2 == true))
            {
                // ジャムセンサ１エラー 
                SetError((int)SerialManager.ErrorType.NG_INTERNAL_ERROR_STATUS + (int)(UjkmError.BIT.Ch1));
                return;
            }
            if ((status.lo1 == true) && (status.lo2 == false))
            {
                // ジャムセンサ２エラー
                SetError((int)SerialManager.ErrorType.NG_INTERNAL_ERROR_STATUS + (int)(UjkmError.BIT.Ch2));
                return;
            }
            if ((status.lo1 == true) && (status.lo2 == true))
            {
                // ジャムセンサエラー
                SetError((int)SerialManager.ErrorType.NG_INTERNAL_ERROR_STATUS + (int)(UjkmError.BIT.Ch3));
                return;
            }
        }
        #endregion

        #region スレッド処理
        /// <summary>
        /// Each pass polls status and waits for it. If that status isn't busy, it sends at most one
        /// queued origin search and then at most one queued move, waiting on each before going on,
        /// and then sleeps 10 ms. Both checks use the status read at the start of the pass.
        /// </summary>
        void UpdateThread()
        {
            while (!m_Abort)
            {
                bool finish = false;
                GetStatus((_res, _st) =>
                {
                    lock(m_Lock)
                    {
                        if (_res)
                        {
                            // A failed poll keeps the last good status.
                            m_Status = _st;
                        }
                        finish = true;
                    }
                });
                SioUtil.WaitWhile(() => !finish);

                var st = GetStatus();
                if (!st.busy && searchOriginCommand.Count > 0)
                {
                    SearchOriginCommand cmd = searchOriginCommand.Dequeue();
                    finish = false;
                    SendSearchOrigin((e, _res) =>
                    {
                        finish = true;
                        SioUtil.Callback(cmd.callback, e, _res);
                    });
                    SioUtil.WaitWhile(() => !finish);
                }

                MoveCommand nextMove = default(MoveCommand);
                bool hasMove = false;
                // Dequeues under the same lock the public Move uses; the send runs outside the
                // lock, so callers aren't blocked during the transfer.
                lock (moveCommand)
                {
                    if (!st.busy && moveCommand.Count > 0)
                    {
                        nextMove = moveCommand.Dequeue();
                        hasMove = true;
                    }
                }
                if (hasMove)
                {
                    finish = false;
                    Move(nextMove, () =>
                    {
                        finish = true;
                    });
                    SioUtil.WaitWhile(() => !finish);
                }

                // Pause between passes, so status is polled about every 10 ms plus transfer time.
                Thread.Sleep(10);
            }
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>
        /// Sets m_Abort and joins, so the loop finishes its current pass before the thread ends;
        /// disposedValue makes repeat calls no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (m_UpdateThread != null)
                {
                    m_Abort = true;
                    m_UpdateThread.Join();
                    m_UpdateThread = null;
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// The thread must be joined before base.Dispose drops the serial manager, since the loop's
        /// sends go through it.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            base.Dispose();
        }
        #endregion
    }
}
