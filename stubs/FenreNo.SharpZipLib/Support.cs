// 替代 FenreNo.SharpZipLib 压缩库：校验、流及名称转换，实际工作交由 SharpZipLib 完成。
using System;
using System.IO;

namespace FenreNo.SharpZipLib.Checksums
{
    /// <summary>
    /// CRC32 校验，交由 SharpZipLib 的 Crc32 计算。
    /// </summary>
    public class Crc32
    {
        private readonly ICSharpCode.SharpZipLib.Checksum.Crc32 crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();

        public long Value => crc.Value;

        public void Update(byte[] buffer, int offset, int count)
        {
            crc.Update(new ArraySegment<byte>(buffer, offset, count));
        }
    }
}

namespace FenreNo.SharpZipLib.Core
{
    /// <summary>
    /// 文件名转换。
    /// </summary>
    public interface INameTransform : ICSharpCode.SharpZipLib.Core.INameTransform
    {
    }

    /// <summary>
    /// 流工具，交由 SharpZipLib 的 StreamUtils 完成。
    /// </summary>
    public static class StreamUtils
    {
        public static void ReadFully(Stream stream, byte[] buffer)
        {
            ICSharpCode.SharpZipLib.Core.StreamUtils.ReadFully(stream, buffer);
        }
    }
}

namespace FenreNo.SharpZipLib.Zip.Compression.Streams
{
    /// <summary>
    /// 压缩输出流，交由 SharpZipLib 的 DeflaterOutputStream 完成。
    /// </summary>
    public class DeflaterOutputStream : ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream
    {
        public DeflaterOutputStream(Stream baseOutputStream) : base(baseOutputStream)
        {
        }
    }
}
