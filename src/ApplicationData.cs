/*
 * Holds app-wide settings: the selected instrument, from which its numeric id and display name are
 * derived, plus review and payment flags. It also keeps an audio delay stored in PlayerPrefs,
 * where -1 means no value is saved.
 */
using System;
using UnityEngine;

public class ApplicationData : Singleton<ApplicationData> {
    public enum InstrumentType {
        Piano = 4,
        Guzheng = 5,
        Drum = 6
    };
    public InstrumentType instrumentType = InstrumentType.Piano;

    public bool appleInReview = false;

    public int is_notice = 0;

    public bool is_support_wx_pay;

    public static Action onStartRefreshCall;

    /// <summary>
    /// Returns the enum's explicit value, so Guzheng gives 5.
    /// </summary>
    public int instrumentTypeInt {
        get { return Convert.ToInt32(instrumentType); }
    }

    public string appName {
        get {
            switch (instrumentType) {
                case InstrumentType.Piano:
                    return "钢琴入门App";
                case InstrumentType.Guzheng:
                    return "古筝入门App";
                case InstrumentType.Drum:
                    return "快乐架子鼓";
                // Reached by any value outside the three members.
                default:
                    return "快乐钢琴";
            }
        }
    }

    public float android_audio_delay = -1;

    /// <summary>
    /// The saved delay is read once, when the instance is built.
    /// </summary>
    public ApplicationData() {
        if (PlayerPrefs.HasKey("android_audio_delay_new")) {
            android_audio_delay = PlayerPrefs.GetFloat("android_audio_delay_new");
        } else {
            android_audio_delay = -1;
        }
    }

    /// <summary>
    /// Updates the field and PlayerPrefs together so they stay equal.
    /// </summary>
    public void saveAudioDelayTime( float time ) {
        this.android_audio_delay = time;
        PlayerPrefs.SetFloat("android_audio_delay_new", time);
    }

    public void clearAudioDelayTime() {
        this.android_audio_delay = -1;
        if ( PlayerPrefs.HasKey("android_audio_delay_new") ) {
            PlayerPrefs.DeleteKey("android_audio_delay_new");
        }
    }
}
