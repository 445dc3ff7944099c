// Stand-in for Prime31's TrashMan (not the real library): pools of prefab instances reused on spawn / despawn.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TrashManRecycleBin
{
	public GameObject prefab;

	internal Stack<GameObject> mAvailable = new Stack<GameObject>();
}

public class TrashMan : MonoBehaviour
{
	public List<TrashManRecycleBin> recycleBinCollection = new List<TrashManRecycleBin>();

	static Dictionary<GameObject, TrashManRecycleBin> sBinsByPrefab = new Dictionary<GameObject, TrashManRecycleBin>();
	static Dictionary<string, TrashManRecycleBin> sBinsByName = new Dictionary<string, TrashManRecycleBin>();
	static Dictionary<GameObject, TrashManRecycleBin> sBinsByInstance = new Dictionary<GameObject, TrashManRecycleBin>();
	static List<KeyValuePair<GameObject, float>> sDelayedDespawns = new List<KeyValuePair<GameObject, float>>();

	static TrashMan()
	{
		Engine.onReset += () =>
		{
			sBinsByPrefab.Clear();
			sBinsByName.Clear();
			sBinsByInstance.Clear();
			sDelayedDespawns.Clear();
		};
		Engine.onFrame += updateDelayedDespawns;
	}

	void Awake()
	{
		foreach (TrashManRecycleBin bin in recycleBinCollection)
			manageRecycleBin(bin);
	}

	static void manageRecycleBin(TrashManRecycleBin bin)
	{
		sBinsByPrefab[bin.prefab] = bin;
		sBinsByName[bin.prefab.name] = bin;
	}

	static GameObject createInstance(TrashManRecycleBin bin)
	{
		GameObject go = UnityEngine.Object.Instantiate(bin.prefab);
		go.name = bin.prefab.name;
		sBinsByInstance[go] = bin;
		return go;
	}

	public static GameObject spawn(GameObject go, Vector3 position = default(Vector3))
	{
		TrashManRecycleBin bin;
		if (!sBinsByPrefab.TryGetValue(go, out bin))
		{
			bin = new TrashManRecycleBin { prefab = go };
			manageRecycleBin(bin);
		}
		return spawn(bin, position);
	}

	public static GameObject spawn(string gameObjectName, Vector3 position = default(Vector3))
	{
		TrashManRecycleBin bin;
		if (sBinsByName.TryGetValue(gameObjectName, out bin))
			return spawn(bin, position);
		Debug.LogError("TrashMan: no recycle bin for " + gameObjectName);
		return null;
	}

	static GameObject spawn(TrashManRecycleBin bin, Vector3 position)
	{
		GameObject go = null;
		while (go == null && bin.mAvailable.Count > 0)
			go = bin.mAvailable.Pop();
		if (go == null)
			go = createInstance(bin);
		go.transform.position = position;
		go.transform.rotation = Quaternion.identity;
		go.SetActive(true);
		TrashManRecyclableObject recyclable = go.GetComponent<TrashManRecyclableObject>();
		if (recyclable != null)
			recyclable.raiseSpawned();
		return go;
	}

	public static void despawn(GameObject go)
	{
		if (go == null)
			return;
		TrashManRecycleBin bin;
		if (!sBinsByInstance.TryGetValue(go, out bin))
		{
			Destroy(go);
			return;
		}
		if (!go.activeSelf)
			return;
		TrashManRecyclableObject recyclable = go.GetComponent<TrashManRecyclableObject>();
		if (recyclable != null)
			recyclable.raiseDespawned();
		go.SetActive(false);
		bin.mAvailable.Push(go);
	}

	public static void despawnAfterDelay(GameObject go, float delayInSeconds)
	{
		if (go != null)
			sDelayedDespawns.Add(new KeyValuePair<GameObject, float>(go, delayInSeconds));
	}

	static void updateDelayedDespawns()
	{
		for (int i = sDelayedDespawns.Count - 1; i >= 0; i--)
		{
			float left = sDelayedDespawns[i].Value - Time.deltaTime;
			GameObject go = sDelayedDespawns[i].Key;
			if (left > 0f)
			{
				sDelayedDespawns[i] = new KeyValuePair<GameObject, float>(go, left);
				continue;
			}
			sDelayedDespawns.RemoveAt(i);
			despawn(go);
		}
	}
}

public class TrashManRecyclableObject : MonoBehaviour
{
	public event Action onSpawnedEvent;
	public event Action onDespawnedEvent;

	internal void raiseSpawned()
	{
		if (onSpawnedEvent != null)
			onSpawnedEvent();
	}

	internal void raiseDespawned()
	{
		if (onDespawnedEvent != null)
			onDespawnedEvent();
	}
}
