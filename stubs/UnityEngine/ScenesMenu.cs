// Stand-in for the game's scene files: the menu's scene data that is made rather than written in Scenes.cs.
using System;

namespace UnityEngine
{
	public static partial class Scenes
	{
		// The notification row's toggle shows its "on" text while on and its "off" text while off.
		static object NotificationToggle()
		{
			var row = SceneFiller.chain[SceneFiller.chain.Count - 1];
			var toggle = new GameObject("tk2dToggle").AddComponent<tk2dUIToggleButton>();
			toggle.transform.SetParent(row.transform, false);
			toggle.onStateGO = ((Component)row.GetType().GetField("onText").GetValue(row)).gameObject;
			toggle.offStateGO = ((Component)row.GetType().GetField("offText").GetValue(row)).gameObject;
			return toggle;
		}

		// The evolution rows of a family, one a creature of its tree, under that family's tab of the pop-up being built.
		static Func<object> EvolutionRows(int family, string creature)
		{
			return () =>
			{
				var popUp = SceneFiller.chain[SceneFiller.chain.Count - 1];
				var tab = ((Transform[])popUp.GetType().GetField("tabs").GetValue(popUp))[family];
				var t = Resources.FindType("EvolutionPopUpItem");
				var rows = Array.CreateInstance(t, 3);
				for (int i = 0; i < rows.Length; i++)
				{
					var go = new GameObject("playercreature_" + creature + "_" + "abc"[i]);
					go.transform.SetParent(tab, false);
					var row = go.AddComponent(t);
					t.GetField("shortKey").SetValue(row, go.name);
					rows.SetValue(row, i);
				}
				return rows;
			};
		}
	}
}
