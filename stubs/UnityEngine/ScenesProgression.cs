// Stand-in for the scene objects of the abilities, prestige, skill tree, creature details, artifacts
// and tutorials that need more than one value: built here and named in Scenes.Fields. Game types are named by string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine.Events;

namespace UnityEngine
{
	public static partial class Scenes
	{
		static Component Holder(string type) { return Object.FindObjectOfType(Resources.FindType(type)) as Component; }

		// A scene singleton, made by its Instance if the scene doesn't hold it yet.
		static Component Single(string type)
		{
			return Resources.FindType(type).GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null) as Component;
		}

		// The component of that type that is being built: the one whose field the scene is filling is still empty.
		static Component Building(string type, string field)
		{
			foreach (var go in Engine.objects)
				foreach (var c in go.components)
					if (Resources.FindType(type).IsInstanceOfType(c) && Get(c, field) == null) return c;
			return null;
		}

		static object Get(object o, string field) { return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o); }
		static void Set(object o, string field, object v) { o.GetType().GetField(field).SetValue(o, v); }

		// The colossal crab that the Nuke ability sends up from below the screen through the monster: hidden until it is used.
		static object NukeCrab()
		{
			var start = new GameObject("colossalCrab").transform;
			if (Building("NukePowerUp", "crabTransform") is Component nuke) start.SetParent(nuke.transform, false);
			start.localPosition = new Vector3(0, -1200, 0);
			var crab = new GameObject("crabTransform") { tag = "Creature" };
			crab.transform.SetParent(start, false);
			crab.AddComponent(Resources.FindType("SpecialCreature"));
			crab.AddComponent<BoxCollider2D>().size = new Vector2(300, 300);
			crab.AddComponent<tk2dSpriteAnimator>();
			crab.SetActive(false);
			return crab.transform;
		}

		// The ring of a roar or freeze-wave effect on its own object: a trigger circle that the effect's growth
		// (to 20 times) spreads over the screen, so the crabs it reaches are hit.
		static object RoarRing()
		{
			if (!(Building("MonsterRoarEffect", "circleCollider") is Component roar)) return Self;
			var ring = roar.GetComponent<CircleCollider2D>() ?? roar.gameObject.AddComponent<CircleCollider2D>();
			ring.radius = 100;
			ring.isTrigger = true;
			return ring;
		}

		// A list's container of rows: a press on a row's button presses it as well, as a scrolling list's content is pressed.
		static Func<object> Rows(string list, string field, string kind)
		{
			return () =>
			{
				var rows = new GameObject(field);
				if (Building(list, field) is Component holder) rows.transform.SetParent(holder.transform, false);
				rows.AddComponent<tk2dUIItem>().registerPressFromChildren = true;
				return rows.AddComponent(Resources.FindType(kind));
			};
		}

		// The crab list's rows, then the prestige row below them.
		static object CrabRows()
		{
			var list = Building("PlayerCreatureUpgradeList", "layoutContainerSizer");
			var rows = Rows("PlayerCreatureUpgradeList", "layoutContainerSizer", "tk2dUILayoutContainerSizer")();
			if (list == null) return rows;
			Set(list, "layoutContainerSizer", rows);
			var prestige = new GameObject("prestigeListItem");
			prestige.transform.SetParent(list.transform, false);
			prestige.AddComponent<tk2dUILayout>();
			prestige.AddComponent(Resources.FindType("PrestigeListItem"));
			return rows;
		}

		// The UI item of the prestige row's button.
		static object PrestigeRowButton()
		{
			var row = Holder("PrestigeListItem");
			return row == null ? null : Get(Get(row, "prestigeButton"), "uiItem");
		}

		// The slide button that launches a stored burrow crab, where a tap at screen point 920 200 presses it:
		// a slide of 300 up (to 920 500) launches.
		static object BurrowCrabButton()
		{
			var button = new GameObject("launchBurrowCrabButton");
			if (Holder("UIManager") is Component ui) button.transform.SetParent(ui.transform, false);
			button.transform.localPosition = new Vector3(380, -760, 0);
			button.AddComponent<BoxCollider>().size = new Vector3(160, 160, 10);
			return button.AddComponent(Resources.FindType("BurrowCrabLaunchButton"));
		}

		// A part of the UI manager's screen that the scene holds hidden until it is shown: the tutorials' sliding
		// message, the new artifact's reveal.
		static Func<object> HiddenUi(string field, string type)
		{
			return () =>
			{
				var part = new GameObject(field);
				if (Holder("UIManager") is Component ui) part.transform.SetParent(ui.transform, false);
				var component = part.AddComponent(Resources.FindType(type));
				part.SetActive(false);
				return component;
			};
		}

		// An artifact list's rows: the sizer of its scrolling content, where the rows are added.
		static object ArtifactRows()
		{
			var list = Building("ArtifactUpgradeList", "layoutContainerSizer");
			var area = list == null ? null : Get(list, "scrollableArea");
			return area == null ? null : area.GetType().GetProperty("ContentLayoutContainer").GetValue(area);
		}

		// The UI manager's artifact list, where the new artifact's reveal flies to.
		static object UiArtifactList()
		{
			var list = Holder("UIManager") is Component ui ? Get(ui, "uiArtifactList") as GameObject : null;
			return list == null ? null : list.GetComponent(Resources.FindType("ArtifactUpgradeList"));
		}

		// An effect's full-screen overlay: a tap anywhere dismisses the effect (or steps it on), as on the new artifact's reveal.
		static Func<object> TapOverlay(string type, string field = "overlay") => () =>
		{
			var overlay = new GameObject(field);
			if (Building(type, field) is Component effect) overlay.transform.SetParent(effect.transform, false);
			overlay.AddComponent<BoxCollider>().size = new Vector3(1080, 1920, 10);
			return overlay.AddComponent<tk2dUIItem>();
		};

		// The parts of the chest pop-up whose opening effect is being built, made here when the pop-up holds none yet.
		static object ChestParts()
		{
			var popUp = SceneFiller.chain[SceneFiller.chain.Count - 2];
			if (!(Get(popUp, "chestCustomCreatureParts") is Array parts) || parts.Length == 0)
			{
				var type = Resources.FindType("ChestCustomCreaturePartUI");
				parts = Array.CreateInstance(type, 3);
				for (int i = 0; i < parts.Length; i++)
				{
					var part = new GameObject("chestCustomCreatureParts[" + i + "]");
					part.transform.SetParent(popUp.transform, false);
					parts.SetValue(part.AddComponent(type), i);
				}
				Set(popUp, "chestCustomCreatureParts", parts);
			}
			return parts;
		}

		// The burrow crab button the UI manager holds.
		static object UiBurrowCrabButton()
		{
			var ui = Holder("UIManager");
			return ui == null ? null : Get(ui, "launchBurrowCrabButton");
		}

		// One node per skill of the skill manager, under the nodes' container: the skill of id 0 is the base node the
		// tree grows from, and each other skill's node is linked with the node of id (id - 1) / 2.
		static object SkillNodes()
		{
			var manager = Holder("SkillTreeManager");
			var type = Resources.FindType("SkillTreeNodeItem");
			var nodes = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
			var byId = new Dictionary<int, Component>();
			foreach (var skill in (IList)Get(Single("SkillManager"), "skillList"))
			{
				int id = (int)Get(skill, "id");
				var node = id == 0 ? (Component)Get(manager, "baseNode") : new GameObject(Get(Get(skill, "settings"), "shortKey") + "Node").AddComponent(type);
				node.transform.SetParent((Transform)Get(manager, "skillNodesContainer"), false);
				node.transform.localPosition = new Vector3(200 * (id % 2 * 2 - 1) * (id > 0 ? 1 : 0), 300 * (int)Math.Log(id + 1, 2), 0);
				Set(node, "skillNodeId", id);
				Set(node, "isBaseNode", id == 0);
				if (byId.TryGetValue((id - 1) / 2, out var parent) && id > 0)
				{
					((IList)Get(node, "adjacentItems")).Add(parent);
					((IList)Get(parent, "adjacentItems")).Add(node);
				}
				byId[id] = node;
				nodes.Add(node);
			}
			return nodes;
		}

		// A text the scene wrote on a text mesh: the mesh shows its key's text in the player's language.
		static void SceneText(object mesh, string key)
		{
			if (!(mesh is Component text)) return;
			var localized = text.gameObject.AddComponent(Resources.FindType("tk2dLocalizedText"));
			Set(localized, "Id", key);
			Set(localized, "SheetName", "Game");
		}

		// A new text mesh under the parent with the text the scene wrote on it.
		static tk2dTextMesh SceneText(Component parent, string name, string key)
		{
			var text = new GameObject(name).AddComponent<tk2dTextMesh>();
			if (parent != null) text.transform.SetParent(parent.transform, false);
			SceneText(text, key);
			return text;
		}

		// The text mesh of a field of the holder being built, with the text the scene wrote on it.
		static Func<object> FieldText(string holder, string field, string key) => () => SceneText(Building(holder, field), field, key);

		// The skill tree's reset buttons with what the scene wrote on them: the price of a reset, and the label shown when
		// it's free, hidden until the button is given a zero cost.
		static Func<object> ResetButton(string holder, bool withPrice) => () =>
		{
			var button = new GameObject("resetButton");
			if (Building(holder, "resetButton") is Component h) button.transform.SetParent(h.transform, false);
			var buy = button.AddComponent(Resources.FindType("BuyButton"));
			if (withPrice) SceneText(Get(Get(buy, "costIconText"), "textMesh"), "ui_text_skilltree_resetcost");
			SceneText(Get(buy, "zeroCostText"), "ui_text_skilltree_resetfree");
			((Component)Get(buy, "zeroCostText")).gameObject.SetActive(false);
			return buy;
		};

		// A message pop-up of the skill tree with the title and message the scene wrote on it.
		static Func<object> SkillTreeMessage(string field, string key) => () =>
		{
			var popUp = new GameObject(field);
			if (Building("SkillTreeManager", field) is Component manager) popUp.transform.SetParent(manager.transform, false);
			popUp.SetActive(false);
			var message = popUp.AddComponent(Resources.FindType("GeneralMessagePopUp"));
			SceneText(Get(message, "titleText"), key + "_title");
			SceneText(Get(message, "messageText"), key + "_message");
			return message;
		};

		// The skill tree's objects nested as the scene holds them: all under skillTreeObject, the tree's and the lab's
		// under their tabs, the node panel's under its sliding transform. Given on the manager's last field, once the
		// others are made; the value is that field's.
		static object SkillTreeLayout()
		{
			var manager = Holder("SkillTreeManager");
			Transform Of(object v) { return v is GameObject go ? go.transform : (v as Component)?.transform; }
			void Under(string parent, string fields)
			{
				foreach (var field in fields.Split(' '))
					foreach (var v in Get(manager, field) is Array a ? (IEnumerable)a : new[] { Get(manager, field) })
						Of(v)?.SetParent(Of(Get(manager, parent)), false);
			}
			var tree = Of(Get(manager, "skillTreeObject"));
			foreach (var child in new List<Transform>(manager.transform.children))
				if (child != tree) child.SetParent(tree, false);
			Under("skillTreeTabObject", "skillNodesContainer skillTreeLinesContainer deselectUiItem selectedHighlight upgradeUiTransform lockedPopUp");
			Under("upgradeUiTransform", "upgradeSpriteIcon upgradeNameText upgradeDescriptionText upgradeButton learnedPanel resetButton");
			Under("skillLabTabObject", "skillLabShopItems skillLabUpgradeItems skillLabUpgradeUI skillLabLockedPopUp");
			return Vector3.one;
		}

		// The gene lab's one-off skills with the calls the scene's events made on a purchase: a free reset of the
		// skill tree, and a refresh of every ability's cooldown.
		static object ShopSkills()
		{
			var type = Resources.FindType("SkillManager").GetField("shopSkillList").FieldType;
			var skills = (IList)JsonConvert.DeserializeObject("[{'id': 1, 'settings': 'Skills/Shop/Reset'}, {'id': 2, 'settings': 'Skills/Shop/Refresh'}]", type, Serial.Json);
			var abilities = "NukePowerUp AutoSpawnPowerUp CriticalPowerUp ExtraAutoCreaturePowerUp ExtraPlayerCreaturePowerUp GoldPowerUp".Split(' ');
			var calls = new[] { new[] { "SkillManager AddFreeReset" }, Array.ConvertAll(abilities, a => a + " ResetCooldown") };
			for (int i = 0; i < skills.Count; i++)
			{
				var callback = new UnityEvent();
				foreach (var call in calls[i])
				{
					var target = call.Split(' ');
					callback.AddListener(() => { var o = Holder(target[0]); o.GetType().GetMethod(target[1]).Invoke(o, null); });
				}
				Set(skills[i], "skillCallback", callback);
			}
			return skills;
		}
	}
}
