using UnityEngine;

[AddComponentMenu("Flockers/Frontend/Setup/Show and Hide")]
public class PopupController : MonoBehaviour {
	public enum FromDirection {
		Left,
		Right,
		Top,
		Bottom,
        None

    }
	
	// Designer entry
	public FromDirection directionToAppear = FromDirection.Right;

    public bool startActive = true;
	
	[Range (0f, 4f)]
	public float showSpeed = 0.25f;
	
	[Range (0f, 4f)]
	public float hideSpeed = 0.1f;
	
	public bool destroyAfterHiding = true;
	
	// private members
	Vector3 popupOnPosition;
	Vector3 popupOffPosition;
	
	enum PopupState {
		kPS_Hidden,
		kPS_Hidding,
		kPS_Shown,
		kPS_Showing
	}
	PopupState popupState;

	#region MonoBehavior 
	void Awake () {
	}
	
	void Start() {
		// get the on pos from where the object is
		popupOnPosition = gameObject.transform.localPosition;
		
		// work out the off pos from the screen size
		UpdateOffPosition();
		
		// put the object off screen
		gameObject.transform.localPosition = popupOffPosition;
		
		// it's hidden but not hidding
		popupState = PopupState.kPS_Hidden;

        // if we should show from the start do it
        if (startActive)
        {
            Show();
        }
	}
	#endregion
	
    #region Methods
	/// <summary>
	/// Off position is one full screen width or height away, scaled to NGUI units. Example: 1280 px
	/// wide with adjustment 0.5 from Right gives x + 640.
	/// </summary>
	void UpdateOffPosition()  {
        // work out the adjustment to apply
        float fAdjustment = UIRoot.GetPixelSizeAdjustment(gameObject);
        Log.DebugOut("UpdateOffPosition - fAdjustment (" + fAdjustment.ToString() + ")");

        // workout where we're coming from
		popupOffPosition = popupOnPosition;
        Log.DebugOut("Current Position" + popupOffPosition.ToString());
		float xAmount = 0.0f;
		float yAmount = 0.0f;

		switch(directionToAppear) {
			case FromDirection.Left:
				xAmount = 0 - Screen.width;
                Log.DebugOut("UpdateOffPosition - Left - (" + xAmount.ToString() + ")");
				break;
			case FromDirection.Right:
				xAmount = Screen.width;
                Log.DebugOut("UpdateOffPosition - Right - (" + xAmount.ToString() + ")");
				break;
			case FromDirection.Top:
				yAmount = Screen.height;
                Log.DebugOut("UpdateOffPosition - Top - (" + yAmount.ToString() + ")");
				break;
			case FromDirection.Bottom:
				yAmount = 0 - Screen.height;
                Log.DebugOut("UpdateOffPosition - Bottom - (" + yAmount.ToString() + ")");
				break;
            default:
                break;
		}

	    popupOffPosition.x += xAmount * fAdjustment;
	    popupOffPosition.y += yAmount * fAdjustment;
        Log.DebugOut("Off Position" + popupOffPosition.ToString());
	}
	
	public void Show() {
		Log.DebugOut("Show");
		
		// Show is ignored unless fully hidden, and Hide unless fully shown, so a call made
		// mid-tween is dropped.
		if(popupState == PopupState.kPS_Hidden) {
			Log.DebugOut("Started show");
			// show - tween it
			TweenPosition tween = TweenPosition.Begin(gameObject, showSpeed, popupOnPosition);
			tween.SetOnFinished(OnTweenFinished);
			
			// be sure the game object is active
			gameObject.SetActive (true);
			
			popupState = PopupState.kPS_Showing;
		}
	}
	
	public void Hide() {
		Log.DebugOut("Hide");
		
		if(popupState == PopupState.kPS_Shown) {
			Log.DebugOut("Started Hide");
			// hide - tween it
			TweenPosition tween = TweenPosition.Begin(gameObject, hideSpeed, popupOffPosition);
			tween.SetOnFinished(OnTweenFinished);
			
			popupState = PopupState.kPS_Hidding;
		}
	}
	
	public void OnTweenFinished() {
		Log.DebugOut("OnTweenFinished");
        // Removes the finished tween component so the next Begin creates a fresh one.
        DestroyObject(UITweener.current, 0); // friend bug suggested this fix
		
		if(popupState == PopupState.kPS_Showing) {
			popupState = PopupState.kPS_Shown;
			Log.DebugOut("OnTweenFinished - Shown");
		} else { // then we're hidding
			
			Log.DebugOut("OnTweenFinished - hiding");
			if(destroyAfterHiding) {
				Log.DebugOut("OnTweenFinished - destroyed");
				// handover to mananger to clean up
                DestroyObject(gameObject, 0); // friend bug suggested this fix
			} else {
				popupState = PopupState.kPS_Hidden;
				gameObject.SetActive(false);
				Log.DebugOut("OnTweenFinished - hidden");
			}

		}
	}
    #endregion
}
