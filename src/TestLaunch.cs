using UnityEngine;

public class TestLaunch : MonoBehaviour
{
    [Header("Test References")]
    [Space(10f)]
    public Camera camera;
    public GameObject prefab;
    private RollAttackUtil launcher;
    private bool isInit;
    
    [Space(10f)]
    public bool hasLaunch = false;
    private Vector3 initialPos;
    private Quaternion initialRot;
    private bool hasInitialPose = false;

    public int noOfLaunch = 5;

    private void Spawn()
    {
        // launchPoints are filled by Setup in Start.
        Vector3[] targets = launcher.ChoosePointsFrom(launcher.launchPoints, noOfLaunch);

        for (int i = 0; i < targets.Length; i++)
        {
            GameObject obj = Instantiate(prefab);
            RollAttack launchable = obj.GetComponent<RollAttack>();
            // Each projectile starts at its target's x and z but at the launcher's
            // overBelowScreenY height. Launch takes the target first and the start second.
            Vector3 start = new Vector3(targets[i].x, launcher.overBelowScreenY, targets[i].z);
            launchable.Launch(targets[i], start);
            obj.SetActive(true);
        }
    }

    private void Awake()
    {
        initialPos = transform.position;
        initialRot = transform.rotation;
        hasInitialPose = true;
    }

    private void Reset()
    {
        if (!hasInitialPose) return;
        transform.position = this.initialPos;
        transform.rotation = this.initialRot;
    }


    // Start is called before the first frame update
    void Start()
    {
        launcher = new RollAttackUtil();
        launcher.Setup(camera);
        isInit = true;
    }

    private void FixedUpdate()
    {
        // The launcher stays null until Start has created it, so nothing launches before then.
        if (!isInit)
        {
            return;
        }

        // Clear hasLaunch in the inspector to launch again from the restored transform.
        if (!hasLaunch)
        {
            this.Reset();
            Spawn();
            hasLaunch = true;
        }
    }
}
