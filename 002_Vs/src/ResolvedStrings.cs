/*
 * Returns strings by integer id from an encoded manifest resource, caching them in a small
 * open-addressing pool. The static constructor classifies the code that triggered type
 * initialization and folds that into callerChecks. The first ResolveString call opens the
 * resource, reads its key layout and derives keyOffset from callerChecks,
 * IntegrityChecker.ComputeIntegrityKey and an IntSequence. Each lookup seeks to a position
 * computed from the id and key, follows any redirect to another id, then decodes with XorCipher,
 * an optional token xor and optional decompression. A missing resource yields a GUID string built
 * from the id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static class ResolvedStrings
{
    [Flags]
    private enum CallerKind
    {
        Unknown = 1,
        ForeignAssembly = 2,
        RuntimeHandle = 4,
        OwnAssembly = 16
    }

    /// <summary>
    /// When the resource header gives a nonzero first length, this one key decodes every entry.
    /// Unlike per-entry keys, it is not xored with keyOffset.
    /// </summary>
    private static byte[] sharedKey;

    /// <summary>
    /// Key derived when the resource is opened and reused by later lookups. Its four bytes also
    /// mask per-entry keys.
    /// </summary>
    private static int keyOffset;

    /// <summary>
    /// Null means the next cache miss opens the resource again. It is closed once the pool holds
    /// four strings.
    /// </summary>
    private static BinaryStreamReader reader;

    /// <summary>
    /// Flags set by the static constructor. The key derivation tests them against a mask.
    /// </summary>
    private static CallerKind callerKind;

    /// <summary>
    /// Read from the header when its first length is zero. A value of -1 makes each entry carry its
    /// own masked key length.
    /// </summary>
    private static short fixedKeyLength;

    private static StringPool pool;

    /// <summary>
    /// Filled by the static constructor and consumed, then reset to 0, when the key is derived.
    /// </summary>
    private static int callerChecks;

    /// <summary>
    /// Status word built up while the resource is opened. Particular values select the fallback
    /// string, the token xor and the output path later in ResolveString.
    /// </summary>
    private static int state;

    /// <summary>
    /// Null when the assembly has no token or an empty one.
    /// </summary>
    private static byte[] publicKeyToken;

    /// <summary>
    /// Inspects frame 0 of a trace that skips one frame and sorts its declaring type into four
    /// cases: RuntimeMethodHandle, none, another assembly, or this assembly. Each case sets one
    /// CallerKind flag and xors a different value into checks.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static ResolvedStrings()
    {
        int seed = -1577481753;
        int offset = -1463670823 + seed;
        pool = new StringPool(4);
        int depth = 1;
        StackTrace trace = new StackTrace(depth, false);
        depth--;
        StackFrame frame = trace.GetFrame(depth);
        int checks = -~~-(-~~-(-~~(726756808 - seed + offset))) ^ -~-~-~~-~(seed + -1777874442 - offset);
        MethodBase method = frame == null ? null : frame.GetMethod();
        if (frame != null)
        {
            checks ^= ~-~-(-~~-~(seed ^ 101173210 ^ offset));
        }
        Type callerType = method == null ? null : method.DeclaringType;
        if (callerType == typeof(RuntimeMethodHandle))
        {
            callerKind |= CallerKind.RuntimeHandle;
            checks ^= -323666226 - seed - offset + depth;
        }
        else if (callerType == null)
        {
            callerKind = CallerKind.Unknown | callerKind;
            checks ^= -~-~~-~-(-~~(seed ^ 347953005 ^ offset));
        }
        else if (callerType.Assembly != typeof(ResolvedStrings).Assembly)
        {
            callerKind = CallerKind.ForeignAssembly | callerKind;
            checks ^= 400535184 - seed - offset;
        }
        else
        {
            callerKind = CallerKind.OwnAssembly | callerKind;
            checks ^= -~-~~-~-(-~~(347970107 ^ seed ^ offset)) - depth;
        }
        callerChecks += checks;
    }

    /// <summary>
    /// Expands an LZ-style stream. Each flag byte governs the next eight items, lowest bit first: a
    /// clear bit copies one literal byte, a set bit reads a two-byte back-reference. Example: bytes
    /// 0x0C 0x05 give count (0x0C &gt;&gt; 2) + 3 = 6 and distance 0x0C05 &amp; 0x3FF = 5. Decoding
    /// stops once target is full.
    /// </summary>
    private static void Decompress(byte[] source, int sourceIndex, byte[] target)
    {
        int written = 0, flags = 0, mask = 128, total = target.Length;
        while (written < total)
        {
            if ((mask <<= 1) == 256)
            {
                mask = 1;
                flags = source[sourceIndex++];
            }
            if ((flags & mask) != 0)
            {
                int count = (source[sourceIndex] >> 2) + 3, distance = ((source[sourceIndex] << 8) | source[sourceIndex + 1]) & 0x3FF;
                sourceIndex += 2;
                int from = written - distance;
                // A distance larger than the bytes written so far stops decoding early and leaves
                // the rest of target zeroed.
                if (from < 0)
                {
                    return;
                }
                // Copying byte by byte lets a reference overlap its own output, so distance 1 with
                // count 6 repeats the last byte six times.
                while ((count = count - 1) >= 0 && written < total)
                {
                    target[written++] = target[from++];
                }
            }
            else
            {
                target[written++] = source[sourceIndex++];
            }
        }
    }

    /// <summary>
    /// Holding the pool lock serializes access to the shared reader, whose seek-then-read steps
    /// must not interleave between threads. The loop repeats only when an entry is a redirect, with
    /// id replaced by the redirect target.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string ResolveString(int id)
    {
        int seed = -1951634995;
        int offset = -1273804262 + seed;
        lock (pool)
        {
            int key;
            byte[] streamKey;
            int header;
            while (true)
            {
                // A redirected id is checked against the cache again before the resource is read.
                string cached = pool.Find(id);
                if (cached != null)
                {
                    return cached;
                }
                if (reader == null)
                {
                    Assembly executing = Assembly.GetExecutingAssembly();
                    state |= -880496586 - seed - offset;
                    StringBuilder resourceName = new StringBuilder();
                    int chars = 1419641430 + seed + offset;
                    // The resource name has nine characters, unpacked two per int. The fourth pair
                    // is appended low half first.
                    resourceName.Append((char)(chars >> 16)).Append((char)chars);
                    chars = (-731071965 ^ seed) - offset;
                    resourceName.Append((char)(chars >> 16)).Append((char)chars);
                    chars = 1419248207 + seed + offset;
                    resourceName.Append((char)(chars >> 16)).Append((char)chars);
                    chars = -1810367954 ^ seed ^ offset;
                    resourceName.Append((char)chars).Append((char)(chars >> 16));
                    chars = -882098757 - seed - offset;
                    resourceName.Append((char)chars);
                    Stream resource = executing.GetManifestResourceStream(resourceName.ToString());
                    // The hidden resource is not in this build: the id alone makes the placeholder.
                    if (resource == null)
                    {
                        // Example: id 255 gives 000000ff-0000-0000-0000-000000000000. Nothing is
                        // cached and reader stays null, so every lookup queries the resource
                        // again.
                        return new Guid(id, 0, 0, new byte[8]).ToString();
                    }

                    int depth = 1;
                    StackTrace trace = new StackTrace(depth, false);
                    state ^= seed ^ -1273773204 ^ offset | depth;
                    depth--;
                    StackFrame frame = trace.GetFrame(depth);
                    MethodBase method = frame == null ? null : frame.GetMethod();
                    state ^= depth + (1273804390 - seed + offset);
                    Type callerType = method == null ? null : method.DeclaringType;
                    if (frame == null)
                    {
                        state ^= seed + -1273986681 ^ offset;
                    }
                    bool untrusted = callerType == typeof(RuntimeMethodHandle);
                    state ^= 1273804422 - seed + offset;
                    if (!untrusted)
                    {
                        untrusted = callerType == null;
                        if (untrusted)
                        {
                            state ^= -1273986375 ^ seed ^ offset;
                        }
                    }
                    if (untrusted == (trace != null))
                    {
                        state ^= 32;
                    }
                    state ^= seed + 882113458 + offset | 1 + depth;

                    reader = new BinaryStreamReader(resource);
                    // Once unmasked, the first int16 picks the key mode. A nonzero value is the
                    // length of one shared key that follows it; zero means a second int16 gives
                    // fixedKeyLength.
                    short firstLength = (short)(reader.ReadInt16() ^ (short)~-~-(-~-~~-~(1273797338 - seed ^ offset)));
                    if (firstLength == 0)
                    {
                        fixedKeyLength = (short)(reader.ReadInt16() ^ (short)(-~~-~-(-~-~~(seed + -1273835439 - offset))));
                    }
                    else
                    {
                        sharedKey = reader.ReadBytes(firstLength);
                    }

                    AssemblyName assemblyName;
                    try
                    {
                        assemblyName = executing.GetName();
                    }
                    catch
                    {
                        assemblyName = new AssemblyName(executing.FullName);
                    }
                    publicKeyToken = assemblyName.GetPublicKeyToken();
                    if (publicKeyToken != null && publicKeyToken.Length == 0)
                    {
                        publicKeyToken = null;
                    }

                    // callerChecks is consumed here and reset, so the static constructor's result
                    // only affects this first derivation.
                    key = callerChecks;
                    key ^= -1207821493 - seed + offset;
                    callerChecks = 0;
                    // Only the low 32 bits of the integrity key take part.
                    long integrityKey = IntegrityChecker.ComputeIntegrityKey();
                    key ^= (int)(uint)integrityKey;
                    key ^= seed + -2085481620 ^ offset;

                    int shift = 0;
                    int mixed = key + ((13368656 ^ seed) - offset) ^ -1309188939 - seed + offset;
                    SequenceSource.IntSequence sequence = new SequenceSource.IntSequence((-1273767384 ^ seed) - offset);
                    sequence.StartValue = mixed;
                    // Folds the eight IntSequence values into mixed with an xor and a running
                    // shift. Three of the values depend on StartValue, which is set to mixed
                    // first.
                    foreach (int value in (IEnumerable<int>)sequence)
                    {
                        mixed ^= value - shift;
                        shift += mixed >> 1;
                    }

                    key ^= (seed + -1274482424 ^ offset) + ~-~-(-~-~~-~((1273766696 ^ seed) + offset));
                    // Multiplication wraps on overflow, and C# % keeps the dividend's sign, so
                    // product may be negative.
                    int product = (seed + 882112249 + offset) * mixed % ((-892639207 ^ seed) - offset);
                    key ^= ~-~-(-~-~~-~(786970743 + seed - offset));
                    key = product + key;
                    keyOffset = key;
                    state = state & (-1142114718 - seed ^ offset) ^ seed + 882113744 + offset;
                    if (((int)callerKind & ~-~-~-(-~~-~((-1273767394 ^ seed) - offset))) == 0)
                    {
                        state = -1273844080 + seed ^ offset;
                    }
                }
                else
                {
                    key = keyOffset;
                }

                // This state value makes every lookup return a fixed three-character string
                // instead of decoding.
                if (state == (seed ^ -1267976596) - offset)
                {
                    char[] fallback = new char[3];
                    fallback[0] = (char)(1273804350 - seed + offset);
                    fallback[1] = '0';
                    fallback[2] = (char)(seed + -1273804174 - offset);
                    return new string(fallback);
                }

                // The stream position is the id xored with key and two constants, so each id maps
                // to its own offset.
                int position = id ^ (seed ^ 311102673 ^ offset) ^ key;
                position ^= seed + 915689037 + offset;
                reader.GetStream().Position = position;

                if (sharedKey != null)
                {
                    streamKey = sharedKey;
                }
                else
                {
                    short keyLength;
                    if (fixedKeyLength == -1)
                    {
                        // The masked length mixes in position, so the same stored bytes decode to
                        // a different length at another offset.
                        keyLength = (short)(reader.ReadInt16() ^ (-1273819664 ^ seed) - offset ^ position);
                    }
                    else
                    {
                        keyLength = fixedKeyLength;
                    }
                    if (keyLength == 0)
                    {
                        streamKey = null;
                    }
                    else
                    {
                        streamKey = reader.ReadBytes(keyLength);
                        for (int keyIndex = 0; keyIndex != streamKey.Length; keyIndex++)
                        {
                            // Byte i of a per-entry key is xored with byte (i mod 4) of keyOffset,
                            // lowest byte first: shifts of 0, 8, 16 and 24.
                            streamKey[keyIndex] ^= (byte)(keyOffset >> ((3 & keyIndex) << 3));
                        }
                    }
                }

                // After unmasking, the header either equals the redirect marker, in which case
                // four more bytes give another id, or it holds flag bits plus the payload length.
                header = reader.ReadInt32() ^ position ^ ~-~-(-~~-~-~(-1472311988 + seed + offset)) ^ key;
                if (header != (seed ^ 1273767380 ^ offset))
                {
                    break;
                }
                byte[] redirect = reader.ReadBytes(4);
                id = -666744094 - seed + offset ^ key;
                // The redirect bytes are assembled with byte 1 highest, then byte 3, byte 0, and
                // byte 2 lowest, then xored with the negated key-derived value.
                id = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -id;
            }

            // Three header bits mark compression, no caching and one-byte characters. The mask
            // below removes them and leaves the payload length in header.
            bool compressed = (header & seed + -1265376692 + offset) != 0;
            bool transient = (header & (191634868 - seed ^ offset)) != 0;
            bool narrow = (header & (-1810638294 ^ seed ^ offset)) != 0;
            header &= -1005368807 + seed - offset;
            // XorCipher decodes the payload in place and returns the same array.
            byte[] data = XorCipher.ApplyXorStream(streamKey, reader.ReadBytes(header));
            // Applied for only one combination of token presence and state. Each token byte is
            // rotated left by 3 bits and reused every eight data bytes.
            if ((publicKeyToken != null) != (state != (seed ^ 1274330450) + offset))
            {
                for (int dataIndex = 0; dataIndex < header; dataIndex++)
                {
                    byte tokenByte = publicKeyToken[dataIndex & 7];
                    tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
                    data[dataIndex] = (byte)(data[dataIndex] ^ tokenByte);
                }
            }

            int marker = state - 12;
            int textLength;
            byte[] plain;
            if (!compressed)
            {
                textLength = header;
                plain = data;
            }
            else
            {
                // A compressed payload starts with its decoded length in four bytes, ordered byte
                // 1 highest, then byte 3, byte 0, and byte 2 lowest. The compressed stream follows
                // at offset 4.
                textLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
                plain = new byte[textLength];
                Decompress(data, 4, plain);
            }

            string result;
            // Narrow text widens each byte to one char. Otherwise the bytes are read as UTF-16
            // little-endian.
            if (narrow && marker == (-1275407920 + seed ^ offset))
            {
                char[] text = new char[textLength];
                for (int charIndex = 0; charIndex < textLength; charIndex++)
                {
                    text[charIndex] = (char)plain[charIndex];
                }
                result = new string(text);
            }
            else
            {
                result = Encoding.Unicode.GetString(plain, 0, plain.Length);
            }

            marker += (1273767253 ^ seed) + offset + (marker & 3) << 5;
            // When marker differs from the expected value, the decoded text is replaced by a
            // number formatted from id, header and marker.
            if (marker != (-1275412048 + seed ^ offset))
            {
                int scrambled = id + header ^ -881170388 - seed - offset ^ marker & (seed ^ -1273766105 ^ offset);
                StringBuilder format = new StringBuilder();
                int formatChar = 1273804350 - seed + offset;
                format.Append((char)(byte)formatChar);
                result = scrambled.ToString(format.ToString());
            }
            // Transient strings skip interning and the pool, so each request for them decodes
            // again.
            if (!transient)
            {
                result = string.Intern(result);
                pool.Add(id, result);
                // Once four strings are cached, the reader and key material are released; a later
                // cache miss reopens the resource.
                if (pool.GetCount() == 4)
                {
                    reader.Close();
                    reader = null;
                    publicKeyToken = null;
                    sharedKey = null;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Int-keyed table with linear probing. Its size is a power of two so hash &amp; (size - 1)
    /// selects the home slot, and it doubles when more than half the slots are in use, which keeps
    /// an empty slot to stop every probe.
    /// </summary>
    internal sealed class StringPool
    {
        private PoolEntry[] entries;

        private int count;

        public StringPool()
        {
            entries = new PoolEntry[16];
        }

        /// <summary>
        /// Doubles from 16 until the size reaches twice the requested capacity, falling back to 16
        /// if doubling overflows. Example: capacity 4 asks for 8, so the size stays 16.
        /// </summary>
        public StringPool(int capacity)
        {
            int size = 16;
            for (capacity <<= 1; size < capacity && size > 0; size <<= 1)
            {
            }
            if (size < 0)
            {
                size = 16;
            }
            entries = new PoolEntry[size];
        }

        public int GetCount()
        {
            return count;
        }

        /// <summary>
        /// Rehashes every occupied entry into a table twice the size and recounts them. Does
        /// nothing when doubling would overflow.
        /// </summary>
        private void Grow()
        {
            PoolEntry[] oldEntries = entries;
            int oldSize = oldEntries.Length, newSize = oldSize * 2;
            if (newSize <= 0)
            {
                return;
            }
            PoolEntry[] newEntries = new PoolEntry[newSize];
            int used = 0;
            for (int index = 0; index < oldSize; index++)
            {
                string value = oldEntries[index].value;
                if (value != null)
                {
                    int hash = oldEntries[index].hashCode, slot = hash & (newSize - 1);
                    while (true)
                    {
                        if (newEntries[slot].value == null)
                        {
                            newEntries[slot].value = value;
                            newEntries[slot].hashCode = hash;
                            used++;
                            break;
                        }
                        slot++;
                        if (slot >= newSize)
                        {
                            slot = 0;
                        }
                    }
                }
            }
            entries = newEntries;
            count = used;
        }

        /// <summary>
        /// Probes from the home slot until it meets the key or an empty slot. An empty slot has
        /// hashCode 0, so a lookup of 0 stops at the first empty slot and returns its null value.
        /// </summary>
        public string Find(int hash)
        {
            PoolEntry[] table = entries;
            int size = table.Length, slot = hash & (size - 1);
            string found = null;
            while (true)
            {
                if (table[slot].hashCode == hash)
                {
                    found = table[slot].value;
                    break;
                }
                if (table[slot].value == null)
                {
                    break;
                }
                slot++;
                if (slot >= size)
                {
                    slot = 0;
                }
            }
            return found;
        }

        /// <summary>
        /// An existing key has its value replaced and count left alone. A new key takes the first
        /// empty slot on its probe path and may trigger Grow.
        /// </summary>
        public void Add(int hash, string value)
        {
            PoolEntry[] table = entries;
            int size = table.Length, limit = size >> 1, slot = hash & (size - 1);
            while (true)
            {
                int existing = table[slot].hashCode;
                bool empty = table[slot].value == null;
                if (existing == hash || empty)
                {
                    table[slot].value = value;
                    if (empty)
                    {
                        table[slot].hashCode = hash;
                        count++;
                        if (count > limit)
                        {
                            Grow();
                        }
                    }
                    return;
                }
                slot++;
                if (slot >= size)
                {
                    slot = 0;
                }
            }
        }

        internal struct PoolEntry
        {
            public int hashCode;

            public string value;
        }
    }

    /// <summary>
    /// Reads little-endian integers and byte arrays from a stream through a four-byte buffer.
    /// </summary>
    private sealed class BinaryStreamReader
    {
        private System.IO.Stream stream;

        private byte[] buffer;

        public BinaryStreamReader(System.IO.Stream source)
        {
            stream = source;
            buffer = new byte[4];
        }

        public System.IO.Stream GetStream()
        {
            return stream;
        }

        public short ReadInt16()
        {
            Fill(2);
            return (short)(buffer[0] | (buffer[1] << 8));
        }

        public int ReadInt32()
        {
            Fill(4);
            return buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24);
        }

        private void ThrowEndOfStream()
        {
            throw new System.IO.EndOfStreamException();
        }

        /// <summary>
        /// Loops until length bytes are buffered and throws EndOfStreamException if the stream ends
        /// first.
        /// </summary>
        private void Fill(int length)
        {
            int filled = 0, read = 0;
            if (length == 1)
            {
                read = stream.ReadByte();
                if (read == -1)
                {
                    ThrowEndOfStream();
                }
                buffer[0] = (byte)read;
                return;
            }
            do
            {
                read = stream.Read(buffer, filled, length - filled);
                if (read == 0)
                {
                    ThrowEndOfStream();
                }
                filled += read;
            }
            while (filled < length);
        }

        /// <summary>
        /// stream is cleared before closing, so a second Close does nothing.
        /// </summary>
        public void Close()
        {
            System.IO.Stream current = stream;
            stream = null;
            if (current != null)
            {
                current.Close();
            }
            buffer = null;
        }

        /// <summary>
        /// Returns a shorter array when the stream ends early and throws for a negative count.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            if (count < 0)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            byte[] result = new byte[count];
            int total = 0;
            do
            {
                int read = stream.Read(result, total, count);
                if (read == 0)
                {
                    break;
                }
                total += read;
                count -= read;
            }
            while (count > 0);
            if (total != result.Length)
            {
                byte[] shorter = new byte[total];
                System.Buffer.BlockCopy(result, 0, shorter, 0, total);
                result = shorter;
            }
            return result;
        }
    }
}
