/*
 * Decodes strings on demand from an embedded manifest resource and caches them by integer token.
 * On a cache miss, LookupString opens the resource through OpenResource and seeks to a position
 * derived from the token and the stream key. It reads a key, a flags word and a payload, decodes
 * the payload with ByteMixer.Decode, may expand it with Expand, and builds the string. The static
 * constructor and OpenResource record the calling frame into originCheck and integrity, which feed
 * ComputeStreamKey and decide whether the real text or a number string is returned. LookupString
 * holds a lock on the cache for its whole run, so the shared reader and keys serve one thread at a
 * time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class Strings
{
	/// <summary>
	/// Records what kind of frame triggered the static constructor, and ComputeStreamKey tests
	/// origin against a computed mask.
	/// </summary>
	[Flags]
	private enum CallerOrigin
	{
		None = 0,
		NoCaller = 1,
		ForeignAssembly = 2,
		RuntimeHandle = 4,
		OwnAssembly = 16
	}

	/// <summary>
	/// Little-endian reader with a four-byte scratch buffer. Fill throws EndOfStreamException when
	/// the stream ends early, while ReadBytes returns a shorter array instead.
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
			Fill(2);
			return (short)(buffer[0] | buffer[1] << 8);
		}

		public int ReadInt32()
		{
			Fill(4);
			return buffer[0] | buffer[1] << 8 | buffer[2] << 16 | buffer[3] << 24;
		}

		private void Fill(int count)
		{
			int offset = 0;
			int read;
			if (count == 1)
			{
				read = stream.ReadByte();
				if (read == -1)
				{
					throw new EndOfStreamException();
				}
				buffer[0] = (byte)read;
				return;
			}
			do
			{
				// Stream.Read may return fewer bytes than requested, so the loop repeats until
				// count bytes are in the buffer.
				read = stream.Read(buffer, offset, count - offset);
				if (read == 0)
				{
					throw new EndOfStreamException();
				}
				offset += read;
			}
			while (offset < count);
		}

		public void CloseStream()
		{
			Stream current = stream;
			// The field is cleared before the stream is closed, so a second call finds null and
			// does nothing.
			stream = null;
			if (current != null)
			{
				current.Close();
			}
			buffer = null;
		}

		public byte[] ReadBytes(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException();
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
			// Short read: asking for 10 bytes with only 6 left in the stream returns a 6-byte
			// copy.
			if (total != result.Length)
			{
				byte[] trimmed = new byte[total];
				Buffer.BlockCopy(result, 0, trimmed, 0, total);
				result = trimmed;
			}
			return result;
		}
	}

	/// <summary>
	/// Shared entry key, read from the header when its length field is non-zero; otherwise each
	/// entry carries its own key.
	/// </summary>
	private static byte[] fixedKey;

	/// <summary>
	/// Key from ComputeStreamKey; it is XORed into entry positions, flags words and per-entry key
	/// bytes.
	/// </summary>
	private static int streamKey;

	private static ResourceReader reader;

	private static CallerOrigin origin;

	/// <summary>
	/// Per-entry key length taken from the header; -1 means each entry stores its own length before
	/// its key.
	/// </summary>
	private static short keyLength;

	private static StringTable cache;

	/// <summary>
	/// Caller check written by the static constructor, then consumed and zeroed by
	/// ComputeStreamKey.
	/// </summary>
	private static int originCheck;

	private static int integrity;

	/// <summary>
	/// Public key token of the assembly, or null when the assembly has none.
	/// </summary>
	private static byte[] publicKeyToken;

	/// <summary>
	/// Creates the cache, then inspects the frame that triggered type initialization. A
	/// RuntimeMethodHandle frame, a missing frame, a frame from another assembly and a frame from
	/// this assembly each set a different CallerOrigin bit and XOR a different constant into
	/// originCheck.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static Strings()
	{
		int baseValue = -235598746;
		int mask = -731430994 ^ baseValue;
		cache = new StringTable(394739650 - baseValue ^ mask);
		int depth = 1;
		StackTrace trace = new StackTrace(depth, false);
		depth--;
		StackFrame frame = trace.GetFrame(depth);
		int check = -~~-~-~-~-~((baseValue ^ -358303891) + mask) ^ -~~-~-(-~~-~(80536136 - baseValue - mask));
		MethodBase method = frame == null ? null : frame.GetMethod();
		if (frame != null)
		{
			check ^= -~~-~-~-(-~~(baseValue ^ 958578768 ^ mask));
		}
		Type callerType = method == null ? null : method.DeclaringType;
		if (callerType == typeof(RuntimeMethodHandle))
		{
			origin |= CallerOrigin.RuntimeHandle;
			check ^= baseValue + 865938057 - mask + depth;
		}
		else if (callerType == null)
		{
			origin |= CallerOrigin.NoCaller;
			check ^= -~~-~-~-(-~~(-865974298 - baseValue + mask));
		}
		else if (callerType.Assembly != typeof(Strings).Assembly)
		{
			origin |= CallerOrigin.ForeignAssembly;
			check ^= baseValue ^ -11711161 ^ mask;
		}
		else
		{
			origin |= CallerOrigin.OwnAssembly;
			check ^= ~-(-~~-~-~(865913211 + baseValue - mask)) - depth;
		}
		originCheck = check + originCheck;
	}

	/// <summary>
	/// LZ-style decompression in which each flag byte governs the next eight items. A clear bit
	/// copies one literal byte. A set bit reads two bytes that give a length (top six bits plus 3)
	/// and a 10-bit back distance: for 0x08 0x05, the length is 2 + 3 = 5 and the distance is
	/// 0x0805 &amp; 1023 = 5, so the last five output bytes are repeated.
	/// </summary>
	private static void Expand(byte[] input, int position, byte[] output)
	{
		int written = 0;
		int flags = 0;
		int bit = 128;
		int length = output.Length;
		while (written < length)
		{
			// Because bit starts at 128, the first pass shifts it to 256 and reads a flag byte.
			bit <<= 1;
			if (bit == 256)
			{
				bit = 1;
				flags = input[position++];
			}
			if ((flags & bit) != 0)
			{
				int count = (input[position] >> 2) + 3;
				int distance = (input[position] << 8 | input[position + 1]) & 1023;
				position += 2;
				int source = written - distance;
				// A distance reaching before the start ends decoding and leaves the rest of the
				// output zero.
				if (source < 0)
				{
					return;
				}
				// Copying one byte at a time allows overlapping runs, and the copy stops at the
				// output length.
				while (--count >= 0 && written < length)
				{
					output[written++] = output[source++];
				}
			}
			else
			{
				output[written++] = input[position++];
			}
		}
	}

	/// <summary>
	/// Returns the cached string for the token if there is one. Otherwise it reads the token's
	/// entry, following redirect entries to new tokens until a non-redirect flags word appears.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string LookupString(int token)
	{
		int salt = -790941168;
		int pepper = -1403151475 - salt;
		lock (cache)
		{
			byte[] entryKey = null;
			int flags = 0;
			int key;
			while (true)
			{
				string cached = cache.Find(token);
				if (cached != null)
				{
					return cached;
				}
				if (reader == null)
				{
					// The hidden resource is not in this build: the id alone makes the placeholder.
					if (Assembly.GetExecutingAssembly().GetManifestResourceInfo(BuildResourceName(salt, pepper)) == null)
					{
						return new Guid(token, 0, 0, new byte[8]).ToString();
					}
					key = OpenResource(salt, pepper);
				}
				else
				{
					key = streamKey;
				}
				// When integrity holds one specific value, a fixed three-character string is
				// returned instead of the entry.
				if (integrity == (salt + 178753719 ^ pepper))
				{
					return new string(new char[]
					{
						(char)(-1403151387 - salt - pepper),
						'0',
						(char)(salt + 178730773 ^ pepper)
					});
				}
				// The seek position is the token XORed with constants and the stream key.
				int position = token ^ -1660513285 - salt - pepper ^ key;
				position ^= (salt ^ -156946284) + pepper;
				reader.GetStream().Position = position;
				if (fixedKey != null)
				{
					entryKey = fixedKey;
				}
				else
				{
					short length = keyLength == -1 ? (short)(reader.ReadInt16() ^ -1403172578 - salt - pepper ^ position) : keyLength;
					if (length == 0)
					{
						entryKey = null;
					}
					else
					{
						entryKey = reader.ReadBytes(length);
						// Key byte i is XORed with byte (i & 3) of streamKey, cycling through its
						// four bytes from low to high.
						for (int i = 0; i != entryKey.Length; i++)
						{
							entryKey[i] ^= (byte)(streamKey >> ((3 & i) << 3));
						}
					}
				}
				flags = reader.ReadInt32() ^ position ^ ~-~-(-~~-~(-1504567196 + salt + pepper)) ^ key;
				// One flags value marks a redirect: four more bytes, reordered and XORed with a
				// key-derived value, give the next token to look up.
				if (flags != -1403151477 - salt - pepper)
				{
					break;
				}
				byte[] redirect = reader.ReadBytes(4);
				token = salt + 15902847 + pepper ^ key;
				token = (redirect[2] | redirect[3] << 16 | redirect[0] << 8 | redirect[1] << 24) ^ -token;
			}
			// Three flag bits select compression, no caching and one-byte characters; the bits
			// kept by the mask give the payload length.
			bool compressed = (flags & (-1957078163 ^ salt ^ pepper)) != 0;
			bool transient = (flags & 895010963 - salt + pepper) != 0;
			bool narrow = (flags & -866280563 - salt - pepper) != 0;
			flags &= salt ^ 78029970 ^ pepper;
			byte[] data = ByteMixer.Decode(entryKey, reader.ReadBytes(flags));
			// When this condition holds, byte i is XORed with publicKeyToken[i & 7] rotated left
			// by three bits.
			if ((publicKeyToken != null) != (integrity != -1401543661 - salt - pepper))
			{
				for (int i = 0; i < flags; i++)
				{
					byte tokenByte = publicKeyToken[7 & i];
					tokenByte = (byte)(tokenByte << 3 | tokenByte >> 5);
					data[i] = (byte)(data[i] ^ tokenByte);
				}
			}
			int state = integrity - 12;
			byte[] text;
			int textLength;
			if (!compressed)
			{
				text = data;
				textLength = flags;
			}
			else
			{
				// Compressed data begins with the expanded length in mixed byte order: data[1] is
				// the top byte, followed by data[0], data[3] and data[2].
				textLength = data[2] | data[0] << 16 | data[3] << 8 | data[1] << 24;
				text = new byte[textLength];
				Expand(data, 4, text);
			}
			string result;
			// One-byte mode widens each byte to a char; otherwise the bytes are read as UTF-16
			// little-endian.
			if (narrow && state == (180334327 + salt ^ pepper))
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
			state += -178730734 - salt + pepper + (3 & state) << 5;
			// Unless state matches this value, the text is replaced by a number formatted from the
			// token, the length and state.
			if (state != (salt + 180338647 ^ pepper))
			{
				int number = token + flags ^ (189497829 ^ salt) - pepper ^ state & (salt + 178731616 ^ pepper);
				result = number.ToString(((char)(byte)(-178730773 - salt + pepper)).ToString());
			}
			// Transient entries skip interning and the cache, so they are decoded again on every
			// call.
			if (!transient)
			{
				result = string.Intern(result);
				cache.Insert(token, result);
				// At a fixed cache count, the reader and keys are released, and a later miss
				// reopens the resource through OpenResource.
				if (cache.Count() == (190404609 ^ salt) - pepper)
				{
					reader.CloseStream();
					reader = null;
					publicKeyToken = null;
					fixedKey = null;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Updates integrity from the calling frame and opens the resource. A header short of zero
	/// means a second short gives the per-entry key length; any other value is the length of a
	/// shared key that follows. It then stores the public key token and returns the result of
	/// ComputeStreamKey.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static int OpenResource(int salt, int pepper)
	{
		Assembly assembly = Assembly.GetExecutingAssembly();
		integrity |= salt ^ 188860911 ^ pepper;
		Stream stream = assembly.GetManifestResourceStream(BuildResourceName(salt, pepper));
		int depth = 1;
		StackTrace trace = new StackTrace(depth + 1, false);
		integrity ^= (-190407207 ^ salt) + pepper | depth;
		depth--;
		StackFrame frame = trace.GetFrame(depth);
		MethodBase method = frame == null ? null : frame.GetMethod();
		integrity ^= depth + (178730989 + salt - pepper);
		Type callerType = method == null ? null : method.DeclaringType;
		if (frame == null)
		{
			integrity ^= 190448606 ^ salt ^ pepper;
		}
		bool unusualCaller = callerType == typeof(RuntimeMethodHandle);
		integrity ^= -178730701 - salt + pepper;
		if (!unusualCaller)
		{
			unusualCaller = callerType == null;
			if (unusualCaller)
			{
				integrity ^= 178651102 + salt ^ pepper;
			}
		}
		if (unusualCaller == (trace != null))
		{
			integrity ^= 32;
		}
		integrity ^= (190427379 ^ salt) - pepper | 1 + depth;
		reader = new ResourceReader(stream);
		short header = (short)(reader.ReadInt16() ^ (short)(-~~-(-~-~~(salt + 178711865 ^ pepper))));
		if (header == 0)
		{
			keyLength = (short)(reader.ReadInt16() ^ (short)~-(-~-~~-~-~(-178748100 - salt + pepper)));
		}
		else
		{
			fixedKey = reader.ReadBytes(header);
		}
		publicKeyToken = GetPublicKeyToken(assembly);
		return ComputeStreamKey(salt, pepper);
	}

	/// <summary>
	/// Builds an eleven-character resource name from constants, taking two UTF-16 chars from each
	/// int, high half first except in the fourth pair.
	/// </summary>
	private static string BuildResourceName(int salt, int pepper)
	{
		StringBuilder name = new StringBuilder();
		int pair = -865551465 - salt - pepper;
		name.Append((char)(pair >> 16)).Append((char)pair);
		pair = (salt ^ -1806072677) + pepper;
		name.Append((char)(pair >> 16)).Append((char)pair);
		pair = -865748075 - salt - pepper;
		name.Append((char)(pair >> 16)).Append((char)pair);
		pair = salt + 716117865 ^ pepper;
		name.Append((char)pair).Append((char)(pair >> 16));
		pair = 358475929 - salt + pepper;
		name.Append((char)(pair >> 16)).Append((char)pair);
		pair = 178722670 + salt ^ pepper;
		name.Append((char)pair);
		return name.ToString();
	}

	/// <summary>
	/// Falls back to parsing FullName when GetName throws, and maps an empty token to null so
	/// callers test only for null.
	/// </summary>
	private static byte[] GetPublicKeyToken(Assembly assembly)
	{
		AssemblyName assemblyName;
		try
		{
			assemblyName = assembly.GetName();
		}
		catch
		{
			assemblyName = new AssemblyName(assembly.FullName);
		}
		byte[] token = assemblyName.GetPublicKeyToken();
		if (token != null && token.Length == 0)
		{
			token = null;
		}
		return token;
	}

	/// <summary>
	/// Combines originCheck, the low 32 bits of KeySource.GetValue and a value mixed from
	/// Sequences.ValueSequence into streamKey. originCheck is zeroed so that it counts only once.
	/// When origin has none of the masked bits, integrity is overwritten with a fixed value.
	/// </summary>
	private static int ComputeStreamKey(int salt, int pepper)
	{
		int key = originCheck;
		key ^= 1992072402 + salt - pepper;
		originCheck = 0;
		long sourceValue = KeySource.GetValue();
		key ^= (int)(uint)sourceValue;
		key ^= (salt ^ -2054924431) + pepper;
		int seed = key + (1627438043 - salt ^ pepper) ^ (salt ^ -1856626084) - pepper;
		int mixed = seed;
		int shift = 0;
		foreach (int value in Sequences.ValueSequence(seed))
		{
			// Each sequence value minus the running shift is XORed into mixed, and the shift then
			// grows by mixed >> 1, an arithmetic shift.
			mixed ^= value - shift;
			shift += mixed >> 1;
		}
		key ^= -1402436417 - salt - pepper + -~-~-~~-~-~(salt + 1403151779 ^ pepper);
		int product = (178736154 + salt - pepper) * mixed % (salt ^ 184424064 ^ pepper);
		key ^= ~-(-~~-~-~(-475835746 - salt + pepper));
		key = product + key;
		integrity = integrity & (995711743 ^ salt) - pepper ^ (-1403148791 - salt ^ pepper);
		streamKey = key;
		if (((int)origin & -~-~~-~-(-~~(1403151459 + salt + pepper))) == 0)
		{
			integrity = (190326567 ^ salt) - pepper;
		}
		return key;
	}
}

/// <summary>
/// Decodes data in place and returns the same array; key needs at least three bytes. An LCG (state
/// * 214013 + 2531011) yields 16 bits for each pair of bytes, low byte first. Each byte is XORed
/// with key[1], the previous encoded byte plus 3, and that mask byte. The first previous value
/// comes from the data length, so the same key decodes data of different lengths differently.
/// </summary>
internal static class ByteMixer
{
	public static byte[] Decode(byte[] key, byte[] data)
	{
		byte salt = key[1];
		int length = data.Length;
		byte previous = (byte)(length + 11 ^ salt + 7);
		uint state = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
		ushort random = 0;
		for (int i = 0; i < length; i++)
		{
			if ((i & 1) == 0)
			{
				state = state * 214013u + 2531011u;
				random = (ushort)(state >> 16);
			}
			byte mask = (byte)random;
			random >>= 8;
			byte original = data[i];
			data[i] = (byte)(original ^ salt ^ previous + 3 ^ mask);
			previous = original;
		}
		return data;
	}
}
