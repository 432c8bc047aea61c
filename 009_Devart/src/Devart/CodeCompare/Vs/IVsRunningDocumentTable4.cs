/*
 * Declares a COM interface for querying the running document table: a moniker maps to a uint
 * cookie, which then reads flags, lock counts, hierarchy item, data and project GUID.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.CodeCompare.Vs
{
	[ComImport, Guid("86A4DA78-D580-4AE4-A1BE-F805BC663E04"),
	 InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IVsRunningDocumentTable4
	{
		/// <summary>
		/// Reserves six vtable slots so later members bind to the right native slots; reordering
		/// members shifts every call.
		/// </summary>
		[SpecialName]
		void _VtblGap1_6();
		bool IsMonikerValid([In, MarshalAs(UnmanagedType.LPWStr)] string moniker);
		bool IsCookieValid([In] uint cookie);
		uint GetDocumentCookie([In, MarshalAs(UnmanagedType.LPWStr)] string moniker);
		uint GetDocumentFlags([In] uint cookie);
		uint GetDocumentReadLockCount([In] uint cookie);
		uint GetDocumentEditLockCount([In] uint cookie);
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetDocumentMoniker([In] uint cookie);
		void GetDocumentHierarchyItem([In] uint cookie, [MarshalAs(UnmanagedType.Interface)] out IVsHierarchy hierarchy, out uint itemID);
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object GetDocumentData([In] uint cookie);
		Guid GetDocumentProjectGuid([In] uint cookie);
	}
}
