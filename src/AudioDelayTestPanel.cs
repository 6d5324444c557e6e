/*
 * Runs a delay calibration on Android before a score opens, then downloads the score and enters
 * the game. Start copies a bundled clip into persistent storage if it is missing and gives its
 * path to the native AudioProcess test. It also hooks the native delay callback and registers
 * volume and headset receivers that switch the prompt and the start button. OnClick starts the
 * test and sets mode 2, which freezes those prompts. When the delay arrives, the result is saved
 * and back runs a second later, while OnBackButtonClick cancels without opening the score.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using AudioProcess;
using SimpleJSON;


public class AudioDelayTestPanel : BasePanel
{
	public Text contentText;
	public GameObject loadingObj;
	public GameObject correctObj;
	public GameObject buttonObj;

	/// <summary>
	/// Keeps the endless spinner rotation so endLoadingAnimation can pause it.
	/// </summary>
	private Tweener _tweener;
	private RectTransform _loadRectTransform;
	private RectTransform _corRectTransform;
	private CanvasGroup _loadCanvasGroup;
	private CanvasGroup _corCanvasGroup;


	/// <summary>
	/// Read once in Start; both volume checks compare against 70% of it.
	/// </summary>
	private int _maxVolume;
	/// <summary>
	/// 0 means volume is high enough and the button is shown, 1 means volume is below 70% of max,
	/// and 2 means the test is running, after which the volume and headset handlers return early.
	/// </summary>
	private int mode;
	private const string delay_text_normal = "为了提高您的使用体验，使用该功能前需要进行声音校准";
	private const string delay_text_headset = "请先取下耳机以便校准声音,您可以在校准完成后重新连接耳机。";
	private const string delay_text_volume = "音量太小，请先把媒体音量调大一些";
	private const string delay_text_ing = "正在校准,请稍等片刻...";
	private const string delay_text_finish = "声音已校准";


	/// <summary>
	/// Filled from parameter[1] and parameter[0] in Start and only read by showGame to download and
	/// open the score.
	/// </summary>
	private JSONNode _jsonNode;
	private string ralvebex_url;
	void Start(){
		// parameter is set through BasePanel.setActiveParameter; without it both values stay null.
		if(parameter!=null){
			ralvebex_url = (string)parameter[0];
			_jsonNode=(JSONNode)parameter[1];
		}
		if (PlatformUtil.isAndroid()){
			string path = Application.persistentDataPath + "/audio3.mp3";
			// The native test takes a file path, so the clip is copied out of streaming assets on
			// the first run and reused afterwards; copyFile starts the test itself once the copy
			// ends.
			if(!File.Exists(path)){
				string sourcePath = Application.streamingAssetsPath + "/audio3.mp3";
				StartCoroutine(copyFile(sourcePath,path));
			}else{
				AudioProcess.AudioProcess.createDeviceAudioDelayTest(path);
			}
		}

		if (AndroidCallbackHelper.instance.delayTimeCallback == null){
			AndroidCallbackHelper.instance.delayTimeCallback = delegate(float fre, float amp)
			{
				AudioProcess.AudioProcess.destroyDeviceAudioDelayTest();
				contentText.text = delay_text_finish;
				endLoadingAnimation();

				// The second callback argument is what gets stored as the device delay.
				Singleton<ApplicationData>.Instance.saveAudioDelayTime(amp);
				// The one-second delay leaves the finish text and check mark on screen before the
				// panel closes.
				Invoke("back",1f);
			};
		}else{
			AndroidCallbackHelper.instance.delayTimeCallback += delegate(float fre, float amp)
			{
				AudioProcess.AudioProcess.destroyDeviceAudioDelayTest();
				contentText.text = delay_text_finish;
				endLoadingAnimation();

				Singleton<ApplicationData>.Instance.saveAudioDelayTime(amp);
				Invoke("back",1f);
			};
		}

		mode = 0;
		_loadRectTransform = loadingObj.transform as RectTransform;
		_corRectTransform = correctObj.transform as RectTransform;
		_loadCanvasGroup = loadingObj.GetComponent<CanvasGroup>();
		_corCanvasGroup = correctObj.GetComponent<CanvasGroup>();
		// Both indicators start transparent and are faded in by the animation methods.
		_loadCanvasGroup.alpha = 0;
		_corCanvasGroup.alpha = 0;

		NativeBridgeHelper.registerVolumeChangeReceiver();
		NativeBridgeHelper.registerHeadsetStatusReceiver();
		int curVol = NativeBridgeHelper.getCurrentVolume();
		_maxVolume = NativeBridgeHelper.getMaxVolume();
		// Example: with a max of 15 the limit is 10.5, so volume 10 blocks the test and 11 allows
		// it.
		if(curVol< _maxVolume*0.7f){//音量小
			buttonObj.SetActive(false);
			contentText.text = delay_text_volume;
			mode = 1;
		}else{
			buttonObj.SetActive(true);
			contentText.text = delay_text_normal;
			mode = 0;
		}

		// Once mode is 2 the test has started and volume changes no longer touch the prompt.
		AndroidCallbackHelper.instance.onVolumeChange = delegate(int volume)
		{
			if(mode == 2)return;
			if(volume< _maxVolume*0.7f){
				contentText.text = delay_text_volume;
				buttonObj.SetActive(false);
				mode = 1;
			}else{
				contentText.text = delay_text_normal;
				buttonObj.SetActive(true);
				mode = 0;
			}
		};

		AndroidCallbackHelper.instance.onHeadStatusCallback = delegate(int status)
		{
			if(mode == 2)return;
			// mode is left unchanged here; on unplug it decides whether the low-volume prompt or
			// the normal prompt returns.
			if(status == 1){//插入耳机
				contentText.text = delay_text_headset;
				buttonObj.SetActive(false);
			}else if(status == 0){//拔出耳机
				if(mode == 1){//如果音量小则保持音量小的提示
					contentText.text = delay_text_volume;
					buttonObj.SetActive(false);
				}else{
					contentText.text = delay_text_normal;
					buttonObj.SetActive(true);
				}
			}
		};
	}


	/// <summary>
	/// Runs after a successful test: it tears down the receivers and the callback, starts the score
	/// download, and closes this panel without animation.
	/// </summary>
	void back(){
		NativeBridgeHelper.unregisterVolumeChangeReceiver();
		NativeBridgeHelper.unregisterHeadsetStatusReceiver();
		_loadCanvasGroup.alpha = 0;
		_corCanvasGroup.alpha = 0;
		AndroidCallbackHelper.instance.delayTimeCallback = null;
		showGame();
		PanelManager.Instance.ClosePanel(UIName.AudioDelayTestPanel);
	}

	/// <summary>
	/// WWW is used because it can read streaming-assets paths that File cannot read on Android; the
	/// bytes are written to des.
	/// </summary>
	IEnumerator copyFile(string src,string des){
		WWW www = new WWW(src);
		yield return www;
		if(!string.IsNullOrEmpty(www.error)){
			Debug.Log("www.error:"+www.error);
		}else{
			FileStream fs = File.Create(des);
			fs.Write(www.bytes, 0, www.bytes.Length);
			fs.Flush();
			fs.Close();
			Debug.Log("move ralvebex to " + des);
		}
		www.Dispose();
		// Reached on both the error and the success path.
		AudioProcess.AudioProcess.createDeviceAudioDelayTest(des);
	}



	/// <summary>
	/// Start button: mode 2 stops the volume and headset handlers from changing the prompt until
	/// the panel closes.
	/// </summary>
	public void OnClick(){
		contentText.text = delay_text_ing;
		buttonObj.SetActive(false);
		AudioProcess.AudioProcess.startDeviceAudioDelayTest();
		startLoadingAnimation();
		mode = 2;
	}

	void startLoadingAnimation()
	{
		_loadCanvasGroup.DOFade(1, 0.5f);
		// Adding -360 degrees over 0.8 s with an endless Restart loop gives one full clockwise
		// turn every 0.8 s.
		_tweener= _loadRectTransform.DORotate(new Vector3 (0, 0, -360), 0.8f, RotateMode.LocalAxisAdd);
		_tweener.SetLoops (-1, LoopType.Restart).SetAutoKill(true);
	}

	void endLoadingAnimation()
	{
		// The rotation stops only after the spinner has faded out, while the check mark fades in
		// over 0.8 s.
		_loadCanvasGroup.DOFade(0, 0.3f).onComplete =delegate () {
			_tweener.Pause();
			_loadRectTransform.DOComplete(false);
		};
		_corCanvasGroup.DOFade(1, 0.8f);

	}

	/// <summary>
	/// Does the same teardown as back and also destroys the native test, but closes with animation
	/// and opens nothing.
	/// </summary>
	public void OnBackButtonClick()
	{
		NativeBridgeHelper.unregisterVolumeChangeReceiver();
		NativeBridgeHelper.unregisterHeadsetStatusReceiver();
		_loadCanvasGroup.alpha = 0;
		_corCanvasGroup.alpha = 0;
		AndroidCallbackHelper.instance.delayTimeCallback = null;
		AudioProcess.AudioProcess.destroyDeviceAudioDelayTest();
		PanelManager.Instance.ClosePanelWidthAnim(UIName.AudioDelayTestPanel);
	}




	/// <summary>
	/// Shows a toast with mode 1 during the download, then enters the game with the stored JSON, or
	/// shows a failure toast.
	/// </summary>
	public void showGame(){
		PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 1);
		FileUtil.downloadRalvebex(ralvebex_url, delegate(APIRequest request, bool success, int code, string path)
			{
				PanelManager.Instance.ClosePanel(UIName.ToastPanel);
				if (success)
				{
					Debug.Log("download ok " + path);
					AIGameEntrance.enterNotation (path, _jsonNode);
				}
				else
				{
					PanelManager.Instance.ShowPanle(UIName.ToastPanel, null, 0, "曲谱下载失败！");
				}
			});
	}

}
