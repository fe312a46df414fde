using UnityEngine; 

public class PollingHelper : MonoSingleton<PollingHelper> {

    public event System.Action OnUpdate; 
    public event System.Action OnFixedUpdate; 
    public event System.Action OnLateUpdate; 
    public event System.Action OnOneSecondInterval; 
    public event System.Action OnFiveMinuteInterval; 

    private float currentTime; 
    private float nextOneSecondInterval = 1; 
    private float nextFiveMinuteInterval = 1; 

    void Update() {
        if (OnUpdate != null) {
            OnUpdate(); 
        }
        // currentTime grows only after these checks, so a tick fires on the frame after its
        // boundary passes. At most one tick of each kind fires per frame.
        if (currentTime > nextOneSecondInterval)
        {
            nextOneSecondInterval ++; 
            if (OnOneSecondInterval != null)
            {
                OnOneSecondInterval();
            }
        }
        if (currentTime > nextFiveMinuteInterval)
        {
            // The first five-minute tick fires just after one second. Later ones follow every 300
            // seconds: 1, 301, 601 and so on.
            nextFiveMinuteInterval += 300; 
            if (OnFiveMinuteInterval != null)
            {
                OnFiveMinuteInterval();
            }
        }

        currentTime += Time.deltaTime; 
    }

    void FixedUpdate()
    {
        if (OnFixedUpdate != null) {
            OnFixedUpdate(); 
        }
    }

    void LateUpdate()
    {
        if (OnLateUpdate != null) {
            OnLateUpdate(); 
        }
    }
}
