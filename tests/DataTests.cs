/*
 * Starts the game from its loading screen, then checks that every shipped JSON resource is read by
 * the game, and steps from the first area to the second. The constructor clears four settings
 * types' static instance fields by reflection, so each is loaded again. Walk collects, by
 * reference, every object reachable from a list of settings and manager roots. Each JSON file's
 * Resources path must then either be a text asset under Settings/ or load to an object in that
 * collected set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DataTests
{
	public DataTests()
	{
		TestGame.Fresh();
		// The assets' own singletons outlive the scene: load them afresh, as a new start does.
		foreach (var t in new[] { typeof(CreatureSettings), typeof(MonsterSettings), typeof(FormulaSettings), typeof(FBSettings) })
			t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	// Every object that the given one reaches through the fields of the game's own types.
	static void Walk(object o, HashSet<object> seen)
	{
		// Strings, GameObjects, primitives and enums end the walk. The reference-keyed seen set
		// stops cycles and repeat visits.
		if (o == null || o is string || o is GameObject || o.GetType().IsPrimitive || o is Enum || !seen.Add(o)) return;
		// Collections are walked through their elements only, not through their own fields.
		if (o is IEnumerable items) { foreach (var e in items) Walk(e, seen); return; }
		// Fields are read up the base-type chain only while the type is in the game's assembly and
		// has no namespace, so engine and library objects are never entered.
		for (var t = o.GetType(); t != null && t.Namespace == null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				Walk(f.GetValue(o), seen);
	}

	[Fact]
	public void TheGameLoadsEveryShippedAssetAndMovesThroughTheStartingAreas()
	{
		TestGame.StartFromLoadingScreen();
		Assert.Contains("public_profile", FBSettings.AppReadPermissions);
		Assert.Equal(1, MonoSingleton<GameSettings>.Instance.CurrentVersion);
		Assert.NotNull(PromotionManager.Instance.GetPromotionByProductId("com.evmevan.crabwar.amethystgemset"));

		// Reference equality records distinct objects even when they compare equal by value.
		var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
		foreach (var root in new object[] { CreatureSettings.Instance, MonsterSettings.Instance, FormulaSettings.Instance, Resources.Load("FBSettings"),
			MonoSingleton<AreaSettingManager>.Instance, MonoSingleton<AchievementsManager>.Instance, MonoSingleton<MissionManager>.Instance,
			MonoSingleton<EventsManager>.Instance, MonoSingleton<SkillManager>.Instance, MonoSingleton<ArtifactManager>.Instance,
			MonoSingleton<FairyManager>.Instance, MonoSingleton<PowerUpManager>.Instance, MonoSingleton<CustomCreatureManager>.Instance,
			Resources.LoadAll<MonthlySkillSettings>("MonthlySkills") })
			Walk(root, seen);
		var dir = Path.Combine(AppContext.BaseDirectory, "Resources");
		// Any file whose path contains "Server" is left out of the check.
		foreach (var file in Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).Where(f => !f.Contains("Server")))
		{
			// A file such as Resources/Settings/X.json becomes Settings/X, with forward slashes
			// and no extension, which is the form Resources.Load takes.
			var path = Path.ChangeExtension(Path.GetRelativePath(dir, file), null).Replace('\\', '/');
			// Settings/ is named by type, so a file there that names none is a text asset (e.g. a catalogue).
			Assert.True(path.StartsWith("Settings/") && Resources.Load(path) is TextAsset || seen.Contains(Resources.Load(path, typeof(ScriptableObject))),
				path + " is not read by the game");
		}

		var areas = MonoSingleton<AreaSettingManager>.Instance;
		Assert.Equal("Beach", areas.CurrentAreaSetting.name);
		// Sets progress to exactly 50 from whatever it is before asking for the next area.
		PlayerSystem.Instance.IncreaseProgress(50 - PlayerSystem.Instance.Progress);
		Assert.Equal("Reef", areas.LoadNextArea().name);
		Assert.StartsWith("Reef", MonsterSystem.Instance.SpawnMonster(Vector3.zero, Monster.Type.Normal, 50, false).name);
	}
}
