using UnityEngine;

public class TestCrack : MonoBehaviour
{
    [Header("Test References")]
    [Space(10f)]
    public Camera testCamera;
    public Transform monster;
    public GameObject prefab;
    
    [Space(10f)]
    public bool hasLaunch = false;
    private Vector3 initialPos;
    private Quaternion initialRot;
    private bool hasInitialPose = false;

    public int noOfCracker = 5;
    public float bodyRadius = 380f;

    CrackerUtility crackerUtil = new CrackerUtility();

    /// <summary>
    /// Launches one bomb per target. With bodyRadius 380, each bomb starts 361 below the monster's
    /// centre, and the last argument is a height 570 below the centre.
    /// </summary>
    private void Spawn()
    {
        Vector3[] targets = crackerUtil.CrackerPoints(testCamera, noOfCracker);

        for (int i = 0; i < targets.Length; i++)
        {
            GameObject obj = Instantiate(prefab);
            obj.transform.position = monster.transform.position;
            CrackerBomb crackerBomb = obj.GetComponent<CrackerBomb>();

            Vector3 start = monster.transform.position - new Vector3(0, bodyRadius * 0.95f, 0);
            Vector3 end = targets[i];
            crackerBomb.LaunchBomb(start, end, monster.transform.position.y - bodyRadius * 1.5f);
            obj.SetActive(true);
        }
    }

    private void Awake()
    {
        initialPos = transform.position;
        initialRot = transform.rotation;
        hasInitialPose = true;
    }

    /// <summary>
    /// Unity also calls a method named Reset when the component is added or reset in the editor.
    /// </summary>
    private void Reset()
    {
        if (!hasInitialPose) return;
        transform.position = this.initialPos;
        transform.rotation = this.initialRot;
    }

    /// <summary>
    /// Clear hasLaunch in the inspector to launch again. The transform is restored first.
    /// </summary>
    private void FixedUpdate()
    {
        if (!hasLaunch)
        {
            this.Reset();
            Spawn();
            hasLaunch = true;
        }
    }
}
