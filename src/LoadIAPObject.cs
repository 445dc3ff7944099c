/*
 * At start, creates one of two purchase prefabs as a child of this object, chosen by GameConfig's
 * AMAZON_BUILD flag.
 */
using UnityEngine;

public class LoadIAPObject : MonoBehaviour {

	public GameObject gplayIAP;
	public GameObject amazonIAP;
	void Start ()
	{
		if(!GameConfig.instance.AMAZON_BUILD)
		{
			GameObject temp = Instantiate(gplayIAP);
			temp.transform.parent = this.transform;
		}
		else
		{
			GameObject temp = Instantiate(amazonIAP);
			temp.transform.parent = this.transform;
		}
	}

	void OnDestroy()
	{

	}
	
	void Update () 
	{

	}
}
