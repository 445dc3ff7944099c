// Stand-in for Prime31's MessageKit (not the real library): observers by int id per payload type.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class MessageKitTable<D> where D : Delegate
{
	Dictionary<int, List<D>> mObservers = new Dictionary<int, List<D>>();

	public MessageKitTable()
	{
		Engine.onReset += () => mObservers.Clear();
	}

	public void add(int id, D handler)
	{
		List<D> list;
		if (!mObservers.TryGetValue(id, out list))
			mObservers[id] = list = new List<D>();
		list.Add(handler);
	}

	public void remove(int id, D handler)
	{
		List<D> list;
		if (mObservers.TryGetValue(id, out list))
			list.Remove(handler);
	}

	// The observers registered when the post began, in order, less those removed since.
	public IEnumerable<D> observers(int id)
	{
		List<D> list;
		if (!mObservers.TryGetValue(id, out list))
			yield break;
		foreach (D handler in list.ToArray())
		{
			if (list.Contains(handler))
				yield return handler;
		}
	}
}

public static class MessageKit
{
	static MessageKitTable<Action> sTable = new MessageKitTable<Action>();

	public static void addObserver(int messageType, Action handler) { sTable.add(messageType, handler); }
	public static void removeObserver(int messageType, Action handler) { sTable.remove(messageType, handler); }

	public static void post(int messageType)
	{
		foreach (Action handler in sTable.observers(messageType))
			handler();
	}
}

public static class MessageKit<T>
{
	static MessageKitTable<Action<T>> sTable = new MessageKitTable<Action<T>>();

	public static void addObserver(int messageType, Action<T> handler) { sTable.add(messageType, handler); }
	public static void removeObserver(int messageType, Action<T> handler) { sTable.remove(messageType, handler); }

	public static void post(int messageType, T param)
	{
		foreach (Action<T> handler in sTable.observers(messageType))
			handler(param);
	}
}

public static class MessageKit<T, U>
{
	static MessageKitTable<Action<T, U>> sTable = new MessageKitTable<Action<T, U>>();

	public static void addObserver(int messageType, Action<T, U> handler) { sTable.add(messageType, handler); }
	public static void removeObserver(int messageType, Action<T, U> handler) { sTable.remove(messageType, handler); }

	public static void post(int messageType, T firstParam, U secondParam)
	{
		foreach (Action<T, U> handler in sTable.observers(messageType))
			handler(firstParam, secondParam);
	}
}
