/// <summary>
/// The plane that a 2D view of the world lies in.
/// </summary>
public enum View2D
{
    XY,
    XZ,
    YZ
}
