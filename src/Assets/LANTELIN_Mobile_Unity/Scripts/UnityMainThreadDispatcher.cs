/*
 * Lets code on any thread run an action on Unity's main thread. Enqueue runs the action at once
 * when called on the thread recorded in Awake; otherwise it queues it under a lock. Update drains
 * the queue each frame and starts each action as a coroutine on the single instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
    /// <summary>
    /// Stays int.MinValue until Awake records the main thread, so before that every call is queued.
    /// </summary>
    private static int _mainThreadId = int.MinValue;
    private static readonly Queue<Action> _executionQueue = new Queue<Action>();
    private static UnityMainThreadDispatcher _instance = null;

    public static void Enqueue(Action action)
    {
        // if we are on Unity main thread, invoke now
        if (Thread.CurrentThread.ManagedThreadId == _mainThreadId)
        {
            action();
            return;
        }

        // otherwise, enqueue
        lock (_executionQueue)
        {
            _executionQueue.Enqueue(() =>
            {
                // Queued work is skipped if no instance exists when it is drained.
                if (_instance != null)
                {
                    _instance.StartCoroutine(ActionWrapper(action));
                }
            });
        }
    }

    private static IEnumerator ActionWrapper(Action action)
    {
        action();
        yield return null;
    }


    private void Awake()
    {
        // Only the first instance registers itself; later instances leave the shared state
        // unchanged.
        if (_instance == null)
        {
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private void Update()
    {
        // Execute task to be invoked on parsing thread in thread queue 
        lock (_executionQueue)
        {
            while (_executionQueue.Count > 0)
            {
                _executionQueue.Dequeue()();
            }
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }
}
