// Stand-in for the scene files (see Scenes.cs): helpers for the shop, offers and boosts part of the scene data.
namespace UnityEngine
{
	public static partial class Scenes
	{
		// A power-up the power-up manager holds under the field, made there once (by whichever scene object asks first).
		static object ManagerPowerUp(string field, string kind, float duration = 0f)
		{
			var manager = (Component)Object.FindObjectOfType(Resources.FindType("PowerUpManager"));
			var f = manager.GetType().GetField(field);
			if (f.GetValue(manager) as Object == null)
			{
				var go = new GameObject(field);
				go.transform.SetParent(manager.transform, false);
				var powerUp = go.AddComponent(Resources.FindType(kind));
				if (duration > 0f) powerUp.GetType().GetField("defaultDuration").SetValue(powerUp, duration);
				f.SetValue(manager, powerUp);
			}
			return f.GetValue(manager);
		}
	}
}
