/*
 * Data shapes and callback signatures for detecting play from audio. AudioEvent gathers one beat's
 * timing, packed sound codes, tuning and the frequency arrays used by the sweep check, and
 * ToneData carries one measured pitch and chord result. The delegates describe the callbacks for
 * tuner frequency, recording volume and chord status, which arrive either as unmanaged pointers or
 * as managed arrays.
 */
using UnityEngine;

namespace AudioProcess {
    public struct AudioEvent
    {
        public ulong timeStamp;//毫秒
        public float duration;//毫秒
        /// <summary>
        /// Packing example: code 2, fret 7, string 4 and order 0 give 200000 + 7000 + 40 + 0 =
        /// 207040. Decoding with /100000, then %100000/1000, %1000/10 and %10 is unique only while
        /// fret and string stay below 100 and the order stays below 10.
        /// </summary>
        public int[] soundArr;//品格：code * 100000 + fret * 1000 + string * 10 + originalOrder
        public int beatIndex;
        public byte[] _tuneArr;//调弦
        public int _adKey;//调内
        public int sfftFlag;//保留字段 1-开启滑弦过滤
        public int sfft_isFirst;//是否为本节音频的第一个beat
        public float[] sfft_referFreArr;//扫弦判定的参考音频基频
        public float[] sfft_tieFreArr;//扫弦判定的参考上一个全扫拍子的音频基频
        public float[] sfft_validFreArr;//有效捕获的音频基频
        public int sfft_isBeforeSame;
        public int sfft_enableDetectEndPoint;
    }

    public struct ToneData
    {
        public float fre;//单音
        public float fre1;//双音
        public float freAmp;//local
        public float correctFre;//纠正后的频率
        public float power;//强度
        public int[] chord_statusArr;//和弦
        public float[] chord_freArr;//预测频率数量：12
        public int chord_status;//和弦状态：0-OK,1-给定statusArr
        public int chord_length;//statusArr长度
        public int chord_validStatus;//statusArr卡值
    }
    public delegate void TuneCallBackDelegate(float fre, float amp);

    public delegate void VoidDelegate();

    public delegate void CallBackDelegate(int status, int reserve, int isExistEndPoint, int offsetTime);
    public delegate void RecordVolumeDelegate(float data);
    /// <summary>
    /// The IntPtr parameters point at unmanaged buffers, so a handler must marshal them, for
    /// example with Marshal.Copy, and the int arguments are the only size information it gets.
    /// </summary>
    public delegate void ChordCallBackDelegate(System.IntPtr statusArr, System.IntPtr freArr, int status, int length);
    public delegate void ChordCallBackWithValidDelegate1(System.IntPtr statusArr, System.IntPtr freArr, int status, int length, int validStatus);
    public delegate void ChordToneCallBackDelegate(System.IntPtr toneDataPtr, int length);

    /// <summary>
    /// Takes the same five values as ChordCallBackWithValidDelegate1, but the two buffers arrive as
    /// managed arrays, so no marshalling is needed.
    /// </summary>
    public delegate void ChordCallBackDelegateLocal(int[] statusArr, float[] freArr, int status, int length, int validStatus);
}
