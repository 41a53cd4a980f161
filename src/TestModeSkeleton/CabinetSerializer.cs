/*
 * Stores each settings object in its own file, as UTF-8 XML followed by an MD5 digest of those XML
 * bytes. Write serializes the object, appends the digest and writes both in one call. Read checks
 * the size, splits off the trailing digest, checks it and only then deserializes. Every failure is
 * logged and reported as a Result value with a false return.
 */
using CYNEBEX;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace TestModeSkeleton
{
    public static class CabinetSerializer
    {
        /// <summary>
        /// A plain StringWriter reports UTF-16, so XmlWriter would declare utf-16 in the XML
        /// header; this override makes the header match the UTF-8 bytes that are saved.
        /// </summary>
        public class EncodingStringWriter : StringWriter
        {
            public override Encoding Encoding { get; }
            public EncodingStringWriter(StringBuilder sb, Encoding encoding) : base(sb)
            {
                this.Encoding = encoding;
            }
        }

        public enum Result
        {
            Ok,
            FileOpenError,
            FileWriteError,
            FileSizeError,
            FileReadError,
            FileHashError,
            FileDeserializeError
        }

        
        /// <summary>
        /// Found by hashing an empty array, which gives the digest length (16 bytes for MD5), so
        /// Read can split any file without a fixed constant.
        /// </summary>
        private static readonly int hashByteSize;

        static CabinetSerializer()
        {
            hashByteSize = ComputeHash(Array.Empty<byte>()).Length;
        }

        public static bool Write<T>(string label, T data, out Result result)
            where T : class
        {
            var fno = Avs.FsOpenW(MakeFilePath(label));
            if (!Avs.IsFsOpenSuccess(fno))
            {
                Logger.LogWarning("FileOpenErro:" + MakeFilePath(label));
                result = Result.FileOpenError;
                return false;
            }

            var bytes = Serialize(data);
            // File layout is serialized bytes followed by their hash; a 300-byte XML body gives a
            // 316-byte file.
            var writeData = bytes.Concat(ComputeHash(bytes)).ToArray();
            var writeCtx = Avs.FsWrite(fno, writeData, writeData.Length);
            // The handle is closed before the write result is checked, so it is released on both
            // paths.
            Avs.FsClose(fno);

            if (writeCtx < 0)
            {
                Logger.LogWarning("FileWriteError:" + MakeFilePath(label));
                result = Result.FileWriteError;
                return false;
            }
            
            result = Result.Ok;
            return true;
        }

        public static bool Read<T>(string label, ref T data, out Result result)
            where T : class
        {
            var fno = Avs.FsOpenR(MakeFilePath(label));
            if (!Avs.IsFsOpenSuccess(fno))
            {
                Logger.Log("FileOpenError:" + MakeFilePath(label));
                result = Result.FileOpenError;
                return false;
            }

            var fileSize = Avs.FsFsize(fno);
            // A file shorter than the digest cannot hold one, so it is rejected before anything is
            // read.
            if (fileSize < 0 || fileSize < hashByteSize)
            {
                Logger.LogWarning("FileSizeError:" + MakeFilePath(label));
                Avs.FsClose(fno);
                result = Result.FileSizeError;
                return false;
            }

            var readData = new byte[fileSize];
            var readCtx = Avs.FsRead(fno, readData, readData.Length);
            Avs.FsClose(fno);

            if (readCtx < 0)
            {
                Logger.LogWarning("FileReadError:" + MakeFilePath(label));
                result = Result.FileReadError;
                return false;
            }

            // E.g. a 316-byte file splits into 300 XML bytes and a 16-byte hash.
            var dataLength = (int)fileSize - hashByteSize;
            var bytes = readData.Take(dataLength).ToArray();
            var hash = readData.Skip(dataLength);
            // Any change to either part makes the digests differ, and data is left untouched.
            if (!ComputeHash(bytes).SequenceEqual(hash))
            {
                Logger.LogWarning("FileHashError:" + MakeFilePath(label));
                result = Result.FileHashError;
                return false;
            }

            // data is only replaced after a successful deserialize; on every earlier return it
            // keeps the caller's value.
            try { data = Deserialize<T>(bytes, bytes.Length); }
            catch (Exception) // 型変更を想定してエラーハンドルを挟んでおくよ
            {
                Logger.LogWarning("FileDeserializeError:" + MakeFilePath(label));
                result = Result.FileDeserializeError;
                return false;
            }
            
            result = Result.Ok;
            return true;
        }

        private static byte[] Serialize<T>(T data)
            where T : class
        {
            var writer = new EncodingStringWriter(new StringBuilder(), Encoding.UTF8);
            var xmlWriterSettings = new XmlWriterSettings { Indent = true };
            
            using (var xw = XmlWriter.Create(writer, xmlWriterSettings))
            {
                var xsn = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // the default xsi/xsd namespace declarations to the root.
                xsn.Add(string.Empty, string.Empty);

                // Serializes by the runtime type, while Deserialize uses typeof(T).
                var serializer = new XmlSerializer(data.GetType());
                serializer.Serialize(xw, data, xsn);
            }

            // The string is encoded to UTF-8 bytes here, and those bytes are what Write hashes and
            // stores.
            return Encoding.UTF8.GetBytes(writer.ToString());
        }

        private static T Deserialize<T>(byte[] bytes, int count)
            where T : class
        {
            using var sr = new StringReader(Encoding.UTF8.GetString(bytes, 0, count));
            using var xr = XmlReader.Create(sr);
            return new XmlSerializer(typeof(T)).Deserialize(xr) as T; // nullが返ってくる場合がある
        }

        private static byte[] ComputeHash(byte[] buffer)
        {
            using var md5 = MD5.Create();
            return md5.ComputeHash(buffer);
        }

        /// <summary>
        /// Each label maps to its own file, e.g. "coin" to /dev/nvram/cb_coin.xml.
        /// </summary>
        private static string MakeFilePath(string label) => $"/dev/nvram/cb_{label}.xml";
    }
}
