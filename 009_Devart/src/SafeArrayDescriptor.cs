/*
 * Mirrors the native SAFEARRAY header as a sequential struct and declares P/Invoke entry points
 * into oleaut32 for creating, locking, accessing, copying and destroying safe arrays through raw
 * pointers. IntPair is a second sequential struct of two 32-bit integers. The native functions
 * that return int give an HRESULT, and those that take an IntPtr[] use a one-element array to
 * receive an output pointer.
 */
using System;
using System.Runtime.InteropServices;

#nullable disable warnings
#region SAFEARRAY 
[StructLayout(LayoutKind.Sequential)]
struct SafeArrayDescriptor
{
	public static SafeArrayDescriptor Default = new SafeArrayDescriptor();

	/// <summary>
	/// Field order and sizes follow the native header (dimension count, feature flags, element
	/// size, lock count, data pointer, bounds), so the struct lines up with it only if the order is
	/// kept.
	/// </summary>
	public short Dimensions;
	public short Features;
	public int ElementSize;
	public int LockCount;
	public IntPtr DataPointer;
	public IntPtr BoundsPointer;

	[DllImport("oleaut32.dll")]
	public static extern IntPtr SafeArrayCreate(short vt, int dims, IntPtr bounds);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayDestroy(IntPtr psa);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayAllocData(IntPtr psa);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayDestroyData(IntPtr psa);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayCopy(IntPtr psa, IntPtr[] copy);


	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayCopyData(IntPtr source, IntPtr target);

	/// <summary>
	/// A successful call raises the array's lock count and writes the data pointer into data[0].
	/// Each call must be paired with SafeArrayUnaccessData.
	/// </summary>
	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayAccessData(IntPtr psa, IntPtr[] data);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayUnaccessData(IntPtr psa);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayPtrOfIndex(IntPtr psa, IntPtr indices, IntPtr[] data);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayPutElement(IntPtr psa, IntPtr indices, IntPtr value);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayAllocDescriptor(int dims, System.IntPtr[] descriptor);


	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayAllocDescriptorEx(short vt, int dims, IntPtr[] descriptor);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayDestroyDescriptor(IntPtr psa);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayLock(IntPtr psa);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayUnlock(IntPtr psa);

	[DllImport("oleaut32.dll")]
	public static extern int SafeArrayGetElemsize(IntPtr psa);
}
#endregion

#region IntPair 
[StructLayout(LayoutKind.Sequential)]
struct IntPair
{
	public static IntPair Default = new IntPair();

	public int First;
	public int Second;
}
#endregion
