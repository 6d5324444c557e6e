/*
 * Wraps the native tuning library in a managed call that takes a RecognizeData and returns a
 * ToneData. The wrapper fills a Tuner_Internal.RecognizeData with the sample rate, frame length
 * and a data pointer, and copies it into an unmanaged block. It then frees every block it
 * allocated before returning, so no pointer outlives the call.
 */
namespace Tuner
{
    public class Tuner
    {

        /**
         * 调音
         * data: 兼容 short int float 原始音频数据
         * length:  数据长度
         * sampleRate:  音频采样率
         * 
         * return：返回输入信号的基频
         * 
         * */
        [System.Runtime.InteropServices.DllImport("AudioProcess")]
        public static extern float __audio_tune(System.IntPtr data, int length, float samplate);

        //C语言调用该方法简单，客户端应该只想使用现成的调音服务，因此封装一层即可
        /****
         * 检测信号的主要频率
         *  recData：采样信号的数据
         *  analyData：输出各频率下的调音数据 
         * */
        public static ToneData audio_tune(RecognizeData recData)
        {
            ToneData _toneData;
            _toneData = new ToneData();

            // Unmanaged block sized by the marshalled layout of the internal struct; it receives
            // the record at the copy step and is released before returning.
            System.IntPtr recDatas = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Tuner_Internal.RecognizeData)));

            int arrLen = recData.frameLength;

            System.IntPtr _soundArr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(float)) * arrLen);

            Tuner_Internal.RecognizeData record;
            record = new Tuner_Internal.RecognizeData();

            // The float buffer allocated just above is released here; from now on _soundArr holds
            // the pointer returned by unConvertArr.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(_soundArr);
            //获得处理后的数据（未归一化）
            _soundArr = PtrConvert.PtrConvert.unConvertArr<float>(recData.data, false);

            record.sampleRate = recData.sampleRate;
            record.frameLength = recData.frameLength;
            record.data = _soundArr;

            PtrConvert.PtrConvert.StructureToPtr<Tuner_Internal.RecognizeData>(record, recDatas, false);
            // Both buffers are released here, so the returned ToneData holds no reference to them.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(_soundArr);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(recDatas);
            return _toneData;
        }
    }
}
