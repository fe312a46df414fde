using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base class for named spawn areas. All of them are registered in one static map keyed by
/// GameObject name, so names must be unique.
/// </summary>
public abstract class Area : MonoBehaviour {
    static Dictionary<string, Area> areas = null;

    string thisAreaName = string.Empty;
    GameObject thisGameObject;

    /// <summary>
    /// The name is cached after the first read once Awake has stored the GameObject. Renaming the
    /// object later does not change the key used by OnDestroy.
    /// </summary>
    public string AreaName {
        get {
            if (thisAreaName != string.Empty) {
                return thisAreaName;
            }
            if (thisGameObject != null) {
                thisAreaName = thisGameObject.name;
                return thisAreaName;
            }
            return gameObject.name;
        }
    }

    public static Area GetArea(string areaName) {
        if (areas != null && areas.ContainsKey(areaName)) {
            return areas[areaName];
        }
        return null;
    }

    public static int Count { get { return areas.Count; } }

    void Awake() {
        thisGameObject = gameObject;
        if (areas == null) {
            areas = new Dictionary<string, Area>();
        }
        // When two areas share a name, the one that woke first stays registered and the later one
        // deactivates itself.
        if (areas.ContainsKey(AreaName)) {
            Debug.Log("Area name [" + AreaName + "] already exists! Disabling this area!");
            gameObject.SetActive(false);
            return;
        }
        areas.Add(AreaName, this);
    }

    public abstract Vector3 GetRandomPosition();

    public abstract bool IsPointInsideArea(Vector3 point);

    public void SetPosition(Transform t) {
        t.position = transform.position;
    }

    public void SetRandomPosition(Transform t) {
        t.position = GetRandomPosition();
    }

    /// <summary>
    /// Removes the entry by name, only when that entry belongs to this area.
    /// </summary>
    void OnDestroy() {
        Area registered;
        if (areas.TryGetValue(AreaName, out registered) && registered == this) {
            areas.Remove(AreaName);
        }
    }
}
