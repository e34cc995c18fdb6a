using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs timed animations: onUpdate gets the share of the time gone (0 to 1) each frame, then onEnd
/// runs once. Driven by its own object, made on first use and kept across scene loads.
/// </summary>
public class Timer : MonoBehaviour
{
    class Entry
    {
        public int id;
        public float elapsed;
        public float time;
        public Action<float> onUpdate;
        public Action onEnd;
    }

    static Timer instance = null;
    static int lastId = 0;

    List<Entry> timers = new List<Entry>();

    static Timer Instance
    {
        get
        {
            if (instance == null)
            {
                var timerObject = new GameObject("Timer");
                DontDestroyOnLoad(timerObject);
                instance = timerObject.AddComponent<Timer>();
            }
            return instance;
        }
    }

    public static int Add(float time, Action<float> onUpdate, Action onEnd)
    {
        return Add(0, time, onUpdate, onEnd);
    }

    /// <summary>
    /// A negative startTime waits that long before the first onUpdate.
    /// </summary>
    public static int Add(float startTime, float time, Action<float> onUpdate, Action onEnd)
    {
        lastId++;
        Instance.timers.Add(new Entry() { id = lastId, elapsed = startTime, time = time, onUpdate = onUpdate, onEnd = onEnd });
        return lastId;
    }

    /// <summary>
    /// Drops the timer without calling its onEnd; an unknown id does nothing.
    /// </summary>
    public static void Stop(int id)
    {
        if (instance != null)
            instance.timers.RemoveAll(timer => timer.id == id);
    }

    void Update()
    {
        // A copy, so callbacks may add or stop timers.
        foreach (var timer in timers.ToArray())
        {
            if (!timers.Contains(timer))
                continue;

            timer.elapsed += Time.deltaTime;
            if (timer.elapsed < 0)
                continue;

            bool finished = timer.elapsed >= timer.time;
            if (finished)
                timers.Remove(timer);
            if (timer.onUpdate != null)
                timer.onUpdate(finished ? 1f : timer.elapsed / timer.time);
            if (finished && timer.onEnd != null)
                timer.onEnd();
        }
    }
}
