// 替代 FenreNo.SharpZipLib 压缩库：解压及校验所用的类型，实际工作交由 SharpZipLib 完成。
using System.Collections.Generic;

namespace FenreNo.SharpZipLib.Zip
{
    /// <summary>
    /// 快速解压，交由 SharpZipLib 的 FastZip 完成。
    /// </summary>
    public class FastZip : ICSharpCode.SharpZipLib.Zip.FastZip
    {
        public FastZip(FastZipEvents events) : base(events)
        {
        }
    }

    /// <summary>
    /// 快速解压的事件。
    /// </summary>
    public class FastZipEvents : ICSharpCode.SharpZipLib.Zip.FastZipEvents
    {
    }

    /// <summary>
    /// 条目的校验数据。
    /// </summary>
    internal class DescriptorData
    {
        public long Crc { get; set; }
        public long CompressedSize { get; set; }
        public long Size { get; set; }
    }

    /// <summary>
    /// 按块写入条目数据。
    /// </summary>
    internal class ArchiveWriter
    {
        private readonly List<byte[]> blocks = new List<byte[]>();
        private bool useDescriptor;
        private DescriptorData descriptor;
        private bool temporary;

        public void SetDescriptor(bool flag, DescriptorData data)
        {
            useDescriptor = flag;
            descriptor = data;
        }

        public void WriteBlock(long crc, long compressedSize, long size, byte[] buffer)
        {
            descriptor = new DescriptorData { Crc = crc, CompressedSize = compressedSize, Size = size };
            blocks.Add(buffer);
        }

        public int GetBlockCount(ZipEntry entry)
        {
            return blocks.Count;
        }

        public void SetTemporary(bool value)
        {
            temporary = value;
        }

        /// <summary>
        /// 返回指定块从偏移处起最多可读的字节数。
        /// </summary>
        public long ReadBlock(int block, long offset, int count, int extra)
        {
            byte[] buffer = blocks[block];
            return buffer == null ? 0 : System.Math.Min(buffer.LongLength - offset, count + extra);
        }

        public void ReleaseBlock(int block)
        {
            blocks[block] = null;
        }
    }

    /// <summary>
    /// 压缩文件的校验状态。
    /// </summary>
    public class TestStatus
    {
        public ZipEntry Entry { get; private set; }
        public TestOperation Operation { get; private set; }
        public int ErrorCount { get; private set; }
        public long BytesTested { get; private set; }

        internal void SetEntry(ZipEntry entry)
        {
            Entry = entry;
            BytesTested = 0;
        }

        internal void SetOperation(TestOperation operation)
        {
            Operation = operation;
        }

        internal void AddError()
        {
            ErrorCount++;
        }

        internal void AddBytesTested(long bytes)
        {
            BytesTested += bytes;
        }
    }

    /// <summary>
    /// 校验结果的回调。
    /// </summary>
    public delegate void ZipTestResultHandler(TestStatus status, string message);

    /// <summary>
    /// 条目名称的编码转换，交由 SharpZipLib 的 StringCodec 完成。
    /// </summary>
    public static class ZipConstants
    {
        public static string ConvertToStringExt(int flags, byte[] data)
        {
            return StringCodec.Default.ZipInputEncoding(flags).GetString(data);
        }

        public static byte[] ConvertToArray(int flags, string str)
        {
            return StringCodec.Default.ZipInputEncoding(flags).GetBytes(str);
        }
    }
}
