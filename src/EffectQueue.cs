/*
 * Serializes game effects: each effect is a coroutine factory grouped into a QueueElement by its
 * locker. A single MainCoroutine runs the elements one at a time while the locking canvas is
 * shown. Elements that share an equal locker are merged so their effects run back to back, and
 * elements without a locker sort first. Callbacks registered with CallAfter run once the list
 * empties, followed by QueueFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * Для никогда не блокирующихся эффектов (Раб, рабочий, читы) надо передавать в Add() null
 */
class QueueElement : IComparable<QueueElement>
{
	public IQueueLocker Locker;
	Queue<Func<IEnumerator>> subQueue = new Queue<Func<IEnumerator>>();
	
	public QueueElement(IQueueLocker l)
	{
		Locker = l;
	}
	public QueueElement(Func<IEnumerator> coroutine)
	{
		Locker = null;
		Add(coroutine);
	}
	
	public void Add(Func<IEnumerator> coroutine)
	{
		subQueue.Enqueue(coroutine);
	}
	
	/// <summary>
	/// A factory that returns null yields null, so an action wrapped by ActionAdapter takes one
	/// frame.
	/// </summary>
	public IEnumerator Run()
	{
		while (subQueue.Count > 0)
		{
			var cor = subQueue.Dequeue();
			yield return cor();
		}
		Locker = null;
	}
	
	/// <summary>
	/// Null lockers sort before any locker, and other pairs defer to IQueueLocker.CompareTo.
	/// List.Sort is not stable, so equal elements may change order.
	/// </summary>
	public int CompareTo(QueueElement other)
	{
		if (Locker == null && other.Locker == null)
			return 0;
		if (Locker == null)
			return -1;
		if (other.Locker == null)
			return 1;
		return Locker.CompareTo(other.Locker);
	}
}

public class EffectQueue: MonoBehaviour
{

	public static Action QueueFinished;
	public static bool IsRunning;

	private static List<QueueElement> effectList = new List<QueueElement>();

	private static Queue<Func<IEnumerator>> afterEffectList
		= new Queue<Func<IEnumerator>>();

	public static EffectQueue instance = null;
	
	private GameObject lockingCanvas;
	private ButtonsController buttonController;

	static Func<IEnumerator> ActionAdapter(Action action)
	{
		return () =>
		{
			action();
			return null;
		};
	}
	
	public static void AddAction(Action action)
	{
		Add(ActionAdapter(action));
	}
	
	public static void Add(Func<IEnumerator> coroutine)
	{
		effectList.Add(new QueueElement(coroutine));
		// instance must be set by Awake before any Add is called.
		instance.Run();
	}

	public static void Add(IQueueLocker locker, Action coroutine)
	{
		Add(locker, ActionAdapter(coroutine));
	}
	
	public static void Add(IQueueLocker locker, Func<IEnumerator> coroutine)
	{
		bool found = false;
		if (locker != null)
		{
			// Matching by Equals puts all effects for the same locker into one element, run in the
			// order they were added.
			QueueElement element = effectList.Find(e => e.Locker!=null && e.Locker.Equals(locker));
			if (element != null)
			{
				element.Add(coroutine);
				found = true;
			}
		}
		
		if (!found)
		{
			var element = new QueueElement(locker);
			element.Add(coroutine);
			effectList.Add(element);
		}

		instance.Run();
	}

	public static void CallAfter(Func<IEnumerator> action)
	{
		afterEffectList.Enqueue(action);
	}
	
	private void Run()
	{
		if (IsRunning)
			return;
		StartCoroutine(MainCoroutine());
	}

	private IEnumerator MainCoroutine()
	{
		IsRunning = true;
		lockingCanvas.SetActive(true);
		
		// Sorting happens once per run. Elements added while the queue is running go to the end
		// and are still picked up, because the loop checks Count again on each pass.
		effectList.Sort();

		if (buttonController == null)
			Start();
		buttonController.MarkDirty();
		
		MapDragController mdc = MapDragController.Instance;
		mdc.SaveCamera();
		
		while (effectList.Count > 0)
		{
			// A frame passes before each element starts.
			yield return null;
			yield return effectList[0].Run();
			effectList.RemoveAt(0);
		}

		IsRunning = false;
		
		lockingCanvas.SetActive(false);
		yield return null; // avoid sending click from screens

		buttonController.MarkDirty();

		// After-effects queued while this loop runs also execute, since Count is checked again on
		// each pass.
		while (afterEffectList.Count > 0)
		{
			yield return afterEffectList.Dequeue()();
		}


		if (QueueFinished != null)
			QueueFinished();
	}
	
	void Start()
	{
		if (!IsRunning)
			lockingCanvas.SetActive(false);
		buttonController = FindObjectOfType<ButtonsController>();
	}

	void Awake()
	{
		instance = this;
		IsRunning = false;
		lockingCanvas = GameObject.Find("LockingCanvas");
	}

	public bool IsLockingCanvasActive()
	{
		return lockingCanvas.activeSelf;
	}
}
