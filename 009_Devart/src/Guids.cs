/*
 * Exposes the package's GUID, read from VsCodeComparePackage's GUID attribute, plus seven GUIDs
 * parsed during class initialization from strings that StringResolver decodes from numeric keys.
 */
using System;
using Microsoft.VisualStudio.Shell;
using Devart.CodeCompare.Vs;

static class Guids {
	public static readonly Guid PackageGuid = typeof(VsCodeComparePackage).GUID;

	/// <summary>
	/// If a decoded string is not a valid GUID, the constructor throws and initialization of the
	/// whole class fails.
	/// </summary>
	public static readonly Guid SecondaryGuid = new Guid(StringResolver.DecodeString(-1947984259));

	public static readonly Guid TertiaryGuid = new Guid(StringResolver.DecodeString(-1947984216));
	public static readonly Guid QuaternaryGuid = new Guid(StringResolver.DecodeString(-1947984237));
	public static readonly Guid QuinaryGuid = new Guid(StringResolver.DecodeString(-1947984130));
	public static readonly Guid SenaryGuid = new Guid(StringResolver.DecodeString(-1947984599));
	public static readonly Guid SeptenaryGuid = new Guid(StringResolver.DecodeString(-1947984620));
	public static readonly Guid OctonaryGuid = new Guid(StringResolver.DecodeString(-1947984513));
}
