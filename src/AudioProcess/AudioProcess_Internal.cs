/*
 * Declares the P/Invoke entry points that AudioProcess calls and the AudioEvent layout it
 * marshals. Most functions are in the native-lib plugin and take the engine handle as their first
 * argument. setFilterDB is bound to a separate AudioAnalyze library, and it and getTimeStamp take
 * no handle. Several enable functions are declared with IntPtr or float returns that AudioProcess
 * discards.
 */
using System;
using System.Runtime.InteropServices;

namespace AudioProcess
{

    public class AudioProcess_Internal
    {
        /// <summary>
        /// Library name without prefix or extension; the runtime resolves the platform-specific
        /// file name when it loads it.
        /// </summary>
        private const string PluginName = "native-lib";
        /// <summary>
        /// Returns the engine handle that AudioProcess stores and passes back as ptr to the other
        /// entries.
        /// </summary>
        [DllImport(PluginName, EntryPoint = "audioProcess_new")]
        public static extern System.IntPtr audioProcess_new(int sampleRate);
        [DllImport(PluginName, EntryPoint = "audioProcess_enableRecognize")]
        public static extern System.IntPtr audioProcess_enableRecognize(System.IntPtr ptr, int flag);
        [DllImport(PluginName, EntryPoint = "audioProcess_enableWriteRecordFile")]
        public static extern System.IntPtr audioProcess_enableWriteRecordFile(System.IntPtr ptr, int flag);
        /// <summary>
        /// fileNamePtr points to a string buffer that the caller frees after the call.
        /// </summary>
        [DllImport(PluginName, EntryPoint = "audioProcess_addAudioTrackFileName")]
        public static extern void audioProcess_addAudioTrackFileName(System.IntPtr ptr, int duration, System.IntPtr fileNamePtr);
        
        [DllImport(PluginName, EntryPoint = "audioProcess_resetWriteRecordFile")]
        public static extern int audioProcess_resetWriteRecordFile(System.IntPtr ptr);
        [DllImport(PluginName, EntryPoint = "audioProcess_setAudioDelay")]
        public static extern void audioProcess_setAudioDelay(System.IntPtr ptr, float delayTime);
        [DllImport(PluginName, EntryPoint = "audioProcess_getAudioPlayVolume")]
        public static extern int audioProcess_getAudioPlayVolume(System.IntPtr ptr);
        [DllImport(PluginName, EntryPoint = "audioProcess_setAudioPlayVolume")]
        public static extern void audioProcess_setAudioPlayVolume(System.IntPtr ptr, int level);
        /// <summary>
        /// Bound to a different library from the rest, and takes no engine handle.
        /// </summary>
        [DllImport("AudioAnalyze", EntryPoint = "setFilterDB")]
        public static extern void setFilterDB(float db);
        [DllImport(PluginName, EntryPoint = "audioProcess_setChordCallBack")]
        public static extern void audioProcess_setChordCallBack(System.IntPtr ptr, System.IntPtr callbackPtr);
        /// <summary>
        /// Takes a path as a C string pointer and returns a handle that AudioProcess stores in the
        /// same slot as the one from audioProcess_new.
        /// </summary>
        [DllImport(PluginName, EntryPoint = "audioProcess_createAudioDelayTest")]
        public static extern System.IntPtr audioProcess_createAudioDelayTest(System.IntPtr url);
        [DllImport(PluginName, EntryPoint = "audioProcess_startAudioDelayTest")]
        public static extern System.IntPtr audioProcess_startAudioDelayTest(System.IntPtr ptr);
        [DllImport(PluginName, EntryPoint = "audioProcess_destroyAudioDelayTest")]
        public static extern System.IntPtr audioProcess_destroyAudioDelayTest(System.IntPtr ptr);

        [DllImport(PluginName, EntryPoint = "audioProcess_start")]
        public static extern void audioProcess_start(System.IntPtr ptr);
        [DllImport(PluginName, EntryPoint = "audioProcess_pause")]
        public static extern void audioProcess_pause(System.IntPtr ptr);
        [DllImport(PluginName, EntryPoint = "audioProcess_free")]
        public static extern void audioProcess_free(System.IntPtr ptr);
        [DllImport(PluginName, EntryPoint = "audioProcess_enableES")]
        public static extern void audioProcess_enableES(System.IntPtr ptr, int flag);
        [DllImport(PluginName, EntryPoint = "audioProcess_enableTuneCal")]
        public static extern float audioProcess_enableTuneCal(System.IntPtr ptr, int flag);
        [DllImport(PluginName, EntryPoint = "audioProcess_enableChordCal")]
        public static extern float audioProcess_enableChordCal(System.IntPtr ptr, int flag);
        [DllImport(PluginName, EntryPoint = "audioProcess_enableRecordVolumeCal")]
        public static extern float audioProcess_enableRecordVolumeCal(System.IntPtr ptr, int flag);

        [DllImport(PluginName, EntryPoint = "audioProcess_setTrackStartTime")]
        public static extern void audioProcess_setTrackStartTime(System.IntPtr ptr, int index, float startTime);
        [DllImport(PluginName, EntryPoint = "audioProcess_playAllTracks")]
        public static extern void audioProcess_playAllTracks(System.IntPtr ptr);
        [DllImport(PluginName, EntryPoint = "audioProcess_stopAllTracks")]
        public static extern void audioProcess_stopAllTracks(System.IntPtr ptr);
        [DllImport(PluginName, EntryPoint = "audioProcess_silentTrack")]
        public static extern void audioProcess_silentTrack(System.IntPtr ptr, int index);
        [DllImport(PluginName, EntryPoint = "audioProcess_resumeSilentTrack")]
        public static extern void audioProcess_resumeSilentTrack(System.IntPtr ptr, int index);
        [DllImport(PluginName, EntryPoint = "audioProcess_clearAllTracks")]
        public static extern void audioProcess_clearAllTracks(System.IntPtr ptr);
        [DllImport(PluginName, EntryPoint = "audioProcess_setChordInfor")]
        public static extern void audioProcess_setChordInfor(System.IntPtr ptr, System.IntPtr tuneArrPtr, int length, int capo, int key);
        /// <summary>
        /// Returns a pointer to floats that the caller reads back; the caller decides how many to
        /// read.
        /// </summary>
        [DllImport(PluginName, EntryPoint = "audioProcess_setChordFreArr")]
        public static extern System.IntPtr audioProcess_setChordFreArr(System.IntPtr ptr, System.IntPtr dataArrPtr, int length, System.IntPtr validArrPtr, int validLength);
        [DllImport(PluginName, EntryPoint = "audioProcess_audioDispatch")]
        public static extern void audioProcess_audioDispatch(System.IntPtr ptr, System.IntPtr audioEventPtr);
        /// <summary>
        /// The type is passed by pointer to an int, not by value; setRecognizeType works the same
        /// way.
        /// </summary>
        [DllImport(PluginName, EntryPoint = "audioProcess_setTuneType")]
        public static extern void audioProcess_setTuneType(System.IntPtr ptr, System.IntPtr typePtr);
        [DllImport(PluginName, EntryPoint = "audioProcess_setRecognizeType")]
        public static extern void audioProcess_setRecognizeType(System.IntPtr ptr, System.IntPtr typePtr);
        /// <summary>
        /// Takes no handle; AudioProcess uses it as the timestamp source on platforms other than
        /// Windows.
        /// </summary>
        [DllImport(PluginName, EntryPoint = "getTimeStamp")]
        public static extern ulong getTimeStamp();

        /// <summary>
        /// Managed mirror of the native event struct, marshalled with the default sequential
        /// layout. Field order and types must match the native side, since reordering or retyping
        /// one field shifts every later field. Each pointer field holds an unmanaged buffer owned
        /// by the caller and is paired with its own length field.
        /// </summary>
        public struct AudioEvent
        {
            public ulong timeStamp;//播放到毫秒数
            public float duration;//最长延时时间
            public IntPtr soundArr;//播放的音符
            public int soundLength;
            public int beatIndex;
            public IntPtr _tuneArr;//弹奏的弦
            /// <summary>
            /// Entry count of _tuneArr, held in a single byte.
            /// </summary>
            public byte _stringNum;
            public int _adKey;

            public int sfftFlag;

            /// <summary>
            /// The sfft_* int fields are copied one to one from the managed event by
            /// unConvertAudioEvent.
            /// </summary>
            public int sfft_isFirst;
            public IntPtr sfft_referFreArr;
            public int sfft_referLength;
            public IntPtr sfft_tieFreArr;
            public int sfft_tieFreLength;
            public IntPtr sfft_validFreArr;
            public int sfft_validFreLength;
            public int sfft_isBeforeSame;
            public int sfft_enableDetectEndPoint;
        }
    }
    
}
