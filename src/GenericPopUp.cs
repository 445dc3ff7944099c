/*
 * Shows one modal pop-up at a time from settings posted on the ShowGenericPopUp message, and
 * stacks any request that arrives while it is already visible. Awake registers the three observers
 * and records root's resting position. Start hides the object, but the observers stay registered
 * while it is inactive. Each button message runs its stored callback once, clears it, then closes.
 * Closing hides the object and pops the next pending settings, so queued pop-ups show newest
 * first.
 */
using UnityEngine;
using System.Collections;
using Prime31.ZestKit;
using System.Collections.Generic;


public class GenericPopUp : MonoBehaviour 
{
    public TMPro.TextMeshPro titleText;
	public TMPro.TextMeshPro messageText;
	
    public GameObject root;
    public GameObject twoButtonPosForButton1;
    public GameObject button1;
    public GameObject button2;

    public TMPro.TextMeshPro button1Text;
	public TMPro.TextMeshPro button2Text;

	private Vector3 mOriginalPos;
	
    public delegate void ButtonClick();
    public ButtonClick buttonClick;
    public ButtonClick buttonClick2;

    /// <summary>
    /// Settings that arrived while a pop-up was open. ClosePopUp pops one per close, so the last
    /// one pushed is shown next.
    /// </summary>
    Stack<GenericPopUpSettings> mStack = new Stack<GenericPopUpSettings>();

    /// <summary>
    /// Everything one pop-up needs: its texts, the callbacks for each button, and whether the
    /// second button is shown. Both button labels default to "OK".
    /// </summary>
    public class GenericPopUpSettings
    {
        public string title;
        public string message;
        public string button1Text = "OK";
        public string button2Text = "OK";
        public ButtonClick buttonClick;
        public ButtonClick button2Click;
        public bool mTwoButton;
    }

    void Awake()
    {
        GameUtils.Assert(titleText, "assert failed");
        GameUtils.Assert(messageText, "assert failed");
        GameUtils.Assert(root, "assert failed");

        MessageKit<GenericPopUpSettings>.addObserver(Events.UIEvents.ShowGenericPopUp, OnShowGenericPopUp);
        MessageKit.addObserver((int)Events.ButtonEvents.GenericPopUpButton1, OnGenericPopUpButton1);
        MessageKit.addObserver((int)Events.ButtonEvents.GenericPopUpButton2, OnGenericPopUpButton2);
        mOriginalPos = root.transform.localPosition;
    }

    void Start()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        MessageKit<GenericPopUpSettings>.removeObserver(Events.UIEvents.ShowGenericPopUp, OnShowGenericPopUp);
        MessageKit.removeObserver((int)Events.ButtonEvents.GenericPopUpButton1, OnGenericPopUpButton1);
        MessageKit.removeObserver((int)Events.ButtonEvents.GenericPopUpButton2, OnGenericPopUpButton2);
    }

    void OnShowGenericPopUp(GenericPopUpSettings settings)
    {
        // Being active means a pop-up is on screen, so the request waits in the stack instead of
        // replacing it.
        if (gameObject.activeInHierarchy)
        {
            mStack.Push(settings);
        }
        else
        {
            gameObject.SetActive(true);
            buttonClick = settings.buttonClick;
            titleText.text = settings.title;

            messageText.text = settings.message;
            root.transform.localPosition = mOriginalPos;
            // Starts squashed to 0.2 width and springs back to full size over half a second with
            // an elastic ease.
            root.transform.localScale = new Vector3(0.2f, 1, 1);

            root.transform.ZKlocalScaleTo(Vector3.one, 0.5f).setEaseType(EaseType.ElasticOut).start();

            button1Text.text = settings.button1Text;
            button2Text.text = settings.button2Text;

            if (settings.mTwoButton)
            {
                // The second callback is only taken in two-button mode. In one-button mode the
                // second button is hidden and keeps whatever callback it had.
                buttonClick2 = settings.button2Click;
                button1.gameObject.transform.localPosition = twoButtonPosForButton1.transform.localPosition;
                button2.SetActive(true);
            }
            else
            {
                // Keeps button1's own y and z and sets only x to 0, which centres it when it is
                // the only button.
                button1.gameObject.transform.localPosition = new Vector3(0, button1.transform.localPosition.y, button1.transform.localPosition.z);
                button2.SetActive(false);
            }
        }

    }

    void OnGenericPopUpButton1()
    {
        if (buttonClick != null)
        {
            buttonClick();
            // Cleared after running, so a repeated press on the same pop-up cannot fire the
            // callback twice.
            buttonClick = null;
        }

        ClosePopUp();
    }

    void OnGenericPopUpButton2()
    {
        if (buttonClick2 != null)
        {
            buttonClick2();
            buttonClick2 = null;
        }

        ClosePopUp();
    }

    void OnCompleteClose(ITween<Vector3> tween)
    {
        ClosePopUp();
    }

    void ClosePopUp()
    {
        // Deactivating first matters. It makes OnShowGenericPopUp take its show branch for the
        // popped settings instead of pushing them straight back.
        gameObject.SetActive(false);
        if (mStack.Count > 0)
            OnShowGenericPopUp(mStack.Pop());
    }


}
