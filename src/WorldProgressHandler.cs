/// <summary>
/// Distance milestones of the world. A WorldProgess is a distance in metres that compares with the
/// player's progress.
/// </summary>
public class WorldProgressHandler
{
	public struct WorldProgess
	{
		private readonly int distance;

		private WorldProgess(int distance)
		{
			this.distance = distance;
		}

		public static explicit operator WorldProgess(int distance)
		{
			return new WorldProgess(distance);
		}

		public static implicit operator int(WorldProgess progress)
		{
			return progress.distance;
		}
	}
}
