// Own marshalling helpers (namespace and class PtrConvert) that the ZenriRen, RALVEBEXUtil, GameScore, AudioProcess, AudioSFFT and Tuner wrappers call.
using System;
using System.Runtime.InteropServices;

namespace PtrConvert
{
    public delegate T ConvertDelegate<T>(IntPtr ptr);

    public class PtrConvert
    {
        public static void StructureToPtr<T>(T value, IntPtr ptr, bool fDeleteOld = false)
        {
            Marshal.StructureToPtr<T>(value, ptr, fDeleteOld);
        }

        // writes the elements one after another from ptr (the caller allocated arr.Length elements)
        public static void StructureToPtr<T>(T[] arr, IntPtr ptr, bool fDeleteOld = false)
        {
            int size = Marshal.SizeOf<T>();
            for (int i = 0; i < arr.Length; i++)
                Marshal.StructureToPtr<T>(arr[i], ptr + i * size, fDeleteOld);
        }

        public static T PtrToStructure<T>(IntPtr ptr)
        {
            return Marshal.PtrToStructure<T>(ptr);
        }

        public static IntPtr Add(IntPtr ptr, int offset)
        {
            return ptr + offset;
        }

        // a native array of length elements of TNative; with a converter each element's address goes through it.
        // A null native pointer gives null, a length of 0 an empty array.
        public static T[] convertGenericArr<T, TNative>(IntPtr arr, int length, ConvertDelegate<T> convert = null)
        {
            if (arr == IntPtr.Zero) return null;
            if (length <= 0) return new T[0];
            int size = Marshal.SizeOf<TNative>();
            T[] res = new T[length];
            for (int i = 0; i < length; i++)
                res[i] = convert != null ? convert(arr + i * size) : Marshal.PtrToStructure<T>(arr + i * size);
            return res;
        }

        public static string convertString(IntPtr ptr)
        {
            return ptr == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(ptr);
        }

        // copies the array into memory from AllocHGlobal; the caller frees it with Marshal.FreeHGlobal
        public static IntPtr unConvertArr<T>(T[] arr, bool fDeleteOld)
        {
            if (arr == null) return IntPtr.Zero;
            IntPtr ptr = Marshal.AllocHGlobal(Math.Max(1, Marshal.SizeOf<T>() * arr.Length));
            StructureToPtr<T>(arr, ptr, fDeleteOld);
            return ptr;
        }

        // an array of row pointers, each row from unConvertArr; the caller frees the rows and the outer array
        public static IntPtr unConvertArrArr<T>(T[][] arr, bool fDeleteOld)
        {
            if (arr == null) return IntPtr.Zero;
            IntPtr ptr = Marshal.AllocHGlobal(Math.Max(1, IntPtr.Size * arr.Length));
            for (int i = 0; i < arr.Length; i++)
                Marshal.WriteIntPtr(ptr, i * IntPtr.Size, unConvertArr<T>(arr[i], fDeleteOld));
            return ptr;
        }
    }
}
