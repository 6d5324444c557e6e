//根据chord和rhythm计算所用的和弦
using System;
using UnityEngine;
using PtrConvert;
using System.Runtime.InteropServices;

namespace ZenriRen
{
    /// <summary>
    /// Builds managed ChordExcavate objects from native results. Each entry point places its
    /// arguments in unmanaged memory and copies the returned structure and every array it points to
    /// into managed arrays. It then frees what it allocated and the native result.
    /// </summary>
    public class RALVEBEXUtil
    {


		public static ChordExcavate createChordExcavate(string ralvebexPath, int headNum, int trackIndex){
			IntPtr strPtr;
			// headNum and trackIndex reach the native call by address, so each gets its own 4-byte
			// unmanaged buffer, released after conversion.
			IntPtr headNumPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
			IntPtr trackIndexPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
			// The path is passed as a null-terminated ANSI copy in unmanaged memory.
			strPtr = Marshal.StringToHGlobalAnsi(ralvebexPath);
			PtrConvert.PtrConvert.StructureToPtr(headNum,headNumPtr,false);
			PtrConvert.PtrConvert.StructureToPtr(trackIndex,trackIndexPtr,false);

			IntPtr chordExcavatePtr = RALVEBEXUtil_Internal.createChordExcavate(strPtr,headNumPtr,trackIndexPtr);

			// The native result is copied and converted before freeChordExcavate is called below,
			// so every pointer in it is read while the result still exists.
			RALVEBEXUtil_Internal.ChordExcavate_Internal chordExcavateInternal = PtrConvert.PtrConvert.PtrToStructure<RALVEBEXUtil_Internal.ChordExcavate_Internal>(chordExcavatePtr);

			ChordExcavate chordExcavate = convertChordExcavate(chordExcavateInternal);

			Marshal.FreeHGlobal(strPtr);
			Marshal.FreeHGlobal(headNumPtr);
			Marshal.FreeHGlobal(trackIndexPtr);
			RALVEBEXUtil_Internal.freeChordExcavate(chordExcavatePtr);
			return chordExcavate;		
		}

		/// <summary>
		/// Works like createChordExcavate but starts from an existing render handle. msRenderPtr is
		/// not freed here; only trackIndexPtr and the native result are released.
		/// </summary>
		public static ChordExcavate createChordExcavate1(IntPtr msRenderPtr, int trackIndex){
			IntPtr trackIndexPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
			PtrConvert.PtrConvert.StructureToPtr(trackIndex,trackIndexPtr,false);

			IntPtr chordExcavatePtr = RALVEBEXUtil_Internal.createChordExcavate1(msRenderPtr,trackIndexPtr);

			RALVEBEXUtil_Internal.ChordExcavate_Internal chordExcavateInternal = PtrConvert.PtrConvert.PtrToStructure<RALVEBEXUtil_Internal.ChordExcavate_Internal>(chordExcavatePtr);

			ChordExcavate chordExcavate = convertChordExcavate(chordExcavateInternal);

			Marshal.FreeHGlobal(trackIndexPtr);
			RALVEBEXUtil_Internal.freeChordExcavate(chordExcavatePtr);
			return chordExcavate;		
		}

		/// <summary>
		/// The struct holds no per-row lengths, so every row of the four chord tables and tuneArr
		/// is read with stringNum elements. Example: stringNum 6 and length1 3 give three fret rows
		/// and three finger rows of six ints each. A length of 0 gives empty arrays and skips the
		/// loops.
		/// </summary>
		private static ChordExcavate convertChordExcavate(RALVEBEXUtil_Internal.ChordExcavate_Internal chordExcavateInternal){
			ChordExcavate chordExcavate = new ChordExcavate();
			int stringNum = chordExcavateInternal.stringNum;

			//==============chordArr=====================
			int length1 = chordExcavateInternal.length1;
			int[][] fretArrArr1 = new int[length1][];
			int[][] fingerArrArr1 = new int[length1][];
			string[] nameArr1 = new string[length1];
			for (int i =0;i<length1;i++){
				// The table is an array of row pointers; row i's pointer is read at byte offset i
				// times the pointer size.
				IntPtr ptr = PtrConvert.PtrConvert.PtrToStructure<IntPtr>(PtrConvert.PtrConvert.Add(chordExcavateInternal.fretArrArr1,i * Marshal.SizeOf(typeof(IntPtr))));
				fretArrArr1[i] = PtrConvert.PtrConvert.convertGenericArr<int,int>(ptr,stringNum,null);
			}
			for (int i =0;i<length1;i++){
				IntPtr ptr = PtrConvert.PtrConvert.PtrToStructure<IntPtr>(PtrConvert.PtrConvert.Add(chordExcavateInternal.fingerArrArr1,i * Marshal.SizeOf(typeof(IntPtr))));		
				fingerArrArr1[i] = PtrConvert.PtrConvert.convertGenericArr<int,int>(ptr,stringNum,null);
			}
			// nameArr1 holds length1 string pointers, each converted to a managed string below.
			IntPtr[] nameTmpPtrArr1 = PtrConvert.PtrConvert.convertGenericArr<IntPtr,IntPtr>(chordExcavateInternal.nameArr1,length1,null);
			for(int i=0;i<length1;i++){
				nameArr1[i] = PtrConvert.PtrConvert.convertString(nameTmpPtrArr1[i]); 
			}
			//=============================================


			//==============chordArr=====================
			int length2 = chordExcavateInternal.length2;
			int[][] fretArrArr2 = new int[length2][];
			int[][] fingerArrArr2 = new int[length2][];
			string[] nameArr2 = new string[length2];
			// Second chord table, read the same way as the first but counted by length2.
			for (int i =0;i<length2;i++){
				IntPtr ptr = PtrConvert.PtrConvert.PtrToStructure<IntPtr>(PtrConvert.PtrConvert.Add(chordExcavateInternal.fretArrArr2,i * Marshal.SizeOf(typeof(IntPtr))));
				fretArrArr2[i] = PtrConvert.PtrConvert.convertGenericArr<int,int>(ptr,stringNum,null);
			}
			for (int i =0;i<length2;i++){
				IntPtr ptr = PtrConvert.PtrConvert.PtrToStructure<IntPtr>(PtrConvert.PtrConvert.Add(chordExcavateInternal.fingerArrArr2,i * Marshal.SizeOf(typeof(IntPtr))));		
				fingerArrArr2[i] = PtrConvert.PtrConvert.convertGenericArr<int,int>(ptr,stringNum,null);
			}
			IntPtr[] nameTmpPtrArr2 = PtrConvert.PtrConvert.convertGenericArr<IntPtr,IntPtr>(chordExcavateInternal.nameArr2,length2,null);
			for(int i=0;i<length2;i++){
				nameArr2[i] = PtrConvert.PtrConvert.convertString(nameTmpPtrArr2[i]); 
			}
			//=============================================
			//=============strm rhythm==========================
			int strumRhythmLen = chordExcavateInternal.strumRhythmLen;
			// strumRhythmLen gives the number of ints read from strumRhythmIndexArr.
			int[] strumRhythmArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(chordExcavateInternal.strumRhythmIndexArr,strumRhythmLen,null);
			//=============================================
			chordExcavate.fretArrArr1 = fretArrArr1;
			chordExcavate.fingerArrArr1 = fingerArrArr1;
			chordExcavate.nameArr1 = nameArr1;
			chordExcavate.length1 = length1;

			chordExcavate.fretArrArr2 = fretArrArr2;
			chordExcavate.fingerArrArr2 = fingerArrArr2;
			chordExcavate.nameArr2 = nameArr2;
			chordExcavate.length2 = length2;
			chordExcavate.strumRhythmIndexArr = strumRhythmArr;
			chordExcavate.strumRhythmLen = strumRhythmLen;
			chordExcavate.minTime = chordExcavateInternal.minTime;
			chordExcavate.avgTime = chordExcavateInternal.avgTime;
			// Read as stringNum single bytes, the same count used for the chord rows.
			chordExcavate.tuneArr = PtrConvert.PtrConvert.convertGenericArr<byte,byte>(chordExcavateInternal.tuneArr,stringNum,null);
			chordExcavate.capo = chordExcavateInternal.capo;
			chordExcavate.stringNum = stringNum;
			return chordExcavate;
		}
    }    
}
