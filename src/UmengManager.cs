/*
 * Keeps its object alive across scene loads and passes app pause, resume and quit on to the Umeng
 * analytics session calls.
 */
using UnityEngine;

public class UmengManager : MonoBehaviour {

	private void Awake() {
		DontDestroyOnLoad(transform.gameObject);
	}

	void OnApplicationPause(bool isPause) {
		if(isPause) {
			Umeng.Analytics.onPause();
		}
		else {
			Umeng.Analytics.onResume();
		}
	}

	void OnApplicationQuit() {
		Umeng.Analytics.onKillProcess();
	}
}
