/// <summary>
/// Transforms data in place and returns that same array. Each byte is XORed with key[1], the
/// previous input byte plus 3, and one byte from a linear congruential generator seeded from
/// key[0], key[2] and the length.
/// </summary>
internal static class ByteTransform
{
  public static byte[] DecodeBytes(byte[] key, byte[] data)
  {
    byte keyByte = key[1];
    int length = data.Length;
    byte previous = (byte)((length + 11) ^ (keyByte + 7));
    uint state = ((uint)key[2] << 8) + key[0] + ((uint)previous << 3);
    ushort random = 0;
    for (int i = 0; i < length; i++)
    {
      if ((i & 1) == 0)
      {
        state = 214013 * state + 2531011;
        random = (ushort)(state >> 16);
      }
      byte randomByte = (byte)random;
      random >>= 8;
      byte current = data[i];
      data[i] = (byte)(current ^ (keyByte ^ ((previous + 3) ^ randomByte)));
      previous = current;
    }
    return data;
  }
}
