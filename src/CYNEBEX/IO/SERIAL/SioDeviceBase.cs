/*
 * Binds a SerialManager to one device id and forwards permission requests and sends to that
 * manager, tagged with the id. It keeps the device's last Error under a private lock so other
 * threads can read it. Subclasses call SetError to record results and SendData to talk to the
 * device; Dispose only drops the manager reference.
 */
using System;
namespace CYNEBEX.IO.SERIAL
{
    public abstract class SioDeviceBase : IDisposable
    {
        public byte deviceId { get; private set; }

        /// <summary>
        /// Null after Dispose; every send and PermitExecIoCommand dereferences it.
        /// </summary>
        private SerialManager m_SioMan;
        private Error m_Error;

        public Error error
        {
            get
            {
                lock(m_Lock)
                {
                    return m_Error;
                }
            }
        }
        object m_Lock = new object();
        public SioDeviceBase(SerialManager sioMan, byte deviceId)
        {
            m_SioMan = sioMan;
            this.deviceId = deviceId;
        }

        /// <summary>
        /// 共通ディスポーサ
        /// </summary>
        public void Dispose()
        {
            if(m_SioMan != null)
            {
                m_SioMan = null;
            }
        }

        /// <summary>
        /// 外部からsendするときはこちらへ
        /// </summary>
        protected bool PermitExecIoCommand()
        {
            return m_SioMan.PermitExecIoCommand(this.deviceId);
        }

        protected byte SendData(byte command, byte sub_command, Action<SerialManager.SendReceiveData> callback = null)
        {
            // The no-data form passes null with an offset and length of 0.
            return m_SioMan.SendData(this.deviceId, command, sub_command, null, 0, 0, callback);
        }

        protected byte SendData(byte command, byte sub_command, byte[] data, Action<SerialManager.SendReceiveData> callback = null)
        {
            // Sends all of data, which must be non-null because its Length is read here.
            return m_SioMan.SendData(this.deviceId, command, sub_command, data, 0, data.Length, callback);
        }

        protected byte SendData(byte command, byte sub_command, byte[] data, int offset, int length, Action<SerialManager.SendReceiveData> callback = null)
        {
            // Only this overload rejects command 0; the other two pass it straight to the manager.
            if(command == 0)
            {
                throw new System.ArgumentException();
            }

            return m_SioMan.SendData(this.deviceId, command, sub_command, data, offset, length, callback);
        }

        /// <summary>
        /// Replaces the stored error on every call; an etype of 0 records success without logging.
        /// </summary>
        protected Error SetError(int etype)
        {
            if (etype != 0)
            {
                UnityEngine.Debug.LogError($"error deviceId:{deviceId} etype:{etype}");
            }
            lock (m_Lock)
            {
                m_Error = new Error(deviceId, etype, null);
                return m_Error;
            }
        }
        public Error GetError()
        {
            return error;
        }

        public void ClearError()
        {
            lock (m_Lock)
            {
                m_Error.Clear();
            }
        }
    }
}
