/*
 * Provides ZipFile with a set of static forwarding methods that take loosely typed object
 * arguments. Most of them cast each argument to the type named in the body, such as ZipEntry,
 * Stream, ArrayList, Hashtable, ZipExtraData, IArchiveStorage or ArchiveReader, and then make a
 * single call or property access whose result they hand back. Every method carries NoInlining, so
 * the JIT keeps each one as its own call frame instead of merging it into the caller. None of the
 * methods holds state: all state lives in the objects passed in, so any rule about call order
 * comes from the member being forwarded to. An argument of the wrong type fails at the cast with
 * InvalidCastException, and calling a member on a null object raises NullReferenceException.
 */
namespace ICSharpCode.SharpZipLib.Zip {
    public partial class ZipFile : System.Collections.IEnumerable, System.IDisposable {
        /// <summary>
        /// Returns the entry's Name boxed as object; the caller casts it back to string before
        /// comparing or formatting it, and the result can be passed straight into CompareStrings or
        /// IsDifferentName.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEntryName(object entry) {
            return ((ZipEntry)entry).Name;
        }
        /// <summary>
        /// Hands out the invariant culture as object so it can be passed directly as the culture
        /// argument of CompareStrings, giving an ordering that does not depend on the machine's
        /// locale.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInvariantCulture() {
            return System.Globalization.CultureInfo.InvariantCulture;
        }
        /// <summary>
        /// Returns a negative, zero or positive value; a null string sorts before any non-null
        /// string and two nulls compare equal; with ignoreCase true, "Data.txt" against "data.TXT"
        /// yields 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int CompareStrings(object first, object second, bool ignoreCase, object culture) {
            return string.Compare((string)first, (string)second, ignoreCase, (System.Globalization.CultureInfo)culture);
        }
        /// <summary>
        /// Reads the entry's ZipFileIndex without changing the entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetEntryFileIndex(object entry) {
            return ((ZipEntry)entry).ZipFileIndex;
        }
        /// <summary>
        /// Uses the string inequality operator, which is ordinal and case-sensitive, unlike
        /// CompareStrings: "a" against "A" gives true, two nulls give false, and null against ""
        /// gives true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsDifferentName(object first, object second) {
            return (string)first != (string)second;
        }
        /// <summary>
        /// Returns the CompressionMethod enum unboxed, so the caller can test it without a further
        /// cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static CompressionMethod GetEntryCompressionMethod(object entry) {
            return ((ZipEntry)entry).CompressionMethod;
        }
        /// <summary>
        /// Reads CompressedSize; GetDescriptorCompressedSize returns the matching descriptor value
        /// as a long, so the two can be compared directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetEntryCompressedSize(object entry) {
            return ((ZipEntry)entry).CompressedSize;
        }
        /// <summary>
        /// Reads the entry's IsCrypted flag; SetEntryCrypted writes the same property.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEntryCrypted(object entry) {
            return ((ZipEntry)entry).IsCrypted;
        }
        /// <summary>
        /// The arguments are not cast: string.Concat(object, object) turns each into text and
        /// treats null as empty, so ("dir/", null) gives "dir/".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second) {
            return string.Concat(first, second);
        }
        /// <summary>
        /// Runs the ZipTestResultHandler delegate synchronously with the status and message; the
        /// handler must not be null, and the status must be a TestStatus.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void NotifyTestResult(object handler, object status, object message) {
            ((ZipTestResultHandler)handler).Invoke((TestStatus)status, (string)message);
        }
        /// <summary>
        /// Attaches the entry to the test status before that entry's work is reported.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyTestEntry(object status, object entry) {
            ((TestStatus)status).SetEntry((ZipEntry)entry);
        }
        /// <summary>
        /// Records which TestOperation the status now describes; a handler reached through
        /// NotifyTestResult sees this value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyTestOperation(object status, TestOperation operation) {
            ((TestStatus)status).SetOperation(operation);
        }
        /// <summary>
        /// Forwards to TestStatus.AddError; GetTestErrorCount reads the ErrorCount of the same
        /// status object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CompleteTestStatus(object status) {
            ((TestStatus)status).AddError();
        }
        /// <summary>
        /// Extracts the exception's Message text, for example to pass it into FormatText.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object exception) {
            return ((System.Exception)exception).Message;
        }
        /// <summary>
        /// Formats with one argument, so "Entry {0} failed" with "a.txt" gives "Entry a.txt
        /// failed"; a null format throws ArgumentNullException, and a placeholder such as {1}
        /// throws FormatException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FormatText(object format, object arg) {
            return string.Format((string)format, arg);
        }
        /// <summary>
        /// Reads the entry's IsFile property; IsDirectoryEntry reads IsDirectory.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsFileEntry(object entry) {
            return ((ZipEntry)entry).IsFile;
        }
        /// <summary>
        /// Adds buffer[offset] through buffer[offset + count - 1] to the running CRC-32. Pass the
        /// count a read actually returned: if ReadStreamBlock returned 300 of 4096 requested bytes,
        /// count must be 300, or stale buffer bytes would enter the checksum.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void UpdateChecksum(object crc, object buffer, int offset, int count) {
            ((ICSharpCode.SharpZipLib.Checksums.Crc32)crc).Update((byte[])buffer, offset, count);
        }
        /// <summary>
        /// Adds the given number of bytes to the TestStatus progress total.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddTestBytes(object status, long bytes) {
            ((TestStatus)status).AddBytesTested(bytes);
        }
        /// <summary>
        /// Stream.Read can return fewer bytes than count and returns 0 only at end of stream, so
        /// the returned count, not the requested one, says how much of the buffer is valid.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ReadStreamBlock(object stream, object buffer, int offset, int count) {
            return ((System.IO.Stream)stream).Read((byte[])buffer, offset, count);
        }
        /// <summary>
        /// Returns the entry's stored CRC as a long, the same type as GetChecksumValue and
        /// GetDescriptorCrc, so all three can be compared without conversion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetEntryCrc(object entry) {
            return ((ZipEntry)entry).Crc;
        }
        /// <summary>
        /// Reads the CRC accumulated so far by UpdateChecksum calls on the same Crc32 instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetChecksumValue(object crc) {
            return ((ICSharpCode.SharpZipLib.Checksums.Crc32)crc).Value;
        }
        /// <summary>
        /// Returns the raw integer Flags field; SetEntryFlags writes it back, and DecodeEntryName
        /// and EncodeEntryName take a flags value as their first argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetEntryFlags(object entry) {
            return ((ZipEntry)entry).Flags;
        }
        /// <summary>
        /// Reads LocalHeaderRequiresZip64 from the entry; CentralHeaderNeedsZip64 reads the
        /// matching property for the central header.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool LocalHeaderNeedsZip64(object entry) {
            return ((ZipEntry)entry).LocalHeaderRequiresZip64;
        }
        /// <summary>
        /// Passes the flag and the DescriptorData to the ArchiveWriter's SetDescriptor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDescriptorData(object writer, bool flag, object data) {
            ((ArchiveWriter)writer).SetDescriptor(flag, (DescriptorData)data);
        }
        /// <summary>
        /// The three descriptor getters below return long values that line up with GetEntryCrc,
        /// GetEntryCompressedSize and GetEntrySize.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetDescriptorCrc(object data) {
            return ((DescriptorData)data).Crc;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetDescriptorCompressedSize(object data) {
            return ((DescriptorData)data).CompressedSize;
        }
        /// <summary>
        /// Reads the entry's uncompressed Size; SetEntrySize writes it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetEntrySize(object entry) {
            return ((ZipEntry)entry).Size;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetDescriptorSize(object data) {
            return ((DescriptorData)data).Size;
        }
        /// <summary>
        /// Reads the number of errors recorded on the TestStatus.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetTestErrorCount(object status) {
            return ((TestStatus)status).ErrorCount;
        }
        /// <summary>
        /// Reads the entry's Offset; SetEntryOffset writes it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetEntryOffset(object entry) {
            return ((ZipEntry)entry).Offset;
        }
        /// <summary>
        /// Returns the new absolute position: seeking -10 from SeekOrigin.End on a 1000-byte stream
        /// returns 990. A stream that cannot seek throws NotSupportedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long SeekStream(object stream, long offset, System.IO.SeekOrigin origin) {
            return ((System.IO.Stream)stream).Seek(offset, origin);
        }
        /// <summary>
        /// Unlike ReadStreamBlock, this returns no count, because StreamUtils.ReadFully is asked to
        /// fill the whole buffer; the buffer's length sets how many bytes are consumed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ReadFullyFromStream(object stream, object buffer) {
            ICSharpCode.SharpZipLib.Core.StreamUtils.ReadFully((System.IO.Stream)stream, (byte[])buffer);
        }
        /// <summary>
        /// Returns whether ZipExtraData.Find locates a record with the given header ID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool HasExtraHeader(object extraData, int headerID) {
            return ((ZipExtraData)extraData).Find(headerID);
        }
        /// <summary>
        /// Two-argument form of FormatText: "{0} of {1}" with 3 and 10 gives "3 of 10".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FormatTextWithArgs(object format, object arg0, object arg1) {
            return string.Format((string)format, arg0, arg1);
        }
        /// <summary>
        /// Reads a long from the extra data's current read position; GetExtraReadIndex reports that
        /// position.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long ReadExtraLong(object extraData) {
            return ((ZipExtraData)extraData).ReadLong();
        }
        /// <summary>
        /// The instance check on an entry; IsMethodSupported below asks the same question of a bare
        /// CompressionMethod through the static overload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEntryMethodSupported(object entry) {
            return ((ZipEntry)entry).IsCompressionMethodSupported();
        }
        /// <summary>
        /// Turns raw name bytes into a string using the flags value; EncodeEntryName goes the other
        /// way and takes the same kind of flags argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object DecodeEntryName(int flags, object data) {
            return ZipConstants.ConvertToStringExt(flags, (byte[])data);
        }
        /// <summary>
        /// Reads the entry's IsDirectory property.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsDirectoryEntry(object entry) {
            return ((ZipEntry)entry).IsDirectory;
        }
        /// <summary>
        /// Passes the name and the relaxed switch to ZipNameTransform.IsValidName and returns its
        /// verdict.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsValidEntryName(object name, bool relaxed) {
            return ZipNameTransform.IsValidName((string)name, relaxed);
        }
        /// <summary>
        /// Monitor.Exit must run on the thread that entered the lock on this same object, so it is
        /// normally placed in a finally block. Otherwise it throws SynchronizationLockException,
        /// and a null lock object throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ReleaseMonitor(object lockObject) {
            System.Threading.Monitor.Exit(lockObject);
        }
        /// <summary>
        /// The getter and the setter below read and replace the factory's NameTransform, which
        /// affects the entries the factory creates after the change.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFactoryNameTransform(object factory) {
            return ((IEntryFactory)factory).NameTransform;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFactoryNameTransform(object factory, object transform) {
            ((IEntryFactory)factory).NameTransform = (ICSharpCode.SharpZipLib.Core.INameTransform)transform;
        }
        /// <summary>
        /// Returns the index the item was stored at: adding to a list of 3 items returns 3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int AddToList(object list, object item) {
            return ((System.Collections.ArrayList)list).Add(item);
        }
        /// <summary>
        /// Hashtable.Add throws ArgumentException on a duplicate key and ArgumentNullException on a
        /// null key; TableHasKey can test for the key first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddToTable(object table, object key, object value) {
            ((System.Collections.Hashtable)table).Add(key, value);
        }
        /// <summary>
        /// Reads the ArrayList's Count; valid indexes for GetListItem and SetListItem run from 0 to
        /// this value minus one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetListCount(object list) {
            return ((System.Collections.ArrayList)list).Count;
        }
        /// <summary>
        /// Removes every key from the Hashtable; the table object itself stays usable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ClearTable(object table) {
            ((System.Collections.Hashtable)table).Clear();
        }
        /// <summary>
        /// Calls Advance on the nested EntryEnumerator and returns its result as object;
        /// GetCurrentIndex reads the same enumerator's position.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object AdvanceEnumerator(object enumerator) {
            return ((ZipFile.EntryEnumerator)enumerator).Advance();
        }
        /// <summary>
        /// Hands three long values and a byte buffer to the ArchiveWriter's WriteBlock.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteEntryBlock(object writer, long first, long second, long third, object buffer) {
            ((ArchiveWriter)writer).WriteBlock(first, second, third, (byte[])buffer);
        }
        /// <summary>
        /// The cast to IDisposable throws InvalidCastException for an object that does not
        /// implement it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object disposable) {
            ((System.IDisposable)disposable).Dispose();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetCurrentIndex(object enumerator) {
            return ((ZipFile.EntryEnumerator)enumerator).CurrentIndex();
        }
        /// <summary>
        /// Returns the ArchiveReader's handle as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEntryHandle(object reader) {
            return ((ZipFile.ArchiveReader)reader).GetHandle();
        }
        /// <summary>
        /// Indexes outside 0 to Count minus 1 throw ArgumentOutOfRangeException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetListItem(object list, int index) {
            return ((System.Collections.ArrayList)list)[index];
        }
        /// <summary>
        /// Replaces the item at an existing index; Count does not change, so this cannot append.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetListItem(object list, int index, object item) {
            ((System.Collections.ArrayList)list)[index] = item;
        }
        /// <summary>
        /// Static counterpart of IsEntryMethodSupported; it needs only the method value, not an
        /// entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMethodSupported(CompressionMethod method) {
            return ZipEntry.IsCompressionMethodSupported(method);
        }
        /// <summary>
        /// Asks the factory to build a file entry from the name; CreateFileEntryWithOptions passes
        /// an extra boolean to the two-argument MakeFileEntry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateFileEntry(object factory, object fileName) {
            return ((IEntryFactory)factory).MakeFileEntry((string)fileName);
        }
        /// <summary>
        /// Writes the entry's IsUnicodeText property.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetUnicodeTextFlag(object entry, bool value) {
            ((ZipEntry)entry).IsUnicodeText = value;
        }
        /// <summary>
        /// Writes the entry's CompressionMethod; GetEntryCompressionMethod reads it back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryCompressionMethod(object entry, CompressionMethod value) {
            ((ZipEntry)entry).CompressionMethod = value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateFileEntryWithOptions(object factory, object fileName, bool useFileSystem) {
            return ((IEntryFactory)factory).MakeFileEntry((string)fileName, useFileSystem);
        }
        /// <summary>
        /// Builds a directory entry through the factory's MakeDirectoryEntry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateDirectoryEntry(object factory, object directoryName) {
            return ((IEntryFactory)factory).MakeDirectoryEntry((string)directoryName);
        }
        /// <summary>
        /// Writes a single byte at the stream's current position and moves the position forward by
        /// one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteStreamByte(object stream, byte value) {
            ((System.IO.Stream)stream).WriteByte(value);
        }
        /// <summary>
        /// Returns the stream produced by the ArchiveReader's OpenBaseStream.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenBaseStream(object reader) {
            return ((ZipFile.ArchiveReader)reader).OpenBaseStream();
        }
        /// <summary>
        /// Reading Position on a stream that cannot seek throws NotSupportedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetStreamPosition(object stream) {
            return ((System.IO.Stream)stream).Position;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryOffset(object entry, long value) {
            ((ZipEntry)entry).Offset = value;
        }
        /// <summary>
        /// The only private member here, so it is reachable only inside ZipFile; it returns the
        /// nested ArchiveCursor typed rather than as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ZipFile.ArchiveCursor GetReaderCursor(object reader) {
            return ((ZipFile.ArchiveReader)reader).GetCursor();
        }
        /// <summary>
        /// The setters below each write one ZipEntry property and return nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryCompressedSize(object entry, long value) {
            ((ZipEntry)entry).CompressedSize = value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryCrc(object entry, long value) {
            ((ZipEntry)entry).Crc = value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryFlags(object entry, int value) {
            ((ZipEntry)entry).Flags = value;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryCrypted(object entry, bool value) {
            ((ZipEntry)entry).IsCrypted = value;
        }
        /// <summary>
        /// Calls ForceZip64 on the entry; IsEntryZip64Forced reads the resulting state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ForceEntryZip64(object entry) {
            ((ZipEntry)entry).ForceZip64();
        }
        /// <summary>
        /// Reads the entry's Version number.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetEntryVersion(object entry) {
            return ((ZipEntry)entry).Version;
        }
        /// <summary>
        /// Returns DosTime as a long without converting it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetEntryDosTime(object entry) {
            return ((ZipEntry)entry).DosTime;
        }
        /// <summary>
        /// Reads HasCrc from the entry, which can be checked before relying on GetEntryCrc.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool HasEntryCrc(object entry) {
            return ((ZipEntry)entry).HasCrc;
        }
        /// <summary>
        /// Passes the offset to the ArchiveReader's SetBaseOffset.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetBaseOffset(object reader, long offset) {
            ((ZipFile.ArchiveReader)reader).SetBaseOffset(offset);
        }
        /// <summary>
        /// Passes the count to the ArchiveReader's Skip.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SkipEntryBytes(object reader, long count) {
            ((ZipFile.ArchiveReader)reader).Skip(count);
        }
        /// <summary>
        /// Reverse of DecodeEntryName: turns a name into bytes under the given flags.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EncodeEntryName(int flags, object name) {
            return ZipConstants.ConvertToArray(flags, (string)name);
        }
        /// <summary>
        /// Returns the entry's ExtraData bytes; SetEntryExtraData assigns a new array to the same
        /// property.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEntryExtraData(object entry) {
            return ((ZipEntry)entry).ExtraData;
        }
        /// <summary>
        /// The extra-data calls below (StartNewEntry, AddLeLong, AddNewEntry, Delete, GetEntryData)
        /// are exposed one by one, so the order they run in is the order they are called in.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void BeginExtraEntry(object extraData) {
            ((ZipExtraData)extraData).StartNewEntry();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddLongToExtra(object extraData, long toAdd) {
            ((ZipExtraData)extraData).AddLeLong(toAdd);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddExtraHeader(object extraData, int headerID) {
            ((ZipExtraData)extraData).AddNewEntry(headerID);
        }
        /// <summary>
        /// Returns the result of ZipExtraData.Delete for the given header ID.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool RemoveExtraHeader(object extraData, int headerID) {
            return ((ZipExtraData)extraData).Delete(headerID);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExtraEntryData(object extraData) {
            return ((ZipExtraData)extraData).GetEntryData();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntryExtraData(object entry, object data) {
            ((ZipEntry)entry).ExtraData = (byte[])data;
        }
        /// <summary>
        /// Writes count bytes from buffer starting at offset; the Stream.Write overload used here
        /// returns nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WriteStreamBlock(object stream, object buffer, int offset, int count) {
            ((System.IO.Stream)stream).Write((byte[])buffer, offset, count);
        }
        /// <summary>
        /// Exposes the extra data's current read position, which ReadExtraLong reads from.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetExtraReadIndex(object extraData) {
            return ((ZipExtraData)extraData).CurrentReadIndex;
        }
        /// <summary>
        /// Reports whether ForceEntryZip64 has been applied to this entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEntryZip64Forced(object entry) {
            return ((ZipEntry)entry).IsZip64Forced();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool CentralHeaderNeedsZip64(object entry) {
            return ((ZipEntry)entry).CentralHeaderRequiresZip64;
        }
        /// <summary>
        /// Returns the entry's Comment; EncodeToBytes can turn such text into bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEntryComment(object entry) {
            return ((ZipEntry)entry).Comment;
        }
        /// <summary>
        /// Reads the entry's ExternalFileAttributes as an int.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetEntryExternalAttributes(object entry) {
            return ((ZipEntry)entry).ExternalFileAttributes;
        }
        /// <summary>
        /// With the ASCII encoding returned here, GetBytes replaces any character above 0x7F with
        /// '?', so "é" becomes the single byte 0x3F.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAsciiEncoding() {
            return System.Text.Encoding.ASCII;
        }
        /// <summary>
        /// Encoding.GetBytes on a null string throws ArgumentNullException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EncodeToBytes(object encoding, object text) {
            return ((System.Text.Encoding)encoding).GetBytes((string)text);
        }
        /// <summary>
        /// Disposes the IArchiveStorage.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DisposeArchiveStorage(object storage) {
            ((IArchiveStorage)storage).Dispose();
        }
        /// <summary>
        /// Runs the name through the transform's file rule; TransformDirectoryName uses the
        /// transform's directory rule instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object TransformFileName(object transform, object name) {
            return ((ICSharpCode.SharpZipLib.Core.INameTransform)transform).TransformFile((string)name);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object TransformDirectoryName(object transform, object name) {
            return ((ICSharpCode.SharpZipLib.Core.INameTransform)transform).TransformDirectory((string)name);
        }
        /// <summary>
        /// Returns the smaller value, for example capping a read: (4096, 1500) gives 1500.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetSmallerValue(int first, int second) {
            return System.Math.Min(first, second);
        }
        /// <summary>
        /// Setting Position on a stream that cannot seek throws NotSupportedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetStreamPosition(object stream, long position) {
            ((System.IO.Stream)stream).Position = position;
        }
        /// <summary>
        /// Hashtable's indexer returns null for a missing key instead of throwing, so this check
        /// separates a missing key from a key stored with a null value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool TableHasKey(object table, object key) {
            return ((System.Collections.Hashtable)table).ContainsKey(key);
        }
        /// <summary>
        /// Returns null when the key is absent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTableValue(object table, object key) {
            return ((System.Collections.Hashtable)table)[key];
        }
        /// <summary>
        /// Setting IsStreamOwner to false leaves the underlying stream open when the
        /// DeflaterOutputStream is closed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDeflaterStreamOwner(object stream, bool value) {
            ((ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream)stream).IsStreamOwner = value;
        }
        /// <summary>
        /// Returns the ArchiveReader's stream as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEntryStream(object reader) {
            return ((ZipFile.ArchiveReader)reader).GetStream();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetEntryReader(object reader) {
            return ((ZipFile.ArchiveReader)reader).GetReader();
        }
        /// <summary>
        /// Asks the dynamic data source for the entry's source by entry and name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDynamicSource(object dataSource, object entry, object name) {
            return ((IDynamicDataSource)dataSource).GetSource((ZipEntry)entry, (string)name);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetEntrySize(object entry, long value) {
            ((ZipEntry)entry).Size = value;
        }
        /// <summary>
        /// Passes the ArchiveReader to the ZipFile's RegisterReader.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RegisterEntryHandle(object zipFile, object reader) {
            ((ZipFile)zipFile).RegisterReader((ZipFile.ArchiveReader)reader);
        }
        /// <summary>
        /// Returns ZipFile.FindExistingEntry's answer for the given entry, as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LocateEntry(object zipFile, object entry) {
            return ((ZipFile)zipFile).FindExistingEntry((ZipEntry)entry);
        }
        /// <summary>
        /// Returns the writer's block count for the given entry.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetEntryBlockCount(object writer, object entry) {
            return ((ArchiveWriter)writer).GetBlockCount((ZipEntry)entry);
        }
        /// <summary>
        /// Returns the storage's UpdateMode typed as FileUpdateMode, not as object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static FileUpdateMode GetArchiveUpdateMode(object storage) {
            return ((IArchiveStorage)storage).UpdateMode;
        }
        /// <summary>
        /// Returns the stream produced by the storage's MakeTemporaryCopy of the given stream.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateTemporaryCopy(object storage, object stream) {
            return ((IArchiveStorage)storage).MakeTemporaryCopy((System.IO.Stream)stream);
        }
        /// <summary>
        /// Switches the ArchiveWriter's temporary mode through SetTemporary.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTemporaryMode(object writer, bool value) {
            ((ArchiveWriter)writer).SetTemporary(value);
        }
        /// <summary>
        /// Closes the stream.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseStream(object stream) {
            ((System.IO.Stream)stream).Close();
        }
        /// <summary>
        /// Returns the stream produced by the storage's OpenForDirectUpdate for the given stream.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenForDirectWrite(object storage, object stream) {
            return ((IArchiveStorage)storage).OpenForDirectUpdate((System.IO.Stream)stream);
        }
        /// <summary>
        /// Passes two ints, a long and another int to the writer's ReadBlock and returns its long
        /// result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long ReadEntryBlock(object writer, int first, long second, int third, int fourth) {
            return ((ArchiveWriter)writer).ReadBlock(first, second, third, fourth);
        }
        /// <summary>
        /// Passes the block number to the writer's ReleaseBlock.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ReleaseEntryBlock(object writer, int block) {
            ((ArchiveWriter)writer).ReleaseBlock(block);
        }
        /// <summary>
        /// SetLength truncates or extends the stream to exactly the given length; a stream that
        /// cannot seek or be written throws NotSupportedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetStreamLength(object stream, long length) {
            ((System.IO.Stream)stream).SetLength(length);
        }
        /// <summary>
        /// Returns the result of the storage's ConvertTemporaryToFinal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FinalizeTemporaryArchive(object storage) {
            return ((IArchiveStorage)storage).ConvertTemporaryToFinal();
        }
        /// <summary>
        /// ArrayList.Sort orders the list in place with the given comparer; it is not a stable
        /// sort, so items the comparer ranks equal may change places.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SortList(object list, object comparer) {
            ((System.Collections.ArrayList)list).Sort((System.Collections.IComparer)comparer);
        }
        /// <summary>
        /// Returns the storage's temporary output stream.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTemporaryOutputStream(object storage) {
            return ((IArchiveStorage)storage).GetTemporaryOutput();
        }
        /// <summary>
        /// Opens a new ZipFile over the given stream through ZipFile.Create and returns it as
        /// object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenArchiveStream(object stream) {
            return Create((System.IO.Stream)stream);
        }
    }
}
