/*
 * A generic dialog set up from the panel's parameter array. Five entries give title, content,
 * Cancel label, OK label and callback; four entries give title, content, OK label and callback,
 * with Cancel hidden and OK centred. Both buttons close the panel, then call the callback with 0
 * for Cancel or 1 for OK.
 */
using UnityEngine;
using UnityEngine.UI;


public class DialogPanel : BasePanel
{
	public Text titleText;
	public Text contentText;
	public Button cancelbButton;
	public Button okButton;

	public delegate void OnDialogCallback(int index);


	public OnDialogCallback onDialogCallback;

	// The OK button's place beside Cancel, put back when a two-button dialog follows a one-button one.
	private float okButtonX;

	/// <summary>
	/// Runs before LoadData ever moves the button, so the stored position is the two-button layout.
	/// </summary>
	void Awake()
	{
		okButtonX = okButton.gameObject.getPosition().x;
	}

	// Use this for initialization
	void Start()
	{
		LoadData();
	}

	/// <summary>
	/// LoadData runs on Start and on every OnEnable, so the panel is set up again each time it is
	/// activated.
	/// </summary>
	void OnEnable()
	{
		LoadData();
	}

	public void LoadData()
    {
		if (parameter != null)
		{
			Debug.Log(parameter.Length);
			var cancelbText = cancelbButton.gameObject.GetComponentInChildren<Text>(true);
			var okbText = okButton.gameObject.GetComponentInChildren<Text>();
			switch (parameter.Length)
			{
				case 5:
					titleText.text = (string)parameter[0];
					contentText.text = (string)parameter[1];
                    cancelbText.text = (string)parameter[2];
                    okbText.text = (string)parameter[3];
					okButton.gameObject.setPositionX(okButtonX);
					cancelbButton.gameObject.SetActive(true);
					onDialogCallback = (OnDialogCallback)parameter[4];
					break;
				case 4:
					titleText.text = (string)parameter[0];
					contentText.text = (string)parameter[1];
					okbText.text = (string)parameter[2];
					okButton.gameObject.setPositionX(0);
					cancelbButton.gameObject.SetActive(false);
					onDialogCallback = (OnDialogCallback)parameter[3];
					break;
				// Any other length leaves the texts, layout and callback from the last setup.
				default:
					break;
			}

			// Listeners are removed before new ones are added, so repeated setup doesn't stack
			// handlers.
			cancelbButton.onClick.RemoveAllListeners();
			cancelbButton.onClick.AddListener(() =>
			{
				PanelManager.Instance.ClosePanel(UIName.DialogPanel);
				onDialogCallback(0);
			});

			okButton.onClick.RemoveAllListeners();
			okButton.onClick.AddListener(() =>
			{
				PanelManager.Instance.ClosePanel(UIName.DialogPanel);
				onDialogCallback(1);
			});
		}
	}
}
