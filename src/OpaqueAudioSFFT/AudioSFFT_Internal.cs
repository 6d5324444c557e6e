/*
 * Defines the struct that AudioSFFT fills with copied reference data, including unmanaged array
 * pointers and their lengths, before writing it to unmanaged memory.
 */
using System;


namespace OpaqueAudioSFFT
{
    public class AudioSFFT_Internal
    {
        /// <summary>
        /// Structs default to sequential layout, so this field order fixes the unmanaged layout
        /// that Marshal.SizeOf and StructureToPtr use.
        /// </summary>
        public struct ReferData
        {
            public ulong timestamp;
            public int beatIndex;
            public float duration;
            public IntPtr referFreArr;
            public int referFreLength;
            public int isBeforeSame;
            public int enableDetectEndPoint;
            public IntPtr tieFreArr;
            public int tieFreLength;
            public IntPtr validFreArr;
            public int validFreLength;
        }
    }
}
