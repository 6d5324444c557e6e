// Own managed twin of AudioSFFT_Internal.ReferData (the strum-check reference of one beat) that AudioSFFT.sendReferData takes.
namespace OpaqueAudioSFFT
{
    public struct ReferData
    {
        public ulong timestamp;
        public int beatIndex;
        public float duration;
        public float[] referFreArr;
        public int referFreLength;
        public float[] tieFreArr;
        public int tieFreLength;
        public float[] validFreArr;
        public int validFreLength;
        public int isBeforeSame;
        public int enableDetectEndPoint;
    }
}
