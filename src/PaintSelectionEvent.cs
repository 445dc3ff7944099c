/*
 * Has only empty Unity callbacks and OnClick, so clicks do nothing.
 */
using UnityEngine;
using Prime31.ZestKit;

public class PaintSelectionEvent : MonoBehaviour
{
	void Awake()
	{
	}

    void Start()
    {
    }

    void OnDestroy()
    {
    }

	void Update ()
	{
	}

    void OnClick()
    {
	}
}
