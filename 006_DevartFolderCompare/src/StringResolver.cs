/*
 * Resolves integer ids to strings held in an embedded manifest resource, serving repeats from an
 * in-memory cache under a lock. On first use LookupString opens the resource and reads a header
 * that picks either a shared key or per-entry keys. It then derives a stream key from values
 * gathered by the static constructor and during that call. Each id maps to a stream position whose
 * entry is decrypted through Decryptor.ax, optionally decompressed by Decompress, and decoded as
 * single-byte or UTF-16 text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
internal static partial class StringResolver
{
    #region internal classes

    /// <summary>
    /// Open-addressing hash table from int id to string, with linear probing; the length is always
    /// a power of two, so key &amp; (length - 1) is the home slot.
    /// </summary>
    internal sealed class StringCache
    {
        internal struct CacheEntry
        {
            public int key;
            public string value;
        }
        /// <summary>
        /// A slot with a null value is empty; its key is ignored by Grow and overwritten by Insert.
        /// </summary>
        private CacheEntry[] entries;

        private int count;

        public StringCache()
        {
            entries = new CacheEntry[16];
        }

        /// <summary>
        /// Rounds twice the requested size up to a power of two, at least 16. For size 5, 10 fits
        /// in 16; for size 20, 40 gives 16, 32, 64. If doubling overflows to a negative number, the
        /// length falls back to 16.
        /// </summary>
        public StringCache(int size)
        {
            int num = 16;
            size <<= 1;
            while ((num < size) && (num > 0))
            {
                num <<= 1;
            }
            if (num < 0)
            {
                num = 16;
            }
            entries = new CacheEntry[num];
        }

        public int GetCount()
        {
            return count;
        }

        /// <summary>
        /// Doubles the table and reinserts every filled slot at its new home slot, recounting
        /// entries. If doubling would overflow, the table is left as it is.
        /// </summary>
        private void Grow()
        {
            CacheEntry[] array = entries;
            int num = array.Length;
            int num2 = num << 1;
            if (num2 <= 0)
            {
                return;
            }
            CacheEntry[] array2 = new CacheEntry[num2];
            int num3 = 0;
            for (int i = 0; i < num; i++)
            {
                string value = array[i].value;
                if (value == null)
                {
                    continue;
                }
                int entryKey = array[i].key;
                int num4 = entryKey & (num2 - 1);
                while (true)
                {
                    if (array2[num4].value == null)
                    {
                        array2[num4].value = value;
                        array2[num4].key = entryKey;
                        num3++;
                        break;
                    }
                    num4++;
                    if (num4 >= num2)
                    {
                        num4 = 0;
                    }
                }
            }
            entries = array2;
            count = num3;
        }

        /// <summary>
        /// Probing stops at a matching key or at an empty slot, so a miss costs one run of filled
        /// slots. An empty slot holding key 0 matches id 0 but yields its null value, the same as a
        /// miss.
        /// </summary>
        public string Find(int key)
        {
            CacheEntry[] array = entries;
            int num = array.Length;
            int num2 = key & (num - 1);
            string result = null;
            while (true)
            {
                if (array[num2].key == key)
                {
                    result = array[num2].value;
                    break;
                }
                if (array[num2].value == null)
                {
                    break;
                }
                num2++;
                if (num2 >= num)
                {
                    num2 = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Overwrites the value for an existing key or takes the first empty slot in the probe run.
        /// Only a new entry raises count, and once count passes half the length the table grows;
        /// with 16 slots, the ninth new entry makes it 32.
        /// </summary>
        public void Insert(int key, string value)
        {
            CacheEntry[] array = entries;
            int num = array.Length;
            int num2 = num >> 1;
            int num3 = key & (num - 1);
            while (true)
            {
                int entryKey = array[num3].key;
                bool flag = array[num3].value == null;
                if ((entryKey == key) || flag)
                {
                    array[num3].value = value;
                    if (flag)
                    {
                        array[num3].key = key;
                        count++;
                        if (count > num2)
                        {
                            Grow();
                        }
                    }
                    break;
                }
                num3++;
                if (num3 >= num)
                {
                    num3 = 0;
                }
            }
        }
    }

    /// <summary>
    /// Wraps the resource stream with little-endian integer reads through a four-byte buffer.
    /// </summary>
    private sealed class ResourceReader
    {
        private Stream stream;
        private byte[] buffer;

        public ResourceReader(Stream stream)
        {
            this.stream = stream;
            buffer = new byte[4];
        }

        public Stream GetStream()
        {
            return stream;
        }

        public short ReadInt16()
        {
            FillBuffer(2);
            // Bytes 0x34, 0x12 give 0x1234.
            return (short)(buffer[0] | (buffer[1] << 8));
        }

        public int ReadInt32()
        {
            FillBuffer(4);
            return buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24);
        }

        private void ThrowEndOfStream()
        {
            throw new EndOfStreamException();
        }

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked; a zero read throws
        /// EndOfStreamException rather than returning a partial value.
        /// </summary>
        private void FillBuffer(int count)
        {
            int num = 0;
            int num2 = 0;
            if (count == 1)
            {
                num2 = stream.ReadByte();
                if (num2 == -1)
                {
                    ThrowEndOfStream();
                }
                buffer[0] = (byte)num2;
                return;
            }
            do
            {
                num2 = stream.Read(buffer, num, count - num);
                if (num2 == 0)
                {
                    ThrowEndOfStream();
                }
                num += num2;
            } while (num < count);
        }

        /// <summary>
        /// Nulls the fields before closing, so later reads fail instead of using a closed stream.
        /// </summary>
        public void Close()
        {
            Stream current = stream;
            stream = null;
            if (current != null)
            {
                current.Close();
            }
            buffer = null;
        }

        /// <summary>
        /// Unlike FillBuffer, a short stream does not throw; the result is trimmed to the bytes
        /// actually read.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            byte[] array = new byte[count];
            int num = 0;
            do
            {
                int num2 = stream.Read(array, num, count);
                if (num2 == 0)
                {
                    break;
                }
                num += num2;
                count -= num2;
            } while (count > 0);
            if (num != array.Length)
            {
                byte[] array2 = new byte[num];
                Buffer.BlockCopy(array, 0, array2, 0, num);
                array = array2;
            }
            return array;
        }
    }

    #endregion

    #region private fields

    /// <summary>
    /// Key used for every entry when the resource header gives a nonzero length.
    /// </summary>
    private static byte[] sharedKey;
    /// <summary>
    /// Stream key fixed on first lookup; reused by later calls and used to unmask per-entry keys.
    /// </summary>
    private static int streamSeed;
    private static ResourceReader reader;
    private static SourceFlags flags;
    /// <summary>
    /// Per-entry key length read from the header when no shared key exists; -1 means each entry
    /// carries its own length.
    /// </summary>
    private static short keyLength;
    /// <summary>
    /// Also serves as the lock object for LookupString.
    /// </summary>
    private static readonly StringCache cache;
    /// <summary>
    /// Filled by the static constructor and consumed once, then zeroed, when the first lookup
    /// derives the stream key.
    /// </summary>
    private static int callerCheck;
    private static int state;
    /// <summary>
    /// Assembly public key token, or null when missing or empty; when used, it masks decrypted
    /// bytes.
    /// </summary>
    private static byte[] publicKeyToken;

    #endregion

    #region Constructors

    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringResolver()
    {
        int seed = -440298587;
        int mix = 652846013 + seed;
        cache = new StringCache(-652845783 - seed + mix);
        int depth = 1;
        StackTrace stackTrace = new StackTrace(depth, false);
        depth--;
        StackFrame frame = stackTrace.GetFrame(depth);
        int check = -~~-(-~-~~(seed ^ 1586268088 ^ mix)) ^ -~~-(-~-~~(seed + -86452458 + mix));
        MethodBase frameMethod = frame == null ? null : frame.GetMethod();
        if (frame != null)
        {
            check ^= ~-~-(-~~-~((472950010 ^ seed) - mix));
        }
        Type callerType = frameMethod == null ? null : frameMethod.DeclaringType;
        if (callerType == typeof(RuntimeMethodHandle))
        {
            flags = SourceFlags.ReflectionCaller | flags;
            check ^= (seed + 652845216 ^ mix) + depth;
        }
        else if (callerType == null)
        {
            flags = SourceFlags.NoCaller | flags;
            check ^= ~-(-~~-~-~(-652883062 - seed + mix));
        }
        else if (callerType.Assembly != typeof(StringResolver).Assembly)
        {
            flags = SourceFlags.ForeignCaller | flags;
            check ^= 1103081958 + seed ^ mix;
        }
        else
        {
            flags |= SourceFlags.OwnCaller;
            check ^= -~-~~-(-~-~~((seed ^ 378927385) + mix)) - depth;
        }
        callerCheck += check;
    }

    #endregion

    #region private methods

    /// <summary>
    /// LZ-style decoder filling target from source starting at offset. A control byte gives eight
    /// flags, read lowest bit first; a clear bit copies one literal byte. A set bit reads two
    /// bytes: the top six bits of the first, plus 3, give the count, and the low ten bits give the
    /// distance back into target. For bytes 0x08, 0x05, the count is 2 + 3 = 5 and the distance is
    /// 5. A distance reaching before the start of target stops decoding and leaves the rest zero.
    /// </summary>
    private static void Decompress(byte[] source, int offset, byte[] target)
    {
        int written = 0;
        int control = 0;
        int bit = 128;
        int length = target.Length;
        while (written < length)
        {
            if ((bit <<= 1) == 256)
            {
                bit = 1;
                control = source[offset++];
            }
            if ((control & bit) != 0)
            {
                int count = (source[offset] >> 2) + 3;
                int distance = ((source[offset] << 8) | source[offset + 1]) & 0x3FF;
                offset += 2;
                int from = written - distance;
                if (from < 0)
                {
                    return;
                }
                while ((count = count - 1) >= 0 && written < length)
                {
                    target[written++] = target[from++];
                }
            }
            else
            {
                target[written++] = source[offset++];
            }
        }
    }

    #endregion

    #region Lookup

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string LookupString(int id)
    {
        int seed = -664513402;
        int mix = seed ^ 1537489015;
        string result;
        StringCache sync = cache;
        Monitor.Enter(sync);
        try
        {
            int streamKey;
            int header;
            byte[] key;
            // Loops because an entry can redirect to another id; each pass checks the cache for
            // the current id first.
            while (true)
            {
                string cached = cache.Find(id);
                if (cached != null)
                {
                    return cached;
                }
                if (reader == null)
                {
                    // First use: the resource name is built from constants, the stream is opened,
                    // and the header, token and stream key are prepared once for all later calls.
                    Assembly executingAssembly = Assembly.GetExecutingAssembly();
                    state |= -1418417427 + seed - mix;
                    StringBuilder nameBuilder = new StringBuilder();
                    int part = 2074548339 ^ seed ^ mix;
                    nameBuilder.Append((char)(part >> 16)).Append((char)part);
                    part = 2083381632 - seed - mix;
                    nameBuilder.Append((char)(part >> 16)).Append((char)part);
                    part = -882575245 + seed ^ mix;
                    nameBuilder.Append((char)(part >> 16)).Append((char)part);
                    part = 1957103519 - seed + mix;
                    nameBuilder.Append((char)part).Append((char)(part >> 16));
                    part = (1537529983 ^ seed) - mix;
                    nameBuilder.Append((char)part);
                    Stream resourceStream = executingAssembly.GetManifestResourceStream(nameBuilder.ToString());
                    // The hidden resource is not in this build: the id alone makes the placeholder.
                    if (resourceStream == null)
                    {
                        return new Guid(id, 0, 0, new byte[8]).ToString();
                    }
                    // Gathers the caller frame again and folds its kind into state; later branches
                    // compare state against fixed values.
                    int depth = 1;
                    StackTrace stackTrace = new StackTrace(depth, false);
                    state ^= 1420034267 - seed + mix | depth;
                    depth--;
                    StackFrame frame = stackTrace.GetFrame(depth);
                    MethodBase frameMethod = frame == null ? null : frame.GetMethod();
                    state ^= depth + (seed + -1420027925 ^ mix);
                    Type callerType = frameMethod == null ? null : frameMethod.DeclaringType;
                    if (frame == null)
                    {
                        state ^= (seed ^ -1540964540) + mix;
                    }
                    bool unusualCaller = callerType == typeof(RuntimeMethodHandle);
                    state ^= -1420027957 + seed ^ mix;
                    if (!unusualCaller)
                    {
                        unusualCaller = callerType == null;
                        if (unusualCaller)
                        {
                            state ^= 1546131978 - seed - mix;
                        }
                    }
                    if (unusualCaller == (stackTrace != null))
                    {
                        state ^= 32;
                    }
                    state ^= (-1537476365 ^ seed) + mix | depth + 1;
                    reader = new ResourceReader(resourceStream);
                    // A zero header length means entries carry their own keys, with keyLength read
                    // next; otherwise that many bytes become sharedKey.
                    short headerLength = (short)(reader.ReadInt16() ^ (short)~-~-(-~~-(-~~(seed + -1420018735 - mix))));
                    if (headerLength == 0)
                    {
                        keyLength = (short)(reader.ReadInt16() ^ (short)(-~~-(-~-~~((-1537499414 ^ seed) + mix))));
                    }
                    else
                    {
                        sharedKey = reader.ReadBytes(headerLength);
                    }
                    AssemblyName assemblyName;
                    // GetName may throw, so the name is rebuilt from FullName as a fallback.
                    try
                    {
                        assemblyName = executingAssembly.GetName();
                    }
                    catch
                    {
                        assemblyName = new AssemblyName(executingAssembly.FullName);
                    }
                    publicKeyToken = assemblyName.GetPublicKeyToken();
                    if (publicKeyToken != null && publicKeyToken.Length == 0)
                    {
                        publicKeyToken = null;
                    }
                    // The stream key mixes callerCheck, a value from TimeSource.cm(), an
                    // accumulator driven by each value IntSequence yields, and a modular offset;
                    // the result is stored in streamSeed for later calls.
                    streamKey = callerCheck;
                    streamKey ^= 393262350 + seed ^ mix;
                    callerCheck = 0;
                    long time = TimeSource.cm();
                    streamKey ^= (int)time;
                    streamKey ^= -1928949675 - seed - mix;
                    int step = 0;
                    int accumulator = streamKey + (268687553 ^ seed ^ mix) ^ 166061400 + seed + mix;
                    IntSequence sequence = new IntSequence(-1537489015 ^ seed ^ mix);
                    sequence.dq = accumulator;
                    foreach (int value in sequence)
                    {
                        accumulator ^= value - step;
                        step += accumulator >> 1;
                    }
                    streamKey ^= -1545197637 + seed + mix + -~~-~-~-~((seed ^ 1537490746) - mix);
                    int offsetMix = (1420033090 - seed + mix) * accumulator % ((1560538712 ^ seed) - mix);
                    streamKey ^= -~-~-~-~~-~(-1602351685 - seed ^ mix);
                    streamKey += offsetMix;
                    state = state & (1269053669 ^ seed) - mix ^ (-1420025361 + seed ^ mix);
                    streamSeed = streamKey;
                    if (((int)flags & ~-~-(-~~-(-~~(1420027779 - seed + mix)))) == 0)
                    {
                        state = (seed ^ 1537559597) - mix;
                    }
                }
                else
                {
                    streamKey = streamSeed;
                }
                // A matching state value returns a fixed three-character string with '0' in the
                // middle, and no resource entry is read.
                if (state == -1545868733 + seed + mix)
                {
                    char[] fallback = new char[3];
                    fallback[0] = (char)((seed ^ 1537489359) - mix);
                    fallback[1] = '0';
                    fallback[2] = (char)(seed + -1545912607 + mix);
                    return new string(fallback);
                }
                // The id, stream key and constants give the byte position of the entry; the stream
                // is seeked there directly.
                int position = id ^ (1642437722 - seed ^ mix) ^ streamKey;
                position ^= (seed ^ -1503941738) + mix;
                reader.GetStream().Position = position;
                if (sharedKey != null)
                {
                    key = sharedKey;
                }
                else
                {
                    // Per-entry keys are unmasked by XOR with the bytes of streamSeed, taken low
                    // byte first and repeating every four bytes.
                    short length = keyLength == -1
                        ? (short)(reader.ReadInt16() ^ (1420033177 - seed ^ mix) ^ position)
                        : keyLength;
                    if (length == 0)
                    {
                        key = null;
                    }
                    else
                    {
                        key = reader.ReadBytes(length);
                        for (int i = 0; i != key.Length; i++)
                        {
                            key[i] ^= (byte)(streamSeed >> ((3 & i) << 3));
                        }
                    }
                }
                // The unmasked header either equals a redirect marker or packs flags and a byte
                // length.
                header = reader.ReadInt32() ^ position ^ -~-~-~~-(-~~((1111258782 ^ seed) - mix)) ^ streamKey;
                if (header != (1420027797 - seed ^ mix))
                {
                    break;
                }
                // Redirect: four bytes, in mixed order and unmasked, form the next id to look up,
                // and the loop repeats.
                byte[] redirect = reader.ReadBytes(4);
                id = (-1111258772 ^ seed) + mix ^ streamKey;
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
            }
            // Three bits select single-byte text, no caching and compression; the remaining mask
            // leaves the stored byte count.
            bool isAnsi = (header & (2082783607 - seed ^ mix)) != 0;
            bool skipCache = (header & (463747191 ^ seed) - mix) != 0;
            bool isCompressed = (header & seed + 601570953 + mix) != 0;
            header &= 1688463252 - seed + mix;
            byte[] data = Decryptor.ax(key, reader.ReadBytes(header));
            // When this test passes, each decrypted byte is XORed with a public key token byte
            // rotated left by three, cycling through the first eight token bytes.
            if ((publicKeyToken != null) != (state != (seed + -1418424335 ^ mix)))
            {
                for (int i = 0; i < header; i++)
                {
                    byte tokenByte = publicKeyToken[i & 7];
                    tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
                    data[i] = (byte)(data[i] ^ tokenByte);
                }
            }
            int mode = state - 12;
            int textLength;
            byte[] text;
            if (!isCompressed)
            {
                text = data;
                textLength = header;
            }
            else
            {
                // For compressed data, four leading bytes give the output length: byte 2 low, then
                // byte 3, byte 0, then byte 1 high. Decompress starts after them.
                textLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
                text = new byte[textLength];
                Decompress(data, 4, text);
            }
            // Single-byte text widens each byte to a char only in one mode; otherwise the bytes
            // are read as UTF-16 little-endian.
            if (isAnsi && mode == (seed ^ 1539088877) - mix)
            {
                char[] chars = new char[textLength];
                for (int i = 0; i < textLength; i++)
                {
                    chars[i] = (char)text[i];
                }
                result = new string(chars);
            }
            else
            {
                result = Encoding.Unicode.GetString(text, 0, text.Length);
            }
            mode += seed + -1545912568 + mix + (mode & 3) << 5;
            // Unless mode equals a fixed value, the decoded text is replaced by a number built
            // from header, id and mode, formatted with a one-character format string.
            if (mode != (1547520241 - seed ^ mix))
            {
                int number = header + id ^ seed + -1419091229 - mix ^ mode & (seed ^ 1537490298 ^ mix);
                StringBuilder formatBuilder = new StringBuilder();
                int formatChar = 1420027885 - seed + mix;
                formatBuilder.Append((char)(byte)formatChar);
                result = number.ToString(formatBuilder.ToString());
            }
            // Cached results are interned. Once the cache holds a set count, the reader is closed
            // and key material dropped, so later misses reopen the resource on the next call.
            if (!skipCache)
            {
                result = string.Intern(result);
                cache.Insert(id, result);
                if (cache.GetCount() == (-1420028015 + seed ^ mix))
                {
                    reader.Close();
                    reader = null;
                    publicKeyToken = null;
                    sharedKey = null;
                }
            }
        }
        finally
        {
            Monitor.Exit(sync);
        }
        return result;
    }

    #endregion
}
