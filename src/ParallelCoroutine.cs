using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Yield on this to wait for every added coroutine. Before Start the count is zero, so waiting ends
/// at once.
/// </summary>
public class ParallelCoroutine : CustomYieldInstruction 
{
    public event Action OnStepComplete;
    
    MonoBehaviour monobehaviour;
    List<IEnumerator> coroutineList;
    
    int runningCoroutinesCount;
    public override bool keepWaiting {
        get {
            return runningCoroutinesCount > 0;
        }
    }
    
    public ParallelCoroutine(MonoBehaviour monobehaviour) {
        
        this.monobehaviour = monobehaviour;
        coroutineList = new List<IEnumerator>();
    }
    
    public void AddCoroutine(params IEnumerator[] coroutines) {
        
        for (int i = 0; i < coroutines.Length; i++)
        {
            coroutineList.Add(coroutines[i]);
        }
    }
    
    public void Start() {
        
        // The count is set before starting, because a coroutine that ends inside StartCoroutine
        // decrements it right away.
        runningCoroutinesCount = coroutineList.Count;
        
        for (int i = 0; i < coroutineList.Count; i++)
        {
            monobehaviour.StartCoroutine(StartInternal(coroutineList[i]));
        }
    }
    
    IEnumerator StartInternal(IEnumerator coroutine) {
        yield return monobehaviour.StartCoroutine(coroutine);
        runningCoroutinesCount--;
        // Fires once per finished coroutine, in finish order.
        if (OnStepComplete != null) {
            OnStepComplete();
        }
    }
}
