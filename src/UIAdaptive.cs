/*
 * Sets which axis the CanvasScaler matches by comparing the screen's aspect ratio with the
 * reference one, and records the canvas size this produces.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIAdaptive : MonoBehaviour
{
	public float standard_width = 1334f;//设定参考aspect ratio宽度
	public float standard_height = 750f;//设定参考aspect ratio高度
	[SerializeField]private Vector2 realScaleResolution;//编辑器下显示的真实分辨率
	public Vector2 GetRealScaleResolution(){
		return realScaleResolution;
	}
	void Awake()
	{
		Adaptive ();
	}
	private CanvasScaler canvasScalerTemp;
	public void Adaptive(){
		float width = 0f;
		float height = 0f;
		float adapt = 0f;
		width = ScreenResolution.originalWidth;
		height = ScreenResolution.originalHeight;
		// Falls back to Screen size when ScreenResolution holds no usable value.
		if (width <= 1f || height <= 1f){
			height = Screen.height;
			width = Screen.width;
		}
		float aspect_ratio = standard_width / standard_height;
		float screenAspect_ratio = width / height;
		// Example: a 1024x768 screen (1.33 < 1.78) matches width, giving 1334x1000.5. A 2436x1125
		// screen leaves adapt at 0, matches height and gives about 1624x750.
		if (screenAspect_ratio < aspect_ratio)
		{
			adapt = aspect_ratio / screenAspect_ratio;
		}

		canvasScalerTemp = transform.GetComponent<CanvasScaler>();
		if (adapt == 0)
		{	

			canvasScalerTemp.matchWidthOrHeight = 1;
			realScaleResolution = new Vector2(standard_height * screenAspect_ratio, standard_height);
		}
		else
		{
			canvasScalerTemp.matchWidthOrHeight = 0;
			realScaleResolution = new Vector2(standard_width, standard_width / screenAspect_ratio);
		}
		Debug.Log ("---" + realScaleResolution);
	}
		
	#region 接口   
	/// <summary>
	/// canvasScalerTemp is only set by Adaptive, so this works only after Awake.
	/// </summary>
	public void SetCanvasMatchModel(float f)
	{
		canvasScalerTemp.matchWidthOrHeight = f;
	}

	#endregion
}
