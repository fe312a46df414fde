using UnityEngine;

public class TestCameraBounds : MonoBehaviour
{
    public Camera testCamera;
    public int noOfCracker;
    public Vector3[] points;
    [Space(10f)]
    public bool test = true;

    CrackerUtility crackerUtil = new CrackerUtility();

    private void Call()
    {
        points = crackerUtil.CrackerPoints(testCamera, noOfCracker);
    }

    /// <summary>
    /// Tick test in the inspector to recompute the points once. The result appears in the points
    /// array.
    /// </summary>
    private void FixedUpdate()
    {
        if (test)
        {
            Call();
            test = false;
        }
    }
}
