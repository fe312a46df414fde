/*
 * The player's custom creature: the short key of the part equipped in each slot.
 */
public class CustomCreatureSaveData
{
    public string Body;

    public string ClawLeft;

    public string ClawRight;

    public string Legs;
}
