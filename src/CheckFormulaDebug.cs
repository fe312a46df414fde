using UnityEngine;

public class CheckFormulaDebug : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	    AutoCreatureSlot creatureSlot = new AutoCreatureSlot();
	    creatureSlot.BaseSetting = CreatureSettings.Instance.AutoCreatures[0];

        creatureSlot.Evolve();

        // Logs levels 1, 101 ... 9901, which is 100 samples after a single Evolve.
        for (int i = 0; i < 10000; i += 100)
	    {
	        Debug.LogFormat("Lv. {0} = {1}", i + 1, FormulaCalculations.CalculateAutoCreatureDamage(creatureSlot, i + 1, true));
        }

    }

    // Update is called once per frame
    void Update () {
	
	}
}
