// 替代 FenreNo.SharpZipLib 压缩库：ZipFile 的其余部分，实际工作交由 SharpZipLib 的 ZipFile 完成。
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace FenreNo.SharpZipLib.Zip
{
    /// <summary>
    /// 压缩文件，交由 SharpZipLib 的 ZipFile 读写。
    /// </summary>
    public partial class ZipFile
    {
        private readonly ICSharpCode.SharpZipLib.Zip.ZipFile baseFile;
        private readonly List<ArchiveReader> readers = new List<ArchiveReader>();

        private ZipFile(ICSharpCode.SharpZipLib.Zip.ZipFile baseFile)
        {
            this.baseFile = baseFile;
        }

        /// <summary>
        /// 在指定的流上新建压缩文件。
        /// </summary>
        public static ZipFile Create(Stream stream)
        {
            return new ZipFile(ICSharpCode.SharpZipLib.Zip.ZipFile.Create(stream));
        }

        public IEnumerator GetEnumerator()
        {
            return baseFile.GetEnumerator();
        }

        public void Dispose()
        {
            readers.ForEach(r => r.GetStream().Dispose());
            baseFile.Close();
        }

        internal void RegisterReader(ArchiveReader reader)
        {
            readers.Add(reader);
        }

        /// <summary>
        /// 查找同名的已有条目，没有时返回 null。
        /// </summary>
        internal ZipEntry FindExistingEntry(ZipEntry entry)
        {
            int index = baseFile.FindEntry(entry.Name, true);
            return index < 0 ? null : baseFile[index];
        }

        /// <summary>
        /// 按顺序逐个取出条目。
        /// </summary>
        internal class EntryEnumerator
        {
            private readonly ZipFile zipFile;
            private int index = -1;

            public EntryEnumerator(ZipFile zipFile)
            {
                this.zipFile = zipFile;
            }

            public object Advance()
            {
                return ++index < zipFile.baseFile.Count ? zipFile.baseFile[index] : null;
            }

            public int CurrentIndex()
            {
                return index;
            }
        }

        /// <summary>
        /// 从基础流中读取条目数据。
        /// </summary>
        internal class ArchiveReader
        {
            private readonly Stream stream;
            private long baseOffset;

            public ArchiveReader(Stream stream)
            {
                this.stream = stream;
            }

            public object GetHandle()
            {
                return this;
            }

            public Stream OpenBaseStream()
            {
                stream.Position = baseOffset;
                return stream;
            }

            public ArchiveCursor GetCursor()
            {
                return new ArchiveCursor(stream.Position);
            }

            public void SetBaseOffset(long offset)
            {
                baseOffset = offset;
            }

            public void Skip(long count)
            {
                stream.Seek(count, SeekOrigin.Current);
            }

            public Stream GetStream()
            {
                return stream;
            }

            public BinaryReader GetReader()
            {
                return new BinaryReader(stream);
            }
        }

        /// <summary>
        /// 基础流中的读取位置。
        /// </summary>
        internal class ArchiveCursor
        {
            public ArchiveCursor(long position)
            {
                Position = position;
            }

            public long Position { get; }
        }
    }
}
