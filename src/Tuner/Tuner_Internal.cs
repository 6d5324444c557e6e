/*
 * Declares the entry points of the native testTuner library and the struct it reads through a
 * pointer. Each call takes the address of a marshalled RecognizeData, and one overload also takes
 * a frequency array and its length.
 */
namespace Tuner
{
    public class Tuner_Internal
    {

        /****
         * 检测信号的主要频率
         *  RecognizeData：采样信号的数据
         *  analyData：输出各频率下的调音数据 
         * */

        [System.Runtime.InteropServices.DllImport("testTuner")]
        public static extern System.IntPtr audio_tune(System.IntPtr recData);

        /// <summary>
        /// Overload that also takes a pointer to a frequency array and its element count.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("testTuner")]
        public static extern System.IntPtr audio_tune(System.IntPtr recData, System.IntPtr freArr, int length);

        [System.Runtime.InteropServices.DllImport("testTuner")]
        public static extern System.IntPtr fake_audio_tune(System.IntPtr recData);

        /// <summary>
        /// No layout attribute is given, so the marshaller uses sequential order; the field order
        /// and the byte width of _stringNum must match the native struct.
        /// </summary>
        public struct RecognizeData
        {
            public System.IntPtr soundArr;      //在收音机窗口时采样数据
            public int soundLength;     //在收音机窗口实际有效的采样数据长度

            public System.IntPtr data;      //在Set_StaInput_Data后的缩放后的采样数据
            public int frameLength;     //设置进tuner训练的帧数据量
            public float sampleRate;    //采样率

            public System.IntPtr _tuneArr;  //调音结果数组
            public byte _stringNum;     //目标中音频率对应的弦索引
            public int _adKey;  //key = 0,1,2,3,4.分别代表奏了低音、高音调弦，奏了高音、低音调弦，调了低音，调了高音，调合格

        }
    }

}
