/*
 * Holds one result-screen star slot and exposes its filled-star object and sprite so a caller can
 * toggle and animate it; Awake asserts that both are assigned.
 */
using UnityEngine;

public class CompleteGameStar : MonoBehaviour {
	public tk2dSprite filledStarSprite;
	public GameObject filledStar;

	void Awake()
	{
		GameUtils.Assert( filledStarSprite, "assert failed" );
		GameUtils.Assert (filledStar, "assert failed");	
	}

	public void ShowStar(bool show)
	{
		filledStar.SetActive (show);
	}

	public GameObject GetFilledStar()
	{
		return filledStar;
	}

	public tk2dSprite GetFilledStarSprite()
	{
		return filledStarSprite;
	}

}
