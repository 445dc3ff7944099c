using UnityEngine;

public class ButtonEvent : MonoBehaviour {

	public Events.ButtonEvents buttonEvent;

	// Use this for initialization
	void Start () {
	
	}

	void OnDestroy(){

	}

	void OnClick(){
		// The enum value doubles as the MessageKit event id, so enum values must match the ids
		// observers register, e.g. 0 and 1 in Test.
		MessageKit.post((int)buttonEvent);
	}
}
