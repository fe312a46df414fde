using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// Runs queued coroutines one at a time in the order they were added. Each one starts only after
/// the previous one finishes.
/// </summary>
public class CoroutineQueue
{
    UnityEngine.MonoBehaviour  monobehaviour;
    List<System.Collections.IEnumerator> coroutineList = new List<System.Collections.IEnumerator>(); 
    public CoroutineQueue(UnityEngine.MonoBehaviour  monobehaviour)
    {
        this.monobehaviour = monobehaviour;
        // The loop runs on the given MonoBehaviour and stops if that object is disabled or
        // destroyed.
        this.monobehaviour.StartCoroutine(CheckCoroutines());
    }
      
    public void AddCoroutine(System.Collections.IEnumerator coroutine)
    {
        coroutineList.Add(coroutine);
    }
 
    bool isChecking;
    public System.Collections.IEnumerator CheckCoroutines()
    {
        // A second call to CheckCoroutines exits at once, so only one loop drains the queue.
        if (isChecking) yield break;
        isChecking = true;
        while (true)
        {
            if (coroutineList.Count > 0)
            {
                var coroutine = coroutineList[0];
                coroutineList.Remove(coroutine);
                yield return monobehaviour.StartCoroutine(coroutine);
            }
            else
            {
                // Checks again every frame while the queue is empty.
                yield return null;
            }
        }
    }
}
