/*
 * Base behaviour for a dialog panel with yes, no, small close and big close buttons. Awake hooks
 * each assigned button to a handler. Each handler plays a click sound, may destroy the panel, and
 * then calls an optional delegate so the code that made the panel learns which button was pressed.
 * Flags and a temporary no-close timer decide whether a press destroys the panel. The text setters
 * pass their strings through LocalizationModel as keys. A language-change subscription made in
 * Awake is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelScript : MonoBehaviour
{
	/// <summary>
	/// Each delegate receives the panel itself, so one callback can serve several panels and still
	/// tell which one fired.
	/// </summary>
	public delegate void YesButtonDelegate(PanelScript iPanelScript);
	public delegate void NoButtonDelegate(PanelScript iPanelScript);
	public delegate void CloseButtonDelegate(PanelScript iPanelScript);
	public RectTransform rectTransform;
	public Button yesButton;
	public Button noButton;
	public Button smallCloseButton;
	public Button bigCloseButton;

	public Text title;
	public Text description;

	public Text yesButtonText;
	public Text noButtonText;

	/// <summary>
	/// Read only by AutoResizePanel.
	/// </summary>
	public bool limitPanelHeightToScreen = true;
	public bool playClickSound = true;
	/// <summary>
	/// Governs only the yes and no buttons; the small close button destroys the panel without
	/// checking this flag.
	/// </summary>
	public bool pressButtonDestroyPanel = true;
	/// <summary>
	/// Also decides whether the big close button plays the click sound, so a non-closing press
	/// stays silent.
	/// </summary>
	public bool bigCloseButtonNeedToDestroyPanel = true;

	// unload unused assets after this panel is closed
	public bool unloadAssetOnClose = false;


	/// <summary>
	/// Has an effect only when GameModel.isTestMode is also true.
	/// </summary>
	public bool checkForBadRaycastInTestMode = true;
		
	/// <summary>
	/// Set by SetNotClosableForDuration; while true, no handler destroys the panel, but every
	/// delegate is still called.
	/// </summary>
	bool noCloseTimerOn = false;

	public YesButtonDelegate yesButtonDelegate;
	public NoButtonDelegate noButtonDelegate;
	public CloseButtonDelegate closeButtonDelegate;

	#region Awake/OnDestroy

	// Use this for initialization
	protected virtual void Awake()
	{
		// Falls back to the panel's own transform; the cast throws if that transform is not a
		// RectTransform.
		if (rectTransform == null)
		{
			rectTransform = (RectTransform)transform;
		}

		// Every button is optional, so one prefab layout can leave out any of them.
		if (yesButton != null)
		{
			yesButton.onClick.AddListener(YesButtonHandler);
		}

		if (noButton != null)
		{
			noButton.onClick.AddListener(NoButtonHandler);
		}

		if (smallCloseButton != null)
		{
			smallCloseButton.onClick.AddListener(SmallCloseButtonHandler);
		}

		if (bigCloseButton != null)
		{
			bigCloseButton.onClick.AddListener(BigCloseButtonHandler);
		}

		if (GameModel.isTestMode && checkForBadRaycastInTestMode)
		{
			// Invoke finds the method by name after two seconds, so the string must match
			// CheckForRaycastSoon exactly.
			Invoke("CheckForRaycastSoon", 2f);
		}
		
		// Paired with the removal in OnDestroy, so a destroyed panel is not called on later
		// language changes.
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += UpdateLanguage;
	}

	protected virtual void OnDestroy()
	{
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= UpdateLanguage;

		if (unloadAssetOnClose)
		{
			Resources.UnloadUnusedAssets(); 
		}
	}
	#endregion

	#region check for raycast

	protected virtual void CheckForRaycastSoon()
	{
		TeltaRel.CheckForRaycastOption(gameObject);
	}

	#endregion

	/// <summary>
	/// Empty hook that subclasses override to refresh their texts when the language changes.
	/// </summary>
	public virtual void UpdateLanguage(Language language)
	{

	}

	#region Handlers

	protected virtual void YesButtonHandler()
	{
		if (playClickSound)
		{
			AudioController.instance.PlaySound (SoundEnum.ButtonClick);
		}

		// Unity defers Destroy to the end of the frame, so the delegate below still runs on a live
		// panel.
		if (pressButtonDestroyPanel && noCloseTimerOn == false)
		{
			DestroyPanel();
		}

		if (yesButtonDelegate != null)
		{
			yesButtonDelegate(this);
		}
	}

	protected virtual void NoButtonHandler()
	{
		if (playClickSound)
		{
			AudioController.instance.PlaySound (SoundEnum.ButtonClick);
		}

		if (pressButtonDestroyPanel && noCloseTimerOn == false)
		{
			DestroyPanel();
		}

		if (noButtonDelegate != null)
		{
			noButtonDelegate(this);
		}
	}

	protected virtual void SmallCloseButtonHandler()
	{
		if (playClickSound)
		{
			AudioController.instance.PlaySound(SoundEnum.ButtonClick);
		}
		
		// Unlike the other handlers, the delegate runs before the destroy request.
		if (closeButtonDelegate != null)
		{
			closeButtonDelegate(this);
		}
		
		if (noCloseTimerOn == false)
		{
			DestroyPanel();
		}

	}

	protected virtual void BigCloseButtonHandler()
	{
		if (playClickSound && bigCloseButtonNeedToDestroyPanel)
		{
			AudioController.instance.PlaySound (SoundEnum.ButtonClick);
		}

		// When bigCloseButtonNeedToDestroyPanel is false, the press only notifies the delegate and
		// the panel stays open.
		if (bigCloseButtonNeedToDestroyPanel && noCloseTimerOn == false)
		{
			DestroyPanel();
		}
		
		if (closeButtonDelegate != null)
		{
			closeButtonDelegate(this);
		}


	}

	public virtual void AutoResizePanel()
	{
		if (limitPanelHeightToScreen)
		{
			// Caps height at the HUD's height: with a HUD height of 1080 and a panel height of
			// 1400, sizeDelta becomes (width, 1080); shorter panels are left unchanged.
			float maxHeight = ((RectTransform)Singleton<HUD>.instance.transform).rect.height;
			
			if (rectTransform.rect.height > maxHeight)
			{
				rectTransform.sizeDelta = new Vector2(rectTransform.rect.width, maxHeight);
			}
		}
	}

	#endregion

	#region Strings

	public virtual void SetTitle(string iString)
	{
		if (title == null)
		{
			// An empty string is accepted silently when no title is assigned; a null string would
			// throw on Length here.
			if (iString.Length > 0)
			{
				Debug.LogError(name + "title is null! Go drag it in!");
			}
			return;
		}

		// The argument is treated as a localization key, not as display text.
		title.text = LocalizationModel.GetLocalizedString(iString);
	}

	public virtual void SetDescription(string iDescription)
	{
		if (description == null)
		{
			if (iDescription.Length > 0)
			{
				Debug.LogError(name + "description is null! Go drag it in!");
			}
			return;
		}

		description.text = LocalizationModel.GetLocalizedString(iDescription);
	}

	public virtual void SetYesButtonText(string iString)
	{
		if (yesButtonText != null)
		{
			yesButtonText.text = LocalizationModel.GetLocalizedString(iString);
		}
	}

	public virtual void SetNoButtonText(string iString)
	{
		if (noButtonText != null)
		{
			noButtonText.text = LocalizationModel.GetLocalizedString(iString);
		}
	}

	public virtual void SetTitleAlignCenter()
	{
		// Centers the text and moves it to x = 0 in its parent; title must be assigned, since
		// there is no null check.
		title.alignment = TextAnchor.MiddleCenter;
		Vector3 titleLocalPos = title.gameObject.transform.localPosition;
		titleLocalPos.x = 0;
		title.gameObject.transform.localPosition = titleLocalPos;
	}

	public virtual void SetDescriptionAlignCenter()
	{
		description.alignment = TextAnchor.MiddleCenter;
		Vector3 descriptionLocalPos = description.gameObject.transform.localPosition;
		descriptionLocalPos.x = 0;
		description.gameObject.transform.localPosition = descriptionLocalPos;

	}
	#endregion

	#region Extra UI

	public virtual void ShowSmallCloseButton(bool iShow)
	{
		if (smallCloseButton != null)
		{
			smallCloseButton.gameObject.SetActive(iShow);
		}
	}

	public virtual void HideNoButton()
	{
		// With the no button hidden, the yes button is moved to x = 0 so it sits alone in the
		// middle.
		noButton.gameObject.SetActive(false);
		Vector3 yesButtonLocalPos = yesButton.transform.localPosition;
		yesButtonLocalPos.x = 0;
		yesButton.transform.localPosition = yesButtonLocalPos;
	}

	public virtual void MakePanelNotClosable()
	{
		// This is permanent, unlike the timer; the small close button is hidden because its
		// handler ignores pressButtonDestroyPanel.
		ShowSmallCloseButton(false);
		bigCloseButtonNeedToDestroyPanel = false;
		pressButtonDestroyPanel = false;
	}

	//This is so that small, big close button and the yes/no button won't close this panel 
	public void SetNotClosableForDuration(float seconds)
	{
		noCloseTimerOn = true;
		// Each call schedules its own reset, so with overlapping calls the earliest pending reset
		// clears the flag.
		Invoke("SetCanCloseSoon", seconds);
	}

	void SetCanCloseSoon()
	{
		noCloseTimerOn = false;
	}
	#endregion

	public virtual void DestroyPanel()
	{
		// Destroys the whole GameObject, which later triggers OnDestroy and its unsubscribe and
		// optional asset unload.
		Destroy(this.gameObject);
	}
}
