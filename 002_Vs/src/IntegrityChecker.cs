/*
 * Derives a 64-bit key from the assembly's identity and metadata tokens, and caches it
 * TeaCipher-encrypted so it is computed once. ComputeIntegrityKey returns 0 when the calling
 * assembly or the stack frame examined by CheckCallerFrame is outside this assembly. The key
 * hashes the public key token, the UTF-16 assembly name and two tokens: the checker's own type
 * token and one chained through the TokenHash classes and HashMix. ResolvedStrings uses the low 32
 * bits when it first opens its resource.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

internal static class IntegrityChecker
{
    /// <summary>
    /// The constructor encrypts 0, and ComputeIntegrityKey treats a decrypted 0 as not yet
    /// computed.
    /// </summary>
    private static TeaCipher cipher = new TeaCipher();

    /// <summary>
    /// Both checks must pass. A call from another assembly or a failed frame check yields 0 instead
    /// of the key.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static long ComputeIntegrityKey()
    {
        if (Assembly.GetCallingAssembly() != typeof(IntegrityChecker).Assembly || !IsCallerTrusted())
        {
            return 0;
        }
        long key;
        // The lock keeps the decrypt, compute and encrypt sequence from running twice when first
        // calls come in concurrently.
        lock (cipher)
        {
            key = cipher.Decrypt();
            if (key == 0)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                List<byte> bytes = new List<byte>();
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
                // An empty token is handled like a missing one, so an assembly without a token
                // contributes only its name bytes.
                if (token != null && token.Length == 0)
                {
                    token = null;
                }
                if (token != null)
                {
                    bytes.AddRange(token);
                }
                bytes.AddRange(Encoding.Unicode.GetBytes(assemblyName.Name));
                int typeToken = GetTypeToken(typeof(IntegrityChecker)), mixedToken = TokenHashC.ComputeTokenC();
                // The eight bytes interleave the two tokens in a fixed order: type byte 3, mixed
                // byte 2, type byte 1, mixed byte 0, type byte 2, mixed byte 1, type byte 0, then
                // mixed byte 3. Changing this order changes the key.
                bytes.Add((byte)(typeToken >> 24));
                bytes.Add((byte)(mixedToken >> 16));
                bytes.Add((byte)(typeToken >> 8));
                bytes.Add((byte)mixedToken);
                bytes.Add((byte)(typeToken >> 16));
                bytes.Add((byte)(mixedToken >> 8));
                bytes.Add((byte)typeToken);
                bytes.Add((byte)(mixedToken >> 24));
                int count = bytes.Count;
                ulong hash = 0;
                // Per-byte add, shift-add and xor-shift hash. Each input byte is zeroed in the
                // list right after it is absorbed.
                for (int index = 0; index != count; index++)
                {
                    hash += bytes[index];
                    hash += hash << 20;
                    hash ^= hash >> 12;
                    bytes[index] = (byte)0;
                }
                // Final shift-add and xor-shift steps spread the last bytes' influence across all
                // 64 bits.
                hash += hash << 6;
                hash ^= hash >> 22;
                hash += hash << 30;
                key = (long)hash;
                // ResolvedStrings depends on this exact value, so altering the mask or any hash
                // step changes every position it computes.
                key ^= -5903750153227450658;
                cipher.Encrypt(key);
            }
            return key;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsCallerTrusted()
    {
        if (!CheckCallerFrame())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Frame 0 is this method, 1 is IsCallerTrusted, 2 is ComputeIntegrityKey, Decrypt or Encrypt,
    /// and 3 is the code that called that entry point. The NoInlining attributes keep this frame
    /// count fixed. A frame whose declaring type is RuntimeMethodHandle, a frame with no type, or a
    /// type from another assembly fails.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool CheckCallerFrame()
    {
        StackTrace trace = new StackTrace();
        StackFrame frame = trace.GetFrame(3);
        MethodBase method = frame == null ? null : frame.GetMethod();
        Type type = method == null ? null : method.DeclaringType;
        if (type == typeof(RuntimeMethodHandle))
        {
            return false;
        }
        if (type == null)
        {
            return false;
        }
        if (type.Assembly != typeof(IntegrityChecker).Assembly)
        {
            return false;
        }
        return true;
    }

    private static int GetTypeToken(Type type)
    {
        return type.MetadataToken;
    }

    /// <summary>
    /// Each TokenHash class combines metadata tokens of its sibling types through HashMix. Tokens
    /// follow the order of types in metadata, so adding, removing or reordering these nested types
    /// changes the result.
    /// </summary>
    private sealed class TokenHashA
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeTokenA()
        {
            return HashMix.MixXor(GetTypeToken(typeof(TokenHashE)), GetTypeToken(typeof(TokenHashB)) ^ HashMix.MixSub(GetTypeToken(typeof(TokenHashA)), HashMix.MixXorSub(GetTypeToken(typeof(TokenHashD)), TokenHashB.ComputeTokenB())));
        }
    }

    /// <summary>
    /// Stores one 64-bit value as two ints encrypted with a 32-round TEA-style cipher. Each call
    /// builds its key words and delta locally and zeroes the key array before returning. Decrypt's
    /// key words and starting sum must pair with Encrypt's, or the stored value reads back wrong.
    /// </summary>
    private sealed class TeaCipher
    {
        private int low;

        private int high;

        internal TeaCipher()
        {
            Encrypt(0L);
        }

        /// <summary>
        /// A caller from another assembly, or one that fails the frame check, gets a fixed dummy
        /// value instead of the stored one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal long Decrypt()
        {
            if (Assembly.GetCallingAssembly() != typeof(TeaCipher).Assembly)
            {
                return 2918384L;
            }
            if (!IsCallerTrusted())
            {
                return 2918384L;
            }
            int[] key = new int[4];
            key[3] = unchecked(-~-~~-(-~~-379208386));
            key[1] = unchecked(-~~-(-~-~~4655286));
            key[2] = unchecked(-~~-~-~-(-~~953529383));
            key[0] = ~unchecked(-~-~-(-~~-~540006412));
            int left = low;
            int right = high;
            int delta = ~unchecked(-(-~-~~-(-~~1640531527)));
            // Rounds run in reverse order with delta subtracted from sum each round, so sum must
            // start at the value Encrypt's loop ends with.
            int sum = ~unchecked(-~-(-~~-~957401309));
            for (int round = 0; round != 32; round++)
            {
                right -= (left << 4 ^ left >> 5) + left ^ sum + key[sum >> 11 & 3];
                sum -= delta;
                left -= (right << 4 ^ right >> 5) + right ^ sum + key[sum & 3];
            }
            for (int index = 0; index != 4; index++)
            {
                key[index] = 0;
            }
            // right becomes the high 32 bits and left the low 32 bits, matching how Encrypt split
            // the value.
            ulong result = (ulong)right << 32;
            result |= (uint)left;
            return (long)result;
        }

        /// <summary>
        /// Silently stores nothing for a caller from another assembly or one that fails the frame
        /// check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Encrypt(long value)
        {
            if (Assembly.GetCallingAssembly() != typeof(TeaCipher).Assembly)
            {
                return;
            }
            if (!IsCallerTrusted())
            {
                return;
            }
            int[] key = new int[4];
            key[1] = unchecked(-~-~~-(-~~-~4655285));
            key[0] = unchecked(-~~-(-~-~~540006417));
            key[2] = ~unchecked(-(-~~-(-~~-~953529383)));
            key[3] = unchecked(-~-~-~~-~-379208386);
            int delta = ~unchecked(-~-(-~~-(-~~1640531525)));
            // The low 32 bits go into left and the high 32 bits into right.
            int left = (int)value;
            int right = (int)(value >> 32);
            int sum = 0;
            for (int round = 0; round != 32; round++)
            {
                left += (right << 4 ^ right >> 5) + right ^ sum + key[sum & 3];
                sum += delta;
                right += (left << 4 ^ left >> 5) + left ^ sum + key[sum >> 11 & 3];
            }
            for (int index = 0; index != 4; index++)
            {
                key[index] = 0;
            }
            low = left;
            high = right;
        }
    }

    private sealed class TokenHashB
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeTokenB()
        {
            return HashMix.MixXorSub(GetTypeToken(typeof(TokenHashB)), HashMix.MixXor(GetTypeToken(typeof(TokenHashC)), HashMix.MixSub(GetTypeToken(typeof(TokenHashA)), HashMix.MixXorSub(GetTypeToken(typeof(TokenHashE)), HashMix.MixXor(GetTypeToken(typeof(TokenHashF)), GetTypeToken(typeof(TokenHashD)))))));
        }
    }

    private sealed class TokenHashC
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeTokenC()
        {
            return HashMix.MixXorSub(HashMix.MixSub(GetTypeToken(typeof(TokenHashA)), HashMix.MixXorSub(GetTypeToken(typeof(TokenHashC)), GetTypeToken(typeof(TokenHashF)))), TokenHashD.ComputeTokenD());
        }
    }

    private sealed class TokenHashD
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeTokenD()
        {
            return HashMix.MixXor(GetTypeToken(typeof(TokenHashD)), HashMix.MixXorSub(HashMix.MixSub(GetTypeToken(typeof(TokenHashF)), GetTypeToken(typeof(TokenHashC))), HashMix.MixXorSub(GetTypeToken(typeof(TokenHashE)) ^ unchecked(-~~-(-~-~~1940580608)), TokenHashF.ComputeTokenF())));
        }
    }

    private sealed class TokenHashE
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeTokenE()
        {
            return unchecked(HashMix.MixXorSub(HashMix.MixXor(TokenHashA.ComputeTokenA() ^ ~-(-~-~~-~-~-527758448), GetTypeToken(typeof(TokenHashB))), HashMix.MixSub(GetTypeToken(typeof(TokenHashC)) ^ GetTypeToken(typeof(TokenHashD)), -~~-(-~-~~2002480413))));
        }
    }

    private sealed class TokenHashF
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ComputeTokenF()
        {
            return HashMix.MixSub(HashMix.MixSub(TokenHashE.ComputeTokenE(), HashMix.MixXor(GetTypeToken(typeof(TokenHashF)), TokenHashA.ComputeTokenA())), GetTypeToken(typeof(TokenHashD)));
        }
    }

    /// <summary>
    /// Fixed int mixers for the TokenHash chain; all arithmetic wraps on overflow.
    /// </summary>
    private static class HashMix
    {
        /// <summary>
        /// Subtraction binds tighter than ^, so this computes value ^ (other - constant).
        /// </summary>
        internal static int MixXor(int value, int other)
        {
            return value ^ other - unchecked(-~~-~-~-~-~-1942761326);
        }

        /// <summary>
        /// Parses as (value - constant1) ^ (other + constant2).
        /// </summary>
        internal static int MixSub(int value, int other)
        {
            return unchecked(value - -~-~-~~-~-1163583744 ^ other + -~-~-~~-~-1563738494);
        }

        /// <summary>
        /// Computes value ^ ((other - constant) ^ (value - other)).
        /// </summary>
        internal static int MixXorSub(int value, int other)
        {
            return value ^ (other - ~unchecked(-~-(-~~-~-845337179)) ^ value - other);
        }
    }
}
