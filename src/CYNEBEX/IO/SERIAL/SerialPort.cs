/*
 * Wraps a System.IO.Ports.SerialPort, passing open, close, read, write and break state through.
 * Line errors from ErrorReceived are counted atomically, and statistics builds a fresh snapshot of
 * that count and the input queue length at each read.
 */
using System;
using System.IO.Ports;

namespace CYNEBEX.IO.SERIAL
{
    /// <summary>
    /// COM port for SerialManager over System.IO.Ports, adding what the reader thread polls: the
    /// count of line errors so far and the bytes waiting in the input queue.
    /// </summary>
    public class SerialPort
    {
        public struct ComStat
        {
            public uint cbInQue;
        }

        public struct Statistics
        {
            public int errorCount;
            public ComStat comstat;
        }

        private readonly System.IO.Ports.SerialPort m_Port;
        private int m_ErrorCount;

        public SerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            m_Port = new System.IO.Ports.SerialPort(portName, baudRate, parity, dataBits, stopBits);
            // ErrorReceived fires on a port thread, hence Interlocked here and Volatile.Read in
            // statistics.
            m_Port.ErrorReceived += (s, e) => System.Threading.Interlocked.Increment(ref m_ErrorCount);
        }

        public bool IsOpen => m_Port.IsOpen;

        public bool BreakState
        {
            get => m_Port.BreakState;
            set => m_Port.BreakState = value;
        }

        public Statistics statistics
        {
            get
            {
                var st = new Statistics { errorCount = System.Threading.Volatile.Read(ref m_ErrorCount) };
                // BytesToRead throws on a closed port, so a closed port reports 0 queued bytes.
                st.comstat.cbInQue = m_Port.IsOpen ? (uint)m_Port.BytesToRead : 0;
                return st;
            }
        }

        public void Open() => m_Port.Open();

        public void Close() => m_Port.Close();

        public void Write(byte[] buffer, int offset, int count) => m_Port.Write(buffer, offset, count);

        /// <summary>
        /// The int byte count from the underlying Read, at most count, is returned as uint.
        /// </summary>
        public uint Read(byte[] buffer, int offset, int count) => (uint)m_Port.Read(buffer, offset, count);
    }
}
