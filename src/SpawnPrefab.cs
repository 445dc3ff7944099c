using UnityEngine;

public class SpawnPrefab : MonoBehaviour
{
	public GameObject prefab;
	
	// Awake is called when the script instance is being loaded.
	void Awake()
	{
	
	}

	// Use this for initialization
	void Start()
	{
		TrashMan.spawn(prefab).transform.parent = this.transform;
	}
	
	// OnDestroy is called when the MonoBehaviour will be destroyed.
	void OnDestroy()
	{
	
	}

	// Update is called once per frame
	void Update()
	{
	
	}

}
