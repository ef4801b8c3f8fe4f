/*
 * Shows one shared modal dialog that persists across scenes. Callers pass a ModalPanelDetails with
 * the question, the confirm and cancel callbacks and an optional sprite. When the panel opens,
 * PopUpModalPanel sizes the dialog rectangles by whether any button and any image is present, then
 * wires each button that has a callback. Callers close it through modalPanelController.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ModalPanelDisplay : MonoBehaviour 
{
	/// <summary>
	/// Set by the first instance to wake. Later copies destroy their own GameObject, so the first
	/// instance's controller and references stay in use.
	/// </summary>
	public static ModalPanelDisplay singleton;

	public Animator modalPanelAnimator;
	public CanvasGroup modalPanelCanvasGroup;

	public Text panelSizeFitterText;
	public Text questionText;
	public Button confirmButton;
	public Button cancelButton;

	public RectTransform panelSizeFitterTextRect;
	public RectTransform modelDialoguePanelRect;
	public RectTransform questionBackgroundRect;
	public RectTransform imageRect;
	public RectTransform questionTextRect;

	PanelController _modalPanelController;
	UISFXManager _myUISFXManager;
	LanguageManager _myLanguageManager;

	const float QUESTION_BACKGROUND_OFFSET = 30f;
	const float QUESTION_TEXT_OFFSET = 120f;
	const float BUTTON_PANEL_HEIGHT = 150f;
	const float BUTTON_PANEL_OFFSET = 20f;


	//Gets
	public PanelController modalPanelController
	{
		get
		{ 
			return _modalPanelController;
		}
	}


	void Awake () 
	{
		if (singleton == null) 
		{
			singleton = this;

			DontDestroyOnLoad (gameObject);

			// Called only for the instance that becomes the singleton, so a destroyed duplicate
			// never builds a controller.
			Init ();
		}
		else if (singleton != this) 
		{
			Destroy (gameObject);
		}
	}

	void Start()
	{
		_myUISFXManager = UISFXManager.singleton;
		_myLanguageManager = LanguageManager.singleton;

		// Fonts are taken once in Start, so a language change afterwards does not update them
		// here.
		panelSizeFitterText.font = _myLanguageManager.currentFont;
		questionText.font = _myLanguageManager.currentFont;
	}

	void Init()
	{
		_modalPanelController = new PanelController (modalPanelAnimator, modalPanelCanvasGroup);
	}

	//This function is called from other scripts
	public void PopUpModalPanel(ModalPanelDetails details)
	{
		//Only takes effect if the panel could be opened
		if (_modalPanelController.OpenPanel ()) 
		{
			//Disable buttons
			confirmButton.gameObject.SetActive (false);
			// Both buttons start hidden, and each reappears below only if its callback is set. If
			// OpenPanel fails, for example while already showing, the request is dropped rather
			// than queued.
			cancelButton.gameObject.SetActive (false);

			//Display question
			panelSizeFitterText.text = details.question;
			questionText.text = details.question;

			//Adjust offset values of panel size fitter
			if (details.sprite != null) 
			{
				// With an image, the fitter text's left edge moves right by the image width so its
				// wrapping matches the question text's narrower area.
				panelSizeFitterTextRect.offsetMin = new Vector2 (details.spriteSize.x, 0f);
			} 
			else 
			{
				panelSizeFitterTextRect.offsetMin = Vector2.zero;
			}

			// The vertical position resets to 0 on each pop-up so text placement does not carry
			// over from the previous one.
			panelSizeFitterTextRect.anchoredPosition = new Vector2 (panelSizeFitterTextRect.anchoredPosition.x, 0f);


			//Adjust offset values of question background
			if (details.confirmAction != null || details.cancelAction != null) 
			{
				// With any button, the dialog extends 290 below its anchor (150 + 20 + 120) and
				// the question background starts 170 up, above the button row. Without buttons,
				// the dialog extends 150 (30 + 120) and the background starts 30 up.
				modelDialoguePanelRect.offsetMin = new Vector2 (-150f, -(BUTTON_PANEL_HEIGHT + BUTTON_PANEL_OFFSET + QUESTION_TEXT_OFFSET));
				questionBackgroundRect.offsetMin = new Vector2 (QUESTION_BACKGROUND_OFFSET, BUTTON_PANEL_HEIGHT + BUTTON_PANEL_OFFSET);
			} 
			else 
			{
				modelDialoguePanelRect.offsetMin = new Vector2 (-150f, -(QUESTION_BACKGROUND_OFFSET + QUESTION_TEXT_OFFSET));
				questionBackgroundRect.offsetMin = new Vector2 (QUESTION_BACKGROUND_OFFSET, QUESTION_BACKGROUND_OFFSET);
			}


			//Adjust offset values of image, question background and question text
			if (details.sprite != null) 
			{
				// An image widens the dialog leftward by its width. For example, a 100-wide sprite
				// changes x from -150 to -250, and the question text's left offset becomes 120 +
				// 100 = 220.
				modelDialoguePanelRect.offsetMin = new Vector2 (modelDialoguePanelRect.offsetMin.x - details.spriteSize.x, modelDialoguePanelRect.offsetMin.y);

				imageRect.gameObject.SetActive (true);
				imageRect.sizeDelta = details.spriteSize;
				imageRect.GetComponent<Image> ().sprite = details.sprite;					

				questionTextRect.offsetMin = new Vector2 (QUESTION_TEXT_OFFSET + details.spriteSize.x, QUESTION_TEXT_OFFSET);
			}
			else 
			{
				imageRect.gameObject.SetActive (false);

				questionTextRect.offsetMin = new Vector2 (QUESTION_TEXT_OFFSET, QUESTION_TEXT_OFFSET);
			}

			questionTextRect.anchoredPosition = new Vector2 (questionTextRect.anchoredPosition.x, 0f);


			//Set buttons
			if (details.confirmAction != null) 
			{
				confirmButton.gameObject.SetActive (true);

				// RemoveAllListeners clears callbacks added at runtime by earlier pop-ups, so only
				// this pop-up's action runs. The click sound is added after the action.
				confirmButton.onClick.RemoveAllListeners ();
				confirmButton.onClick.AddListener (details.confirmAction);
				confirmButton.onClick.AddListener (ButtonClickSound);
			}

			if (details.cancelAction != null) 
			{
				cancelButton.gameObject.SetActive (true);

				cancelButton.onClick.RemoveAllListeners ();
				cancelButton.onClick.AddListener (details.cancelAction);
				cancelButton.onClick.AddListener (ButtonClickSound);
			}
		}
	}

	void ButtonClickSound()
	{
		_myUISFXManager.AButtonIsClicked ();
	}
}
