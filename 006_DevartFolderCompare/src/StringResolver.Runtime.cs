using System;
using System.Collections;
using System.Collections.Generic;

// The obfuscator's helpers that StringResolver names. StringResolver returns before it reaches
// them while its resource is absent (this build), so they only compile: no decoding is here.

[Flags]
internal enum SourceFlags
{
    ReflectionCaller = 1,
    NoCaller = 2,
    ForeignCaller = 4,
    OwnCaller = 16
}

internal static class TimeSource
{
    internal static long cm()
    {
        return Environment.TickCount;
    }
}

internal sealed class IntSequence : IEnumerable<int>
{
    public int dq;

    public IntSequence(int state)
    {
    }

    public IEnumerator<int> GetEnumerator()
    {
        yield break;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

internal static class Decryptor
{
    internal static byte[] ax(byte[] key, byte[] data)
    {
        throw new NotSupportedException("No string resource decoding in this build.");
    }
}
