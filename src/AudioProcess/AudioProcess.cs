/*
 * Wraps a native audio engine behind static methods that share one unmanaged handle,
 * audioProcessPtr, which create or createDeviceAudioDelayTest set and which free or
 * destroyDeviceAudioDelayTest clear. Most calls forward that handle with marshalled arguments to
 * AudioProcess_Internal. Strings, arrays and structs are copied into HGlobal memory first and
 * freed once the native call returns. On Windows most methods return early, so no native code runs
 * there. Results come back through registered callbacks or by reading native memory into managed
 * ToneData and float arrays. A few static helpers score timing offsets and compare or reshape fret
 * and sound arrays without touching the handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using UnityEngine;
using PtrConvert;
using GameScoreSpace;

namespace AudioProcess
{
    public class AudioProcess
    {
        /// <summary>
        /// The one native handle every forwarding call passes; Zero means nothing has been created
        /// or it was released, and some methods test for Zero before calling native.
        /// </summary>
        static System.IntPtr audioProcessPtr = System.IntPtr.Zero;
        static PtrConvert.ConvertDelegate<ToneData> convertHandle = null;
        public AudioProcess()
        {

        }

        /// <summary>
        /// Returns 0 on Windows without creating anything, otherwise 1. The rate is truncated to
        /// int, so 44100.9 becomes 44100. The filter level is set right after the handle is made.
        /// </summary>
        public static int create(float rate, int mode, int ver)
        {
            if (PlatformUtil.isWin()) return 0; 
            audioProcessPtr = AudioProcess_Internal.audioProcess_new((int)rate);
            Debug.Log($"_________AudioProcess_______ audioProcess_new");
            Debug.Log($"_________AudioProcess_______ setFilterDB -54");
            AudioProcess_Internal.setFilterDB(-48);
            // -1 marks that no delay is stored; any other value is applied here, after
            // audioProcessPtr is set, because setAudioDelay forwards that handle.
            if(ApplicationData.Instance.android_audio_delay != -1) setAudioDelay(ApplicationData.Instance.android_audio_delay);           
            return 1;
        }

        /// <summary>
        /// Stores the delay-test instance in the same audioProcessPtr slot that create uses, so
        /// while the test exists the other forwarding methods act on it. The path goes over as an
        /// ANSI C string whose buffer is valid only during the native call.
        /// </summary>
        public static void createDeviceAudioDelayTest(string path)
        {
            if (PlatformUtil.isWin()) return;
            IntPtr tempPath = Marshal.StringToHGlobalAnsi(path);
            audioProcessPtr = AudioProcess_Internal.audioProcess_createAudioDelayTest(tempPath);
            Marshal.FreeHGlobal(tempPath);
        }
        public static void startDeviceAudioDelayTest()
        {
            if (PlatformUtil.isWin()) return;
            if (audioProcessPtr == System.IntPtr.Zero) return;
            AudioProcess_Internal.audioProcess_startAudioDelayTest(audioProcessPtr);
        }
        public static void destroyDeviceAudioDelayTest()
        {
            if (PlatformUtil.isWin()) return;
            if (audioProcessPtr == System.IntPtr.Zero) return;
            AudioProcess_Internal.audioProcess_destroyAudioDelayTest(audioProcessPtr);
            // Zeroing the handle makes later guarded calls skip native; create has to run again
            // before normal processing resumes.
            audioProcessPtr = System.IntPtr.Zero;
        }
        /// <summary>
        /// The device-model adjustment runs before the Windows check and only changes the local
        /// value. A model string containing the matched substring lowers the delay by 0.05, so 0.20
        /// becomes 0.15. The result goes to whatever handle is current.
        /// </summary>
        public static void setAudioDelay(float delayTime)
        {
            Debug.Log($"_________AudioProcess_______ audioProcess_setAudioDelay = {delayTime}");
            if (SystemInfo.deviceModel.ToLower().Contains("xiaomi"))
            {
                delayTime = delayTime - 0.05f;
                Debug.Log($"{SystemInfo.deviceModel}_________AudioProcess_______ audioProcess_setAudioDelay = {delayTime}");
            }
            if (PlatformUtil.isWin()) return;
            AudioProcess_Internal.audioProcess_setAudioDelay(audioProcessPtr, delayTime);
        }
        public static void audioInit()
        {
        }

        /// <summary>
        /// Routes a typed handler to the Android callback helper. Mode 1 sets the stave callback, 2
        /// the tuner callback and 16 the chord callback, and each then switches the helper to the
        /// matching audio mode. The handler is cast with as, so a handler of the wrong delegate
        /// type arrives as null. Other modes, and every non-Android platform, register nothing.
        /// </summary>
        public static void audioCallBackWith<T>(T handler, int mode)
        {
            Debug.Log($"_________AudioProcess_______ audioCallBackWith mode={mode}");
            if (PlatformUtil.isAndroid())
            {
                if (mode == 1)
                {
                    AndroidCallbackHelper.instance.setStaveCallback(handler as CallBackDelegate);
                    AndroidCallbackHelper.instance.setAudioMode(AndroidCallbackHelper.StaveMode);
                }
                else if (mode == 2)
                {
                    AndroidCallbackHelper.instance.setTunerCallback(handler as TuneCallBackDelegate);
                    AndroidCallbackHelper.instance.setAudioMode(AndroidCallbackHelper.TunerMode);
                }
                else if (mode == 16)
                {
                    AndroidCallbackHelper.instance.setChordCallback(handler as ChordCallBackDelegateLocal);
                    AndroidCallbackHelper.instance.setAudioMode(AndroidCallbackHelper.ChordMode);
                }
            }
            else if (PlatformUtil.isIOS())
            {
            }
        }
        /// <summary>
        /// Native receives only a raw function pointer, which does not keep the delegate alive, so
        /// the caller must hold a reference to handler for as long as native may invoke it.
        /// </summary>
        public static void setChordCallBack(ChordToneCallBackDelegate handler)
        {
            Debug.Log($"_________AudioProcess_______setChordCallBack");
            if (PlatformUtil.isWin()) return;
            IntPtr funcPtr = Marshal.GetFunctionPointerForDelegate(handler);
            AudioProcess_Internal.audioProcess_setChordCallBack(audioProcessPtr, funcPtr);
        }
        public static void setAndroidCallbackNone()
        {
            Debug.Log($"_________AudioProcess_______ setAndroidCallbackNone");
            if (PlatformUtil.isWin()) return;
            // Only the helper's mode changes; this method does not clear the callbacks registered
            // by audioCallBackWith.
            AndroidCallbackHelper.instance.setAudioMode(AndroidCallbackHelper.NoneMode);
        }
        /// <summary>
        /// Grades one hit. Status 0 is Miss whatever the offset. Otherwise an offset within -3..3
        /// inclusive is Exactly, above 3 is Nice and below -3 is Good. For example, status 1 with
        /// offset 5 gives Nice, with -4 gives Good and with 3 gives Exactly.
        /// </summary>
        public static int getNewStatus(int status, int offsetTime)
        {
            if (status == 0)
                return (int)ScoreStatus.Miss;
            if (offsetTime >= -3 && offsetTime <= 3)
            {
                return (int)ScoreStatus.Exactly;
            }
            else if (offsetTime>3) {
                return (int)ScoreStatus.Nice;
            }
            else if(offsetTime <-3) {
                return (int)ScoreStatus.Good;
            }
            return (int)ScoreStatus.Miss;
        }
        /// <summary>
        /// Marshals the event into an unmanaged struct plus up to five unmanaged arrays, dispatches
        /// it, then frees all of them. The five locals start at Zero and are filled through ref
        /// only for arrays that were non-null, so the Zero checks free exactly what
        /// unConvertAudioEvent allocated. The buffers live only for the duration of the native
        /// call.
        /// </summary>
        public static void audioDispatch(AudioEvent audioEvent)
        {
            if (PlatformUtil.isWin()) return;
            IntPtr tempSoundArr = IntPtr.Zero;
            IntPtr temp_tuneArr = IntPtr.Zero;
            IntPtr tempSfft_referArr = IntPtr.Zero;
            IntPtr tempSfft_tieArr = IntPtr.Zero;
            IntPtr tempSfft_validArr = IntPtr.Zero;
            IntPtr tempAudioDispatch = unConvertAudioEvent(audioEvent, ref tempSoundArr, ref temp_tuneArr, ref tempSfft_referArr, ref tempSfft_tieArr, ref tempSfft_validArr);
            if (!PlatformUtil.isWin()) AudioProcess_Internal.audioProcess_audioDispatch(audioProcessPtr, tempAudioDispatch);
            if (tempSoundArr != IntPtr.Zero) Marshal.FreeHGlobal(tempSoundArr);
            if (temp_tuneArr != IntPtr.Zero) Marshal.FreeHGlobal(temp_tuneArr);
            if(tempSfft_referArr != IntPtr.Zero) Marshal.FreeHGlobal(tempSfft_referArr);
            if(tempSfft_tieArr != IntPtr.Zero) Marshal.FreeHGlobal(tempSfft_tieArr);
            if(tempSfft_validArr != IntPtr.Zero) Marshal.FreeHGlobal(tempSfft_validArr);
            // On non-Windows paths the struct block is always allocated, so it is freed without a
            // check.
            Marshal.FreeHGlobal(tempAudioDispatch);
        }
        public static void startTune()
        {
        }
        public static void startTuneWithTuneArr(byte[] tuneArr)
        {
        }
        public static void startTuneWithTuneArrAndKey(byte[] tuneArr, int key)
        {
        }
        public static void startChordTune()
        {
        }
        /// <summary>
        /// tuneArr is copied to unmanaged memory together with its element count and freed after
        /// the call; a null array throws at Length.
        /// </summary>
        public static void setChordInfor(int[] tuneArr, int capo, int key)
        {
            IntPtr tuneArrPtr;
            int length = 0;
            if (PlatformUtil.isWin()) return;
            length = tuneArr.Length;
            tuneArrPtr = PtrConvert.PtrConvert.unConvertArr<int>(tuneArr, false);
            AudioProcess_Internal.audioProcess_setChordInfor(audioProcessPtr, tuneArrPtr, length, capo, key);
            Marshal.FreeHGlobal(tuneArrPtr);
            Debug.Log($"_________AudioProcess_______ audioProcess_setChordInfor");
        }

        /// <summary>
        /// dataArr is sent as pairs, and the returned native array is read as length/2 floats, one
        /// per pair, so 8 ints yield 4 floats. The extra array argument is sent as Zero with length
        /// 0. On Windows this returns null, so callers must handle a null result.
        /// </summary>
        public static float[] setChordFreArr(int[] dataArr)
        {
            IntPtr arrPtr,tFreArrPtr;
            IntPtr tPtr = IntPtr.Zero;
            float[] tFreArr = null;
            int length, tlength = 0;
            length = dataArr.Length;
            arrPtr = PtrConvert.PtrConvert.unConvertArr<int>(dataArr, false);
            if (PlatformUtil.isWin()) return null;
            Debug.Log($"_________AudioProcess_______ audioProcess_setChordFreArr");
            tFreArrPtr = AudioProcess_Internal.audioProcess_setChordFreArr(audioProcessPtr, arrPtr, length, tPtr, tlength);
            tFreArr = PtrConvert.PtrConvert.convertGenericArr<float,float>(tFreArrPtr, length/2);
            return tFreArr;
        }
        public static void playAllTracks()
        {
            if (!PlatformUtil.isWin())AudioProcess_Internal.audioProcess_playAllTracks(audioProcessPtr);
            Debug.Log($"_________AudioProcess_______ audioProcess_playAllTracks");
        }
        public static void stopAllTracks()
        {
            if (!PlatformUtil.isWin()) AudioProcess_Internal.audioProcess_stopAllTracks(audioProcessPtr);
            Debug.Log($"_________AudioProcess_______ audioProcess_stopAllTracks");
        }
        public static void setTrackSpeed(float speed)
        {
        }
        public static void silentTrack(int trackIndex)
        {
            Debug.Log($"_________AudioProcess_______ audioProcess_silentTrack {trackIndex}");
            if (!PlatformUtil.isWin()) AudioProcess_Internal.audioProcess_silentTrack(audioProcessPtr, trackIndex);
        }
        public static void resumeSilentTrack(int trackIndex)
        {
            Debug.Log($"_________AudioProcess_______ resumeSilentTrack{trackIndex}");
            if (!PlatformUtil.isWin()) AudioProcess_Internal.audioProcess_resumeSilentTrack(audioProcessPtr, trackIndex);
        }
        public static void setTrackStartTime(int trackIndex, float startTime)
        {
            if (!PlatformUtil.isWin()) AudioProcess_Internal.audioProcess_setTrackStartTime(audioProcessPtr , trackIndex, startTime);
        }
        public static void addAudioTrackFileName(string fileName, int duration)
        {
            Debug.Log($"_________AudioProcess_______ addAudioTrackFile duration= {duration} Name = {fileName}");
            IntPtr tempPtr = IntPtr.Zero;
            if (PlatformUtil.isWin()) return;
            // The buffer is released right after the native call returns, so it is valid only
            // during that call.
            tempPtr = Marshal.StringToHGlobalAuto(fileName);
            AudioProcess_Internal.audioProcess_addAudioTrackFileName(audioProcessPtr, duration, tempPtr);
            Marshal.FreeHGlobal(tempPtr);
        }
        public static void clearAllTracks()
        {
            Debug.Log($"_________AudioProcess_______ audioProcess_clearAllTracks");
            if (!PlatformUtil.isWin()) AudioProcess_Internal.audioProcess_clearAllTracks(audioProcessPtr);
        }
        public static void startControl()
        {
        }
        public static void changeChannel(int channelIndex)
        {
        }


        /// <summary>
        /// Unlike enableRecognize, this checks neither the platform nor the handle before
        /// forwarding.
        /// </summary>
        public static void enableES(int flag)
        {
            Debug.Log($"_________AudioProcess_______ enableES {flag}");
            AudioProcess_Internal.audioProcess_enableES(audioProcessPtr, flag);
        }
        /// <summary>
        /// The native flag is set only when a handle exists, but setPlayVolume(-800) runs on every
        /// call whatever the flag; setPlayVolume does its own Windows and handle checks.
        /// </summary>
        public static void enableRecognize(int flag)
        {
            Debug.Log($"_________AudioProcess_______ enableRecognize {flag}");
            if(audioProcessPtr != System.IntPtr.Zero)
                AudioProcess_Internal.audioProcess_enableRecognize(audioProcessPtr, flag);
            setPlayVolume(-800);
               
        }
        public static void enableCal(int flag)
        {
            Debug.Log($"_________AudioProcess_______ audioProcess_enableCal {flag}");
        }
        
        public static void enableTuneCal(int flag)
        {
            Debug.Log($"_________AudioProcess_______ audioProcess_enableTuneCal {flag}");
            AudioProcess_Internal.audioProcess_enableTuneCal(audioProcessPtr, flag);
        }
        public static void enableChordCal(int flag)
        {
            Debug.Log($"_________AudioProcess_______ audioProcess_enableChordCal {flag}");
            AudioProcess_Internal.audioProcess_enableChordCal(audioProcessPtr, flag);
        }
        public static void setTuneType(int type)
        {
            Debug.Log($"_________AudioProcess_______ setTuneType {type}");
            // The int is written into a freshly allocated int-sized unmanaged buffer and passed by
            // pointer, then freed once the call returns; setRecognizeType follows the same
            // pattern.
            IntPtr tempPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
            PtrConvert.PtrConvert.StructureToPtr(type, tempPtr, false);
            AudioProcess_Internal.audioProcess_setTuneType(audioProcessPtr, tempPtr);
            Marshal.FreeHGlobal(tempPtr);
        }
        public static void setRecognizeType(int type)
        {
            Debug.Log($"_________AudioProcess_______ setRecognizeType {type}");
            IntPtr tempPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
            PtrConvert.PtrConvert.StructureToPtr(type, tempPtr, false);
            AudioProcess_Internal.audioProcess_setRecognizeType(audioProcessPtr, tempPtr);
            Marshal.FreeHGlobal(tempPtr);
        }
        public static void resetWriteRecordFile()
        {
            Debug.Log($"_________AudioProcess_______ audioProcess_resetWriteRecordFile ");
            AudioProcess_Internal.audioProcess_resetWriteRecordFile(audioProcessPtr);
        }
        public static void enableRecordVolumeCal(int flag){
            Debug.Log($"_________AudioProcess_______ audioProcess_enableRecordVolumeCal {flag}");
            // Forwards only when a handle exists, so calling before create or after free has no
            // effect.
            if(audioProcessPtr != System.IntPtr.Zero)
            AudioProcess_Internal.audioProcess_enableRecordVolumeCal(audioProcessPtr, flag);
        }
        /// <summary>
        /// Registers on the Android helper only, with no platform or handle check, so it does not
        /// depend on create having run.
        /// </summary>
        public static void setRecordVolumeCallback(RecordVolumeDelegate callback){
            Debug.Log($"_________AudioProcess_______ audioWrap_setRecrodVolumeCallBack ");
            AndroidCallbackHelper.instance.setVolumeCallback(callback);
        }
        public static void setPlayVolume(int level)
        {
            Debug.Log($"_________AudioProcess_______ setPlayVolume = {level}");
            if (PlatformUtil.isWin()) return;
            if(audioProcessPtr != System.IntPtr.Zero)
            AudioProcess_Internal.audioProcess_setAudioPlayVolume(audioProcessPtr, level);
        }
        /// <summary>
        /// Returns 1 on Windows without asking native; elsewhere the level native reports is
        /// returned unchanged.
        /// </summary>
        public static int getPlayVolume()
        {
            int level = 0;
            if (PlatformUtil.isWin()) return 1;
            level = AudioProcess_Internal.audioProcess_getAudioPlayVolume(audioProcessPtr);
            Debug.Log($"_________AudioProcess_______ getPlayVolume = {level}");
            return level;
        }
        public static void setPlayType(int type)
        {
        }
        public static void enableWriteRecordFile(int flag)
        {
            AudioProcess_Internal.audioProcess_enableWriteRecordFile(audioProcessPtr, flag);
        }
        public static int playType()
        {
            return 0;
        }
        public static void debugSamplate(int flag)
        {
        }

        public static void debugFree(int flag)
        {
        }

        /// <summary>
        /// Forwards without a handle check, so create or createDeviceAudioDelayTest should have run
        /// first.
        /// </summary>
        public static void start()
        {
            Debug.Log($"_________AudioProcess_______ audioProcess_start");
            if (PlatformUtil.isWin()) return;
            AudioProcess_Internal.audioProcess_start(audioProcessPtr);
        }

        /// <summary>
        /// Both platform and handle are checked, so pausing before create or after free does
        /// nothing.
        /// </summary>
        public static void pause()
        {        
            if (PlatformUtil.isWin()) return;
            if(audioProcessPtr != System.IntPtr.Zero){
                Debug.Log($"_________AudioProcess_______ audioProcess_pause");
                AudioProcess_Internal.audioProcess_pause(audioProcessPtr);
            }
        }
        /// <summary>
        /// Clearing the handle after release makes every handle-checking method skip native from
        /// then on.
        /// </summary>
        public static void free()
        {
            Debug.Log($"_________AudioProcess_______ audioProcess_free ");
            if (PlatformUtil.isWin()) return;
            AudioProcess_Internal.audioProcess_free(audioProcessPtr);
            audioProcessPtr = System.IntPtr.Zero;
        }
        public static void audioSession_init()
        {
        }
        public static void resetAudioSession()
        {
        }
        public static float audioSession_getSamplate(int type)
        {
            return 0;
        }
        //解析数据
        public static ToneData[] convertToneDataArr(IntPtr ptr, int length)
        {
            // Hands each of the length elements at ptr to convertToneData to build the managed
            // result.
            return PtrConvert.PtrConvert.convertGenericArr<ToneData, Tuner.ToneData>(ptr, length, convertToneData);
        }
        /// <summary>
        /// Reads the native record, then builds both chord arrays with chord_length elements each
        /// via convertGenericArr; the scalar fields are assigned directly.
        /// </summary>
        static ToneData convertToneData(IntPtr ptr)
        {
            Tuner.ToneData tempToneData = PtrConvert.PtrConvert.PtrToStructure<Tuner.ToneData>(ptr);
            return new ToneData()
            {
                fre = tempToneData.fre,
                fre1 = tempToneData.fre1,
                freAmp = tempToneData.freAmp,
                correctFre = tempToneData.correctFre,
                power = tempToneData.power,
                chord_statusArr = PtrConvert.PtrConvert.convertGenericArr<int, int>(tempToneData.chord_statusArr, tempToneData.chord_length),
                chord_freArr = PtrConvert.PtrConvert.convertGenericArr<float, float>(tempToneData.chord_freArr, tempToneData.chord_length),
                chord_status = tempToneData.chord_status,
                chord_length = tempToneData.chord_length,
                chord_validStatus = tempToneData.chord_validStatus
            };
       }
        /// <summary>
        /// The Windows editor and player use the managed millisecond clock, and every other
        /// platform asks native. This tests Application.platform directly rather than going through
        /// PlatformUtil.
        /// </summary>
        public static ulong getTimeStamp()
        {
            ulong time = 0;
            if(UnityEngine.Application.platform == RuntimePlatform.WindowsEditor || UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer)
            { 
                time = UtilTools.currentMillisecond();
            }
            else
            {
                time = AudioProcess_Internal.getTimeStamp();
            }
            return time;
        }
        /// <summary>
        /// Compacts a per-string fret array into (string, fret) pairs, skipping -1 entries.
        /// stringNum &gt; 0 limits how many leading strings are read and must not exceed
        /// fretArr.Length. stringBegin is added to the zero-based index. Example: {-1, 3, 0} with
        /// stringBegin 1 gives {2, 3, 3, 0}.
        /// </summary>
        public static int[] fretArrToDataArr(sbyte[] fretArr, int stringBegin = 1, int stringNum = -1)
        {
            int length = fretArr.Length;
            if (stringNum > 0)
            {
                length = stringNum;
            }
            int count = 0;
            // The first pass counts the kept strings so the result array is sized exactly count *
            // 2.
            for (int i = 0; i < length; i++)
            {
                if (fretArr[i] != -1)
                {
                    count++;
                }
            }
            int[] dataArr = new int[count * 2];
            int j = 0;
            for (int i = 0; i < length; i++)
            {
                int fret = fretArr[i];
                if (fret != -1)
                {
                    dataArr[j * 2] = i + stringBegin;
                    dataArr[j * 2 + 1] = fret;
                    j++;
                }
            }
            return dataArr;
        }
        /// <summary>
        /// Scans (string, fret) pairs and returns true on the first one where y - fret equals the
        /// table offset for that pair's string index and x. In the fixed 4x4 table the diagonal is
        /// 0, and swapping the two indices negates the offset (0 to 1 is 5, 1 to 0 is -5). Example:
        /// pair (0, 2) with x 1 and y 7 gives 7 - 2 = 5, so true. String indices or x outside 0..3
        /// never match, so pairs from fretArrToDataArr line up only with stringBegin 0.
        /// </summary>
        public static bool isInUkuleleArr(int[] dataArr, int x, int y)
        {
            //四根弦只能部分位置是和弦节点
            int dataLength = dataArr.Length / 2;
            bool add = false;
            int i;
            int string_index = 0;
            int fret = 0;
            for (i = 0; i < dataLength; i++)
            {

                string_index = dataArr[i * 2];
                fret = dataArr[i * 2 + 1];
                if (string_index == 0)
                {
                    if ((x == 0))
                    {
                        if (y - fret == 0) add = true;
                    }
                    else if (x == 1)
                    {
                        if (y - fret == 5) add = true;
                    }
                    else if (x == 2)
                    {
                        if (y - fret == 9) add = true;
                    }
                    else if (x == 3)
                    {
                        if (y - fret == 2) add = true;
                    }
                }
                else if (string_index == 1)
                {
                    if ((x == 0))
                    {
                        if (y - fret == -5) add = true;
                    }
                    else if (x == 1)
                    {
                        if (y - fret == 0) add = true;
                    }
                    else if (x == 2)
                    {
                        if (y - fret == 4) add = true;
                    }
                    else if (x == 3)
                    {
                        if (y - fret == -3) add = true;
                    }
                }
                else if (string_index == 2)
                {
                    if ((x == 0))
                    {
                        if (y - fret == -9) add = true;
                    }
                    else if (x == 1)
                    {
                        if (y - fret == -4) add = true;
                    }
                    else if (x == 2)
                    {
                        if (y - fret == 0) add = true;
                    }
                    else if (x == 3)
                    {
                        if (y - fret == -7) add = true;
                    }
                }
                else if (string_index == 3)
                {
                    if ((x == 0))
                    {
                        if (y - fret == -2) add = true;
                    }
                    else if (x == 1)
                    {
                        if (y - fret == 3) add = true;
                    }
                    else if (x == 2)
                    {
                        if (y - fret == 7) add = true;
                    }
                    else if (x == 3)
                    {
                        if (y - fret == 0) add = true;
                    }
                }
                // add is never reset inside the loop, so breaking on the first match keeps the
                // true result.
                if (add) break;
            }
            return add;
        }
        /// <summary>
        /// Builds an unmanaged copy of the managed event for native. Each non-null array is copied
        /// to unmanaged memory, and its pointer and length go into the struct copy. The pointer is
        /// also handed back through the matching ref so the caller can free it. Null arrays leave
        /// the pointer Zero and the length 0 from the default struct. The caller must free the
        /// returned block with FreeHGlobal. On Windows nothing is allocated and Zero is returned.
        /// </summary>
        public static IntPtr unConvertAudioEvent(AudioEvent audioEvent, ref IntPtr sPtr, ref IntPtr tPtr, ref IntPtr rPtr, ref IntPtr ttPtr, ref IntPtr vPtr)
        {
            if (PlatformUtil.isWin()) return IntPtr.Zero; 
            IntPtr soundArrPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(AudioProcess_Internal.AudioEvent)));
            AudioProcess_Internal.AudioEvent audioEventCopy = new AudioProcess_Internal.AudioEvent();
            if (audioEvent.soundArr != null)
            {
                IntPtr soundArrPtrLocal = IntPtr.Zero;
                soundArrPtrLocal = PtrConvert.PtrConvert.unConvertArr<int>(audioEvent.soundArr, false);
                audioEventCopy.soundArr = soundArrPtrLocal;
                audioEventCopy.soundLength = audioEvent.soundArr.Length;
                sPtr = soundArrPtrLocal;
            }
            if (audioEvent._tuneArr != null)
            {
                IntPtr _tuneArrPtrLocal = IntPtr.Zero;
                _tuneArrPtrLocal = PtrConvert.PtrConvert.unConvertArr<byte>(audioEvent._tuneArr, false);
                audioEventCopy._tuneArr = _tuneArrPtrLocal;
                // The string count is stored as a byte, so a tune array longer than 255 entries
                // wraps around.
                audioEventCopy._stringNum = (byte)audioEvent._tuneArr.Length;
                tPtr = _tuneArrPtrLocal;
            }
            if (audioEvent.sfft_referFreArr != null)
            {
                IntPtr sfft_referArrPtrLocal = IntPtr.Zero;
                sfft_referArrPtrLocal = PtrConvert.PtrConvert.unConvertArr<float>(audioEvent.sfft_referFreArr, false);
                audioEventCopy.sfft_referFreArr = sfft_referArrPtrLocal;
                audioEventCopy.sfft_referLength = audioEvent.sfft_referFreArr.Length;
                rPtr = sfft_referArrPtrLocal;
            }
            if (audioEvent.sfft_tieFreArr != null)
            {
                IntPtr sfft_tieArrPtrLocal = IntPtr.Zero;
                sfft_tieArrPtrLocal = PtrConvert.PtrConvert.unConvertArr<float>(audioEvent.sfft_tieFreArr, false);
                audioEventCopy.sfft_tieFreArr = sfft_tieArrPtrLocal;
                audioEventCopy.sfft_tieFreLength = audioEvent.sfft_tieFreArr.Length;
                ttPtr = sfft_tieArrPtrLocal;
            }
            if (audioEvent.sfft_validFreArr != null)
            {
                IntPtr sfft_validArrPtrLocal = IntPtr.Zero;
                sfft_validArrPtrLocal = PtrConvert.PtrConvert.unConvertArr<float>(audioEvent.sfft_validFreArr, false);
                audioEventCopy.sfft_validFreArr = sfft_validArrPtrLocal;
                audioEventCopy.sfft_validFreLength = audioEvent.sfft_validFreArr.Length;
                vPtr = sfft_validArrPtrLocal;
            }
            audioEventCopy.sfftFlag = audioEvent.sfftFlag;
            audioEventCopy.sfft_isFirst = audioEvent.sfft_isFirst;
            audioEventCopy.sfft_isBeforeSame = audioEvent.sfft_isBeforeSame;
            audioEventCopy.sfft_enableDetectEndPoint = audioEvent.sfft_enableDetectEndPoint;
            audioEventCopy.timeStamp = audioEvent.timeStamp;
            audioEventCopy.duration = audioEvent.duration;
            audioEventCopy.beatIndex = audioEvent.beatIndex;
            audioEventCopy._adKey = audioEvent._adKey;
            // Written last so every pointer and length field is already set when the block is
            // filled.
            PtrConvert.PtrConvert.StructureToPtr<AudioProcess_Internal.AudioEvent>(audioEventCopy, soundArrPtr, false);
            return soundArrPtr;
        }
        /// <summary>
        /// True only for two non-null arrays of equal length whose elements match in order. Two
        /// nulls give false, and two empty arrays give true.
        /// </summary>
        public static bool isSameBeatSound(int[] soundArr1, int[] soundArr2)
        {
            if (soundArr1 == null || soundArr2 == null)
            {
                return false;
            }
            int length1 = soundArr1.Length;
            int length2 = soundArr2.Length;
            if (length1 == length2)
            {
                for (int i = 0; i < length1; i++)
                {
                    if (soundArr1[i] != soundArr2[i])
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        public static void create(int ver)
        {

        }
   }
}
