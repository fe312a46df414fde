using UnityEngine;

public class BurrowCrabSpecialPowerUp : PowerUp
{
    /// <summary>
    /// Every activation path uses up one stored burrow crab.
    /// </summary>
    protected override void ActivateInternal ()
    {
        base.ActivateInternal ();
        PlayerSystem.Instance.AddBurrowCrabCount(-1);
        GameManager.Instance.SuperCharge ();
        UIManager.Instance.UpdateLaunchBurrowCrabButton ();
    }
}
