using System.Runtime.InteropServices;
using System;
using UnityEngine;
using MyDll;

namespace OpaqueAudioSFFT
{
	public class AudioSFFT
	{
        private static IntPtr audioSFFTPtr = IntPtr.Zero;
        public AudioSFFT() {}
        public static void create(){}

        private static float[] baseFreArr = new float[]{82.4f, 87.3f, 92.5f ,98f ,103.8f, 110f, 116.5f, 123.5f, 130.8f ,138.6f, 
                146.8f, 155.6f, 164.8f, 174.6f, 185f ,196f, 207.7f, 220f, 233.1f, 246.9f,  261.6f ,277.2f, 293.7f, 311.1f, 329.6f, 
                349.2f, 370f, 392f, 415.3f, 440f, 466.2f, 493.9f, 523.3f, 554.4f, 587.3f, 622.3f, 659.3f, 698.5f, 740f, 784f, 830.6f, 
                880f, 932.3f, 987.8f, 1046.5f, 1108.7f, 1174.7f, 1244.6f};

        private static float[] guitarBaseFreIndex = new float[]{329.6f, 246.9f, 196f, 146.8f, 110f, 82.4f};
        private static float[] ukuleleBaseFreIndex = new float[]{440f, 329.6f, 261.6f, 392f};

        /// <summary>
        /// pitch 녹음용 드럼 주파수 반환
        /// </summary>
        public static float testDrumFre(int pitch)
        {
		    switch (pitch) {
		    case 43: return 100f;
			case 45: return 200f;
			case 47: return 300f;
			default: return 100f;
            }
        }

        /// <summary>
        /// pitch 배열 주파수 배열로 치환
		/// soundArr로 소리를 내면 가이드가 될 수 있는 음들
        /// </summary>
        public static float[] convertPitchArrToFreArr(int[] pitchArr){
			int length = pitchArr.Length;
			float[] freArr = new float[length];
			for(int i = 0; i < length; i++){
				float fre = PitchUtil.getFreNew(pitchArr[i]);
				freArr [i] = fre;
			}

			//정렬 후 인접 값중 어느정도 차이난 값 같은 음인 경우가 있다면 제거
			System.Collections.Generic.List<float> freList 
                = new System.Collections.Generic.List<float> (freArr);
			freList.Sort ();
			var delList = new System.Collections.Generic.List<float> ();
			//loop문 안에서 List를 삭제하는것은 불가하다 index 날아갈 수 있음ㅠㅠ
			for (int i = 1; i < length; i++) {
				float currFre = freList [i];
				for (int k = 0; k < i; k++) {
					float tmpFre = freList [k];
					if (Math.Abs (currFre - tmpFre) < 1) {
						//같은 주파수인 경우
						delList.Add(currFre);
						break;
					}
					if (Math.Abs (currFre / tmpFre - 2) < 0.01 || Math.Abs (currFre / tmpFre - 4) < 0.01) {
						//배음인 경우 원래 음과 연관이 있으므로 추가
						delList.Add (currFre);
						break;
					}
				}
			}
			for (int i = 0; i < delList.Count; i++) {
				freList.Remove (delList[i]);
			}

			freArr = freList.ToArray ();
			return freArr;
		}

		/// <summary>
		/// 소리배열 주파수 배열로 치환
		/// </summary>
		/// <param name="soundArr">현제 소리 string배열</param>
		public static float[] convertSoundArrToFreArr(byte[] tuneArr, int[] soundArr, int capo = 0){
			float[] freArr;

			int strNum = soundArr.Length / 2;
			freArr = new float[strNum];
			for(int i = 0; i < strNum; i++){
				//tuneArr은 0부터 시작하지만 soundStr은 1부터 시작
				int strIndex = soundArr [i * 2] - 1;
				int fretIndex = soundArr [i * 2 + 1];
				int pitch = tuneArr [strIndex] + fretIndex + capo;
				float fre = PitchUtil.getFreNew (pitch);
				freArr [i] = fre;
			}

			//정렬 후 인접 값중 어느정도 차이난 값 같은 음인 경우가 있다면 제거
			System.Collections.Generic.List<float> freList 
                = new System.Collections.Generic.List<float> (freArr);
			freList.Sort ();
			var delList = new System.Collections.Generic.List<float> ();
			//loop문 안에서 List를 삭제하는것은 불가하다 index 날아갈 수 있음ㅠㅠ
			for (int i = 1; i < strNum; i++) {
				float currFre = freList [i];
				for (int k = 0; k < i; k++) {
					float tmpFre = freList [k];
					if (Math.Abs (currFre - tmpFre) < 1) {
						//같은 주파수인 경우
						delList.Add(currFre);
						break;
					}
					if (Math.Abs (currFre / tmpFre - 2) < 0.01 || Math.Abs (currFre / tmpFre - 4) < 0.01) {
						//배음인 경우 원래 음과 연관이 있으므로 추가
						delList.Add (currFre);
						break;
					}
				}
			}
			for (int i = 0; i < delList.Count; i++) {
				freList.Remove (delList[i]);
			}

			freArr = freList.ToArray ();
			return freArr;
		}

		/// <summary>
		/// 악기와 소리로 주파수를 반환
		/// </summary>
		/// <param name="strIndex">악기 현 번호 (0베이스)</param>
		/// <param name="fretIndex">프렛 번호 (0이면 개방현)</param>
		/// <param name="capo">카포</param>
		public static float convertSoundToFre(byte[] tuneArr, int strIndex, 
            int fretIndex, int capo = 0){
			int pitch = tuneArr[strIndex] + fretIndex + capo;
			return PitchUtil.getFreNew (pitch);
		}

        /// <summary>
        /// fre와 값이 같은 주파수 index
        /// </summary>
		private static int findIndexOfArr(float[] arr, float val){
            int length = arr.Length;
            for (int i = 0; i < length; i++) {
				if (arr [i] == val) {
					return i;
				}
			}
			return arr.Length;
        }


        public static void sendReferData(ReferData data) {
            IntPtr r = IntPtr.Zero;
            IntPtr t = IntPtr.Zero;
            IntPtr v = IntPtr.Zero;
            var s = unConvertAudioSFFT(data, ref r, ref t, ref v);

            if (r != IntPtr.Zero) Marshal.FreeHGlobal(r);
            if (t != IntPtr.Zero) Marshal.FreeHGlobal(t);
            if (v != IntPtr.Zero) Marshal.FreeHGlobal(v);

            Marshal.FreeHGlobal(s);
            
        }


        public static IntPtr unConvertAudioSFFT(ReferData referData, 
            ref IntPtr rPtr, ref IntPtr tPtr, ref IntPtr vPtr) {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(AudioSFFT_Internal.ReferData)));
                AudioSFFT_Internal.ReferData _inData = new AudioSFFT_Internal.ReferData();
            if (referData.referFreArr != null)
            {
                IntPtr referFreArrPtr = PtrConvert.PtrConvert.unConvertArr<float>(referData.referFreArr, false);
                _inData.referFreArr = referFreArrPtr;
                _inData.referFreLength = referData.referFreLength;
                rPtr = referFreArrPtr; //Internal 에서 사용할 매개변수에서 해제하기 위해	
            }
            if (referData.tieFreArr != null)
            {
                IntPtr tPtr_ = PtrConvert.PtrConvert.unConvertArr<float>(referData.tieFreArr, false); 
                _inData.tieFreArr = tPtr_;
                _inData.tieFreLength= referData.tieFreLength;
                tPtr = tPtr_; //Internal 에서 사용할 매개변수에서 해제하기 위해	
            }
            if (referData.validFreArr != null)
            {
                IntPtr vPtr_ = PtrConvert.PtrConvert.unConvertArr<float>(referData.validFreArr, false); 
                _inData.validFreArr = vPtr_; 
                _inData.validFreLength = referData.validFreLength; 
                vPtr = vPtr_; //Internal 에서 사용할 매개변수에서 해제하기 위해	
            }

            _inData.timestamp = referData.timestamp; 
            _inData.beatIndex = referData.beatIndex;
            _inData.duration = referData.duration;
            _inData.isBeforeSame = referData.isBeforeSame;
            _inData.enableDetectEndPoint = referData.enableDetectEndPoint;

            PtrConvert.PtrConvert.StructureToPtr<AudioSFFT_Internal.ReferData>(_inData, ptr, false);
            return ptr;
        }

        public static float[] validFreArr(Byte[] tuneArr, int[] soundArr, int stringNum, int capo, float[] sfft_referFreArr, float[] sfft_tieFreArr) {
            
            var freList = new System.Collections.Generic.List<float> ();
            int arrLen = soundArr.Length;
            int strNum = arrLen / 2;
            float[] result;
            if (strNum < 3)  return freList.ToArray ();
            int soundN = 0;
            int[] iSoundStrArr = new int[6]; //6개의 현 공간을 만들어 둔다.
            int[] iSoundFretArr = new int[6];
            for (int i = 0; i < strNum; i++ ) {
                int strIndex = soundArr[i * 2];
                int fretIndex = soundArr[i * 2 + 1];
                if (fretIndex > 0) {
                    iSoundStrArr[soundN] = strIndex;
                    iSoundFretArr[soundN] = fretIndex;
                    soundN++;
                }
            }
            if (soundN <= (stringNum == 4 ? 3 : 5)) {
                for (int i = 0; i < soundN; i++ ) {
                    int strIndex = iSoundStrArr[i];//연주하는 현
                    int fretIndex = iSoundFretArr[i];//연주하는 프렛

                    int searchFretCount = 3; //디폴트 3 프렛(보통 윗 음만 고려하면 되지만 연주하는 음의 상위 음이 없을수 있으므로 어느정도 범위가 필요함
                    
                    for (int j = 0; j < searchFretCount; j++) {
                        if (j == fretIndex) continue;//해당 음 본인
                        float fre = convertSoundToFre(tuneArr, strIndex - 1, j, capo);
                        if ((!_freInArr(fre, sfft_referFreArr)) && (!_freInArr(fre, sfft_tieFreArr))) {//이미 있었다면 추가하지 않음
                            freList.Add(fre);
                        }
                    }
                    
                }
            }
            freList.Sort();
            result = freList.ToArray();
            return result;

        }
        
		public static bool _freInArr(float fre, float[] freArr){
			int max = freArr.Length;
			for (int i = 0; i < max; i++) {
				if (Math.Abs (fre - freArr [i]) <= 1  // 1Hz 이하면 오차라 인식한다.
					|| Math.Abs (fre * 2 - freArr [i]) <= 1 //아래 음에 대한 정보가 없는음일 수 있으니깐 ..
					|| Math.Abs (fre - freArr [i] * 2) <= 1) {//위 음에 대한 정보가 없는음일 수 있으니깐 ..
					return true;
				}
			}
			return false;
		}


    }
}
