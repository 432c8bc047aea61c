/*
 * Exposes one GUID parsed from the string ResolvedStrings returns for a fixed id.
 */
using System;

internal static class ProviderIdentity
{
    public static readonly Guid ProviderGuid = new Guid(ResolvedStrings.ResolveString(551437597));
}
