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
		// observers register, e.g. NewGame and FloodFill in Test.
		MessageKit.post((int)buttonEvent);
	}
}
