/*
 * One gift item from the server: what it gives and how many.
 */
public class GiftData
{
    public string type;

    public int amount;
}
