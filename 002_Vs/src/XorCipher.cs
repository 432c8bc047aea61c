/// <summary>
/// Transforms data in place and returns the same array. Each byte is xored with key[1], with the
/// previous input byte plus 3, and with a pseudo-random byte. key needs at least three bytes.
/// </summary>
internal static class XorCipher
{
    public static byte[] ApplyXorStream(byte[] key, byte[] data)
    {
        byte keyByte = key[1];
        int length = data.Length;
        // The first byte's "previous" value comes from the length and key[1], so one key yields
        // different streams for different lengths.
        byte previous = (byte)(length + 11 ^ keyByte + 7);
        uint state = (key[0] | (uint)key[2] << 8) + ((uint)previous << 3);
        ushort random = 0;
        for (int index = 0; index < length; index++)
        {
            if ((index & 1) == 0)
            {
                // Uses the well-known 214013 / 2531011 linear congruential step. Its upper 16 bits
                // serve two data bytes, low byte first.
                state = state * 214013u + 2531011u;
                random = (ushort)(state >> 16);
            }
            byte randomByte = (byte)random;
            random >>= 8;
            byte original = data[index];
            data[index] = (byte)(original ^ keyByte ^ previous + 3 ^ randomByte);
            previous = original;
        }
        return data;
    }
}
