// Stand-in for the object pools the main scene sets up on its ObjectPoolManager: each pool's name and
// the components its prefab carries. Game types are named by string.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Scenes
	{
		// The component whose object holds the pools, and the objects each pool makes at the start.
		public const string PoolsOwner = "ObjectPoolManager";
		const int PoolSize = 5;

		const string Text = "tk2dTextMesh FloatingText", Shot = "ExplosionParticle", Aura = "AttachedEffect", Drops = " BoxCollider2D layer:Drops";

		// Pool name = the components of its prefab.
		public static readonly Dictionary<string, string> Pools = new Dictionary<string, string>
		{
			["DamageNumber"] = Text, ["CriticalDamageNumber"] = Text, ["DodgeText"] = Text, ["BlockText"] = Text, ["CoinAmount"] = Text,
			["DisplayText"] = "DisplayTextWithTimer",
			["ProgressRulerText"] = "tk2dTextMesh",
			["AncientMiniPopup"] = "MiniPopup",
			["Coin"] = "Coin" + Drops, ["Gem"] = "Gem" + Drops, ["Relic"] = "Relic" + Drops,
			["CoinEffect"] = "tk2dSprite CoinParticle " + Shot,
			["GemParticle"] = Shot + " GemParticle", ["CrystalParticle"] = Shot + " CrystalParticle",
			["ChestParticle"] = Shot, ["EventChestParticle"] = Shot, ["SkillPointParticle"] = Shot, ["TrophyParticle"] = Shot,
			["JadeParticle"] = Shot, ["JadeFragmentParticle"] = Shot, ["ExpParticle"] = Shot,
			["JadeExplosionEffect"] = "ParticleExplosionEffect",
			["Fairy"] = "Fairy" + Drops, ["OfferFairy"] = "Fairy" + Drops, ["EventFairy"] = "Fairy" + Drops,
			["Bug"] = "EventBug" + Drops, ["BugSpecial"] = "EventBug" + Drops, ["BugAd"] = "EventBug" + Drops,
			["LightningBug"] = "LightningBug", ["GoldenLightningBug"] = "LightningBug",
			["LightningController"] = "LightningController", ["GoldenLightningController"] = "LightningController",
			["GreenLightningController"] = "LightningController",
			["GeneticSplit_BubbleShield"] = Aura, ["GeneticSplit_BubbleShield_Queen"] = Aura,
			["ColossalCrab_CommanderAura"] = Aura, ["ColossalCrab_CommanderAura_Queen"] = Aura, ["ColossalCrab_CommanderAura_King"] = Aura,
			["Smokescreen_Mutated"] = Aura, ["Smokescreen_Mutated_Queen"] = Aura,
			["ShadowSwarm_AmethystSwarm"] = Aura, ["ShadowSwarm_EmeraldSwarm"] = Aura, ["ShadowSwarm_GarnetSwarm"] = Aura,
			["QueenFrenzy"] = Aura + " QueenFrenzyEffect",
			["NukePowerUp_Child"] = "SpecialCreature BoxCollider2D",
			["RollAttack"] = "RollAttack BoxCollider2D",
			["Cracker"] = "CrackerBomb",
			["FrozenObstacle"] = "FrozenObstacle BoxCollider2D",
			["GarnetSpecialBullet"] = "tk2dSprite",
		};

		// Adds to the owner's object an ObjectPool per table entry, with an inactive prefab template.
		internal static void AddPools(GameObject owner)
		{
			var pool = Resources.FindType("ObjectPool");
			if (pool == null) return;
			foreach (var p in Pools)
			{
				var prefab = new GameObject(p.Key, true);
				foreach (var c in p.Value.Split(' '))
					if (c.StartsWith("layer:")) prefab.layer = LayerMask.NameToLayer(c.Substring(6));
					else if (Resources.FindType(c) is System.Type t) prefab.AddComponent(t);
				var o = owner.AddComponent(pool);
				pool.GetField("poolName").SetValue(o, p.Key);
				pool.GetField("pooledObjectPrefab").SetValue(o, prefab);
				pool.GetField("initialSize").SetValue(o, PoolSize);
				pool.GetField("autoReturnWhenDisabled").SetValue(o, true);
			}
		}
	}
}
