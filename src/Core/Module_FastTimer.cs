/*
 * Countdown timers driven by the engine update loop. CreateTimer adds a timer, OnUpdate counts
 * every timer down and calls its listener with its id when it expires, and DeleteTimer removes
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

public class FastTimer
{
	public IFastTimerListener listener;
	public bool repeat;
	public float intervalSecs;
	public float left;
	public int listenerId;
}

public class Module_FastTimer : ISystem
{
	public static Module_FastTimer Singleton;

    private List<FastTimer> timers = new List<FastTimer>();
	
	public Module_FastTimer()
	{
		Singleton = this;
	}
	
	public override void Load()
	{
	}
	
	public FastTimer CreateTimer(IFastTimerListener listener, int listenerId, bool repeat, float interval)
	{
		FastTimer t = new FastTimer();
		t.listener = listener;
        t.repeat = repeat;
        t.left = interval;
		t.intervalSecs = interval;
		t.listenerId = listenerId;
		timers.Add(t);
		return t;
	}
	
	public void DeleteTimer(IFastTimerListener listener, int listenerId)
	{
		for(int i = 0; i < timers.Count; i++)
		{
			FastTimer t = timers[i];
			// Only the first timer that matches both listener and id is removed.
			if(listener == t.listener && t.listenerId == listenerId)
			{
				timers.Remove(t);
				break;
			}
		}
	}
	
	public override void OnUpdate()
	{
		// Iterating backwards keeps RemoveAt from skipping the next timer.
		for(int i = timers.Count - 1; i >= 0; i--)
		{
			FastTimer t = timers[i];
			t.left -= Time.deltaTime;
			if(t.left <= 0)
			{
				t.listener.OnFastTimer(t.listenerId);
				if(t.repeat)
				{
					// A repeating timer restarts at the full interval, dropping any overshoot.
					// Example: with interval 1 and 0.3 s frames, it reaches -0.2 on the fourth
					// frame, fires, and resets to 1.
					t.left = t.intervalSecs;
				}
				else
				{
					timers.RemoveAt(i);
				}
			}
		}
	}

	public static SystemGroup __group = SystemGroup.Engine;
}
