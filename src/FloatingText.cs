using DG.Tweening;
using UnityEngine;

public class FloatingText : MonoBehaviour 
{
    public Transform thisTransform;
    public tk2dTextMesh textMesh;
    public float floatSpeed = 1f;

    void Update () 
    {
        thisTransform.Translate(Vector3.up * floatSpeed * Time.deltaTime);
    }

    void OnEnable()
    {
        textMesh.SetAlpha(1);
        // Text stays opaque for 0.3 s, fades over 0.2 s, then disables itself. Each enable
        // restarts this.
        DOTween.ToAlpha(()=> textMesh.color,x=> textMesh.color = x , 0 , 0.2f)
        .SetDelay(0.3f).OnComplete(()=>gameObject.SetActive(false)).SetRecyclable(true);
    }
}
