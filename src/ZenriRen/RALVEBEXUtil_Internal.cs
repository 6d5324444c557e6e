/*
 * Declares the native chord-extraction entry points and the sequential struct they return.
 * RALVEBEXUtil copies that struct with PtrToStructure, converts it, and then releases it with
 * freeChordExcavate.
 */
using System;
using System.Runtime.InteropServices;
namespace ZenriRen
{
	 public class RALVEBEXUtil_Internal
      {
          private const string PluginName="bgtandroid";

		/// <summary>
		/// Field order and types must match the native result exactly; adding or reordering a field
		/// shifts every later offset.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
        public struct ChordExcavate_Internal{
			//attr
			public IntPtr fretArrArr1;        
  			public IntPtr fingerArrArr1;  
			public IntPtr nameArr1;  
			/// <summary>
			/// Counts the rows of fretArrArr1, fingerArrArr1 and nameArr1 alike.
			/// </summary>
			public int length1;
			public IntPtr fretArrArr2;        
  			public IntPtr fingerArrArr2;  
			public IntPtr nameArr2;  
			public int length2;          
			//strm rhythm
  			public IntPtr strumRhythmIndexArr;    
  			public int strumRhythmLen;         
			//time
  			public float minTime;
  			public float avgTime;    
			//other
  			public IntPtr tuneArr;    
  			public int capo;          
  			/// <summary>
  			/// Also the width of every chord row and the number of bytes in tuneArr.
  			/// </summary>
  			public int stringNum;        
		}



		[DllImport(PluginName, EntryPoint = "createChordExcavate")]
  		public static extern IntPtr createChordExcavate(IntPtr name,IntPtr headNum,IntPtr indexPtr);
		/// <summary>
		/// Takes an existing render handle instead of a file path and head number.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "createChordExcavate1")]
  		public static extern IntPtr createChordExcavate1(IntPtr msRenderPtr,IntPtr indexPtr);
		[DllImport(PluginName, EntryPoint = "freeChordExcavate")]
  		public static extern void freeChordExcavate(IntPtr chordExcavatePtr);
		[DllImport(PluginName, EntryPoint = "debugChordExcavate")]
  		public static extern void debugChordExcavate(IntPtr chordExcavatePtr);




	}
}
