/// <summary>
/// Transforms data in place and returns that same array, XORing each byte with key[1], the previous
/// input byte plus 3, and a generated byte from a sequence seeded by key[0], key[2] and the length.
/// Needs at least three key bytes.
/// </summary>
internal static class KeystreamTransform
{
  public static byte[] ApplyKeystream(byte [] key, byte [] data)
  {
    byte keyByte = key[1];
    int length = data.Length;
    byte previous = (byte)(length + 11 ^ keyByte + 7);
    uint seed = ((key[0] | ((uint)(key[2]) << 8)) + ((uint)(previous) << 3));
    ushort word = 0;

    for (int i = 0; i < length; i++)
    {
      if ((i & 1) == 0)
      {
        seed *= 0x343fd;
        seed += 0x269ec3;
        word = (ushort)(seed >> 0x10);
      }

      byte value1 = (byte) word;
      word = (ushort) (word >> 8);

      byte value2 = data[i];
      data[i] = (byte)(value2 ^ keyByte ^ (byte)(previous + 3) ^ value1);
      previous = value2;
    }

    return data;
  }
}
