using UnityEngine;

/// <summary>
/// Music notation config.
/// </summary>
public class MusicNotationConfig
{
	/// <summary>
	/// The head measure number.
	/// </summary>
	public static int headMeasureNum = 1;

	/// <summary>
	/// What Space  between the line '-'.
	/// 
	/// 注意:这个值就是基准容器的高度(在UGUI里面逐行的容器是Text,Text这种容器有自己的做行距方法)
	/// </summary>
	public static float spaceHeight = 16;

	/// <summary>
	/// The base width of the note.
	/// </summary>
	public static float baseNoteWidth = 48;

	/// <summary>
	/// The global scale ratio.
	/// </summary>
	public static float globalScale = 0.53f;

	/// <summary>
	/// 将一个图片rect(比如spaceHeight)依据globalScale,进行缩小,以供更具体UI的制作
	/// </summary>
	public static void reScaleRectSize(ref Rect rect){
		rect.width *= MusicNotationConfig.globalScale;
		rect.height *= MusicNotationConfig.globalScale;
	}
		
}
