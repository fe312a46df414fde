// Stand-in for the game's scene files: the root components of each scene and the serialized values
// (array sizes, resource paths, plain values) that the scenes give. Game types are named by string.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static partial class Scenes
	{
		public static readonly Dictionary<string, string[]> Roots = new Dictionary<string, string[]>
		{
			["Loading"] = new[] { "LoadingManager", "ParseServerInitializer", "AntiCheatHelper" },
			["Main"] = new[] { "GameManager", "TimeManager", "UIManager", "PopUpManager", "ObjectPoolManager", "EffectsManager", "InputManager",
				"CreatureSpawnManager", "DropsManager", "CoinManager", "BackgroundManager", "FairyManager", "PowerUpManager", "TutorialManager",
				"AreaSettingManager", "GameServiceAchievementsHelper", "CoopGameManager", "DailyDungeonGameManager" },
			["Blank"] = new string[0],
		};

		// Marks a field whose component sits on the holder's own object rather than on a child.
		public static readonly object Self = new object();

		// The pop-up kinds the pop-up manager holds, each with the class of its prefab.
		static readonly string[] PopUpKinds = ("MENU SETTINGS ACHIEVEMENTS EVOLUTIONS CRYSTAL STATISTICS CREDITS HELP FOLLOW_US "
				+ "PLAYER_CREATURE_DETAILS AUTO_CREATURE_DETAILS POWERUP_DETAILS ARTIFACT_DETAILS PRESTIGE "
				+ "DAILY_DUNGEON NOT_ENOUGH_GEM DAILY_DUNGEON_REWARD OFFLINE_GOLD MONSTER_GOLD_BOOST FAIRY_AD "
				+ "GENERAL_MESSAGE WELCOME_MESSAGE RATE_APP RESTART CHANGE_ACCOUNT ERROR FAIRY_OFFER INTERNET_REQUIRED "
				+ "TOURNAMENT FAIRY_OFFER_SPECIAL FAIRY_OFFER_CHARGER_CRAB FAIRY_OFFER_IAP_DISCOUNT "
				+ "FAIRY_OFFER_IAP_BUNDLE FAIRY_OFFER_CLAW_OF_MIDAS SPECIAL_CREATURE_DETAILS RESTORE_SUCCESSFUL GIFT "
				+ "LOGIN_EXIST_ERROR CHANGE_NAME AUTOSIZE_MESSAGE TOURNAMENT_PRESTIGE TOURNAMENT_INTERNET_REQUIRED "
				+ "TOURNAMENT_LEAVE_CONFIRM PEARL_VALUE_PACK_LIMITED_OFFER LANGUAGES ERROR_CODE "
				+ "GARNET_GEMS_PACK_LIMITED_OFFER SERVER_GIFT BUY_SKIN ENTRY_GIFT EASTER_EVENT COOP_BATTLE_START "
				+ "COOP_BATTLE_WIN COOP_BATTLE_FAIL COOP_MAIN CUSTOM_CREATURE_DETAILS COOP_REPTILE COOP_ALLIES "
				+ "COOP_CHEST TOURNAMENT_CLAIM_OLD CHEATER CUSTOM_CREATURE_UNLOCKED COOP_EVENTCHEST "
				+ "GEMS_PACK_LIMITED_OFFER COOP_EVENTCHEST_ENDED COMPENSATION COOP2_EVENT SNOWFLAKE_AD "
				+ "EVENTINSTANTCHEST DYNAMIC_REWARD IDOLQUEST DAILY_DUNGEON_FAIL DAILY_DUNGEON_WIN EVENTBUG_BURSTSPAWN "
				+ "EVENTBUG_REWARDS KINGMOUNT_PREMIUM_SKILL ANCIENT_SCARAB_POPUP OFFLINE_PROGRESS "
				+ "EVMEVAN_CRAB_LIMITED_OFFER EVMEVAN_CRAB_LIMITED_OFFER_PROMO VIP_PACK_OFFER VIP_PACK_CLAIM "
				+ "VIP_PACK_OFFER_PROMO TOURNAMENT_TIER_INFO TOURNAMENT_TIER_PROMOTION TOURNAMENT_TIER_UPDATE "
				+ "TOURNAMENT_TIER_UPDATE_REWARDS").Split(' ');
		static readonly string[] PopUpClasses = ("MenuPopUp SettingsPopUp AchievementsPopUp EvolutionPopUp CrystalsPopUp StatisticsPopUp CreditsPopUp HelpPopUp FollowUsPopUp "
				+ "PlayerCreatureDetailsPopUp AutoCreatureDetailsPopUp PowerUpDetailsPopUp ArtifactPopUp PrestigePopUp "
				+ "DailyDungeonPopUp NotEnoughGemPopUp DailyDungeonRewardsPopUp OfflineGoldPopUp MonsterGoldBoostPopUp "
				+ "FairyAdPopUp GeneralMessagePopUp PopUp RateAppPopUp RestartPopUp ChangeAccountPopUp PopUp "
				+ "FairyOfferPopUp PopUp TournamentPopUp FairyOfferPopUp FairyOfferPopUp FairyOfferPopUp "
				+ "FairyBundleOfferPopUp FairyOfferPopUp SpecialCreatureDetailsPopUp PopUp GiftPopUp PopUp "
				+ "ChangeNamePopUp AutoSizeMessagePopUp PrestigePopUp PopUp TournamentLeaveConfirmPopUp "
				+ "PearlValuePackOfferPopUp LanguagesPopUp ErrorCodePopUp GarnetGemsPackOfferPopUp ServerGiftPopUp "
				+ "BuySkinPopUp EntryGiftPopUp EasterEventPopUp CoopBattleStartPopUp CoopBattleWinPopUp "
				+ "CoopBattleFailPopUp CoopMainPopUp CustomCreatureDetailsPopUp CoopReptilePopUp CoopAlliesPopUp "
				+ "CoopChestPopUp TournamentClaimOldPopUp PopUp CustomCreatureUnlockedPopUp CoopEventChestPopUp "
				+ "GemsPackOfferPopUp PopUp CompensationPopUp Coop2EventPopUp EventFairyRewardPopUp "
				+ "EventInstantChestPopUp DynamicRewardPopUp IdolQuestPopup DailyDungeonBattleFailPopUp "
				+ "DailyDungeonBattleWinPopUp PremiumBurstSpawnPopup EventBugRewardPopup BuyKingMountSkillPopup "
				+ "AncientScarabPopup OfflineProgressPopUp EvmevanCrabOfferPopUp EvmevanCrabOfferPopUp VipPackOfferPopUp VipPackClaimPopUp VipPackOfferPopUp TournamentTierInfoPopUp TournamentTierPromotionPopUp PopUp PopUp").Split(' ');

		// Texts the scene wrote on pop-ups that hold no field for them: the pop-up's kind = its texts, each its name (after the
		// button it sits on, if any), then its key.
		static readonly Dictionary<string, string[]> PopUpTexts = new Dictionary<string, string[]>
		{
			["CHEATER"] = new[] { "titleText ui_popup_cheater_title", "messageText ui_popup_cheater_message" },
			["TOURNAMENT_LEAVE_CONFIRM"] = new[] { "messageText ui_popup_tournamentleave_message", "yesButton/buttonText ui_text_yes", "noButton/buttonText ui_text_no" },
			["WELCOME_MESSAGE"] = new[] { "titleText ui_popup_welcome_title", "messageText ui_popup_welcome_message" },
			["ERROR"] = new[] { "titleText ui_text_genericerror_title", "messageText ui_text_genericerror_desc" },
			["INTERNET_REQUIRED"] = new[] { "titleText ui_popup_internetrequired_title", "messageText ui_popup_internetrequired_message" },
			["RESTORE_SUCCESSFUL"] = new[] { "titleText ui_popup_restore_title", "messageText ui_popup_restore_message" },
			["TOURNAMENT_INTERNET_REQUIRED"] = new[] { "titleText ui_popup_tournament_text_connectionerror", "messageText ui_popup_tournamentinternet_message" },
			["COOP_EVENTCHEST_ENDED"] = new[] { "titleText ui_popup_eventchestended_title", "messageText ui_popup_eventchestended_message" },
			["TOURNAMENT_TIER_UPDATE"] = new[] { "titleText ui_popup_tierupdate_title", "messageText ui_popup_tierupdate_message" },
			["RESTART"] = new[] { "titleText ui_popup_restart_title", "messageText ui_popup_restart_message" },
			["CHANGE_ACCOUNT"] = new[] { "titleText ui_popup_changeaccount_title", "messageText ui_popup_changeaccount_message",
				"yesButton/buttonText ui_text_yes", "noButton/buttonText ui_text_no" },
		};

		internal static void AddPopUpTexts(Component holder)
		{
			if (holder.GetType().Name != "PopUpManager") return;
			var popUps = (Array)Get(holder, "popUpListValues");
			foreach (var kind in PopUpTexts)
				foreach (var text in kind.Value)
				{
					var popUp = popUps.GetValue(Array.IndexOf(PopUpKinds, kind.Key)) as Component;
					var name = text.Split(' ')[0];
					int slash = name.LastIndexOf('/');
					SceneText(slash < 0 ? popUp : popUp.transform.Find(name.Remove(slash)), name.Substring(slash + 1), text.Split(' ')[1]);
				}
		}

		static readonly string IdolSubMissions = "['Missions/IdolSub/Clicks', 'Missions/IdolSub/Depth', 'Missions/IdolSub/Fairies', 'Missions/IdolSub/Abilities', 'Missions/IdolSub/Upgrades']";

		// The transform of a button the UI manager holds, for a field that points at it.
		static Func<object> UiButton(string field, int index = -1)
		{
			return () =>
			{
				var ui = Object.FindObjectOfType(Resources.FindType("UIManager"));
				var v = ui == null ? null : ui.GetType().GetField(field).GetValue(ui);
				return ((index < 0 ? v : (v as Array)?.GetValue(index)) as Component)?.transform;
			};
		}

		// One idol quest's sub-mission rows in its content, each titled by its objective's text, which the pop-up formats with the target.
		static Func<object> IdolSubMissionRows(string list, string content) => () =>
		{
			var t = Resources.FindType("IdolSubMissionUI");
			var f = t.GetField("objective");
			var popUp = Building("IdolQuestPopup", list);
			var parent = popUp == null ? null : Get(popUp, content) as GameObject;
			var rows = Array.CreateInstance(t, 5);
			var objectives = "Clicks DepthAdvanced FairiesCollected AbilitiesUsed CrabLevelUpgraded".Split(' ');
			for (int i = 0; i < rows.Length; i++)
			{
				var row = new GameObject("subMission" + objectives[i]);
				if (parent != null) row.transform.SetParent(parent.transform, false);
				var ui = row.AddComponent(t);
				f.SetValue(ui, Enum.Parse(f.FieldType, objectives[i]));
				var title = Get(ui, "titleLocalizedText");
				Set(title, "Id", "ui_idolquest_" + objectives[i].ToLowerInvariant());
				Set(title, "SheetName", "Game");
				Set(title, "autoInitialize", false);
				rows.SetValue(ui, i);
			}
			return rows;
		};

		// The layer of the colliders that take taps in a co-op or dungeon fight.
		const int TapBlockLayer = 10;

		// "Type.field" = an int (array or list size), a resource path (string) for an asset field,
		// JSON (string) for a data field, Self, a Func<object> that makes the value, a value of the field's own type, or names (string[])
		// for the items of an array: enum values, component classes or resource paths.
		public static readonly Dictionary<string, object> Fields = new Dictionary<string, object>
		{
			["ParseServerInitializer.serverSettings"] = "[{'server': 'http://localhost/parse', 'applicationId': 'local', 'dotNetKey': 'local'}]",
			["PopUpManager.popUpListKeys"] = PopUpKinds,
			["PopUpManager.initOrderList"] = PopUpKinds,
			["PopUpManager.popUpListValues"] = PopUpClasses,
			["SpriteButton.uiItem"] = Self,
			["UIManager.uiMenuTabButtons"] = 5,
			["EvolutionPopUp.tabButtons"] = 3,
			["EvolutionPopUp.tabs"] = 3,
			["NotEnoughGemPopUp.items"] = 2,
			["DailyDungeonRewardsPopUp.crystalParticles"] = 2,
			["AncientScarabPopup.shadowRenderers"] = 2,
			["CoopGameManager.coopModeCameras"] = 1,
			["KingMount.legTransforms"] = 6,
			["KingMount.handsTransforms"] = 2,
			["KingMount.lightningPoints"] = 3,
			["KingMount.shellSprites"] = 2,
			["KingMount.wingAnimators"] = 2,
			["KingMount.bodyAnimators"] = 1,
			["KingMountKingCrab.clawTransforms"] = 2,
			["KingMountKingCrab.legTransforms"] = 2,
			["GunnerCrab.bodyAnimators"] = 1,
			["GunnerCrab.handsTransform"] = 2,
			["LaserCrab.bodyAnimators"] = 1,
			["LaserCrab.handsTransforms"] = 2,
			["NewArtifactEffect.glowSprites"] = 1,
			["PrestigeEffect.crabSprite"] = 3,
			["PrestigeEffect.vacuumEffectPrefab"] = new[] { "ParticleSystem" },
			["VoltronCrabEffect.crabContainers"] = 1,
			["VoltronCrabEffect.crabSpawnVisualEffects"] = 1,
			["MonsterAnimationController.eyesHitSpriteAnimation"] = 2,
			["CrystalManager.amethystCrystalSprites"] = 10,
			["CrystalManager.emeraldCrystalSprites"] = 10,
			["CrystalManager.garnetCrystalSprites"] = 10,
			["CoinManager.randomCoinSprite"] = 1,
			["PowerUpManager.powerUps"] = new[] { "NukePowerUp", "AutoSpawnPowerUp", "CriticalPowerUp", "ExtraAutoCreaturePowerUp", "ExtraPlayerCreaturePowerUp", "GoldPowerUp" },
			["PowerUpManager.skillButtons"] = 6,
			["GameVersion.versionNumber"] = "1.0.0",
			["GameVersion.versionCode"] = 1,
			["GameVersion.saveVersionNumber"] = 46,
			["AreaSettingManager.startingAreaSettings"] = new[] { "Areas/Beach", "Areas/Reef", "Areas/Cave", "Areas/Trench" },
			["AreaSettingManager.allAreaSettings"] = "Areas",
			["BackgroundManager.tileSize"] = 1024f,
			["BackgroundManager.tournamentBackgroundTileSize"] = 1024f,
			["BackgroundManager.backgroundTilePrefab"] = "Backgrounds/Tile",
			["BackgroundManager.tournamentBackgroundTilePrefab"] = "Backgrounds/Tile",
			["AchievementsManager.achievementDataList"] = "Achievements",
			["AchievementsManager.specialTournamentsJoinedAchievementData"] = "Achievements/Special/TournamentsJoined",
			["EventsManager.eventDataList"] = "Events",
			["MissionManager.watchAdMissionData"] = "Missions/WatchAd",
			["MissionManager.eventMissionData"] = "Missions/Event",
			["MissionManager.coopEventMissionData"] = "Missions/CoopEvent",
			["MissionManager.coop2EventMissionData"] = "Missions/Coop2Event",
			["MissionManager.goldenRayIdolQuest"] = "{'mainMissionData': 'Missions/GoldenRayIdol', 'subMissionData': " + IdolSubMissions + "}",
			["MissionManager.burrowerCrabIdolQuest"] = "{'mainMissionData': 'Missions/BurrowerIdol', 'subMissionData': " + IdolSubMissions + "}",
			["MissionManager.evmevanMiniCrabIdolQuest"] = "{'mainMissionData': 'Missions/MiniCrabIdol', 'subMissionData': " + IdolSubMissions + "}",
			["NukePowerUp.powerUpData"] = "PowerUps/Nuke",
			["AutoSpawnPowerUp.powerUpData"] = "PowerUps/AutoSpawn",
			["CriticalPowerUp.powerUpData"] = "PowerUps/Critical",
			["ExtraAutoCreaturePowerUp.powerUpData"] = "PowerUps/ExtraAutoCreature",
			["ExtraPlayerCreaturePowerUp.powerUpData"] = "PowerUps/ExtraPlayerCreature",
			["GoldPowerUp.powerUpData"] = "PowerUps/Gold",
			["SkillManager.skillList"] = "[{'id': 0, 'learned': true, 'settings': 'Skills/Root'}, {'id': 1, 'settings': 'Skills/Damage'}, "
				+ "{'id': 2, 'settings': 'Skills/Gold'}, {'id': 3, 'settings': 'Skills/Critical'}]",
			["SkillManager.upgradeSkillList"] = "[{'id': 1, 'settings': 'Skills/Upgrade/Damage'}, {'id': 2, 'settings': 'Skills/Upgrade/Gold'}]",
			["SkillTreeManager.skillLabShopItems"] = 2,
			["SkillTreeManager.skillLabUpgradeItems"] = 2,
			["CustomCreatureManager.partSettingsList"] = "CustomCreatures",
			["CustomCreatureManager.commonWeight"] = 6,
			["CustomCreatureManager.rareWeight"] = 3,
			["CustomCreatureManager.legendaryWeight"] = 1,
			["ProgressRuler.numberOfMetrics"] = 5,
			["UIManager.uiPlayerCreatureList"] = new[] { "PlayerCreatureUpgradeList" },
			["UIManager.uiAutoCreatureList"] = new[] { "AutoCreatureUpgradeList" },
			["UIManager.uiPowerUpList"] = new[] { "PowerUpUpgradeList" },
			["UIManager.uiArtifactList"] = new[] { "ArtifactUpgradeList" },
			["UIManager.uiShop"] = new[] { "ShopMenuList" },
			["LoadingManager.loadingText"] = new[] { "tk2dLocalizedFont" },
			["UpgradeButton.upgradeLevels"] = 1,
			["PlayerCreatureUpgradeListItem.evolutionChoices"] = 2,
			["ArtifactPopUp.statsText"] = 2,
			["SpecialCreatureDetailsPopUp.skinSelectionButtons"] = 3,
			["AutoCreatureDetailsPopUp.skillTexts"] = 3,
			["PlayerCreatureUpgradeListItem.uiLayout"] = Self,
			["AutoCreatureUpgradeListItem.uiLayout"] = Self,
			["SpecialCreatureUpgradeListItem.uiLayout"] = Self,
			["ArtifactItem.uiLayout"] = Self,
			["PowerUpUpgradeListItem.uiLayout"] = Self,
			["Creature.thisTransform"] = Self,
			["Coop2EventPopUp.missionItemPrefab"] = new[] { "EventMissionItem" },
			["CoopBattleWinPopUp.listItemPrefab"] = new[] { "CoopHelperListItem" },
			["FacebookShareObject.mutationItemPrefab"] = new[] { "ShareMutationItem" },
			["TournamentClaimOldPopUp.leaderboardItemPrefab"] = new[] { "TournamentLeaderboardItem" },
			["UIManager.idolQuestButton"] = new[] { "IdolQuestSpriteButton" },
			["FloatingText.textMesh"] = Self,
			["FloatingText.thisTransform"] = Self,
			["IntroductionController.cameraTransform"] = new[] { "Camera" },
			["KingMount.laserSpawnPoints"] = 6,
			["KingMount.laserPrefab"] = new[] { "LaserWithMesh" },
			["PowerUpDetailsPopUp.talentItemPrefab"] = new[] { "PowerUpDetailsPopUpTalentItem", "tk2dUIItem" },
			["GunnerCrab.gunPointTransform"] = 2,
			["LoadingManager.tongue"] = new[] { "Animation" },
			["IntroductionController.tongue"] = new[] { "Animation" },
			["CoopGameManager.tongue"] = new[] { "Animation" },
			["AvatarTabUI.customCreaturePartsUiPrefab"] = new[] { "CustomCreaturePartUI" },
			["AvatarTabUI.tabButtons"] = 4,
			["CollectionTabUI.customCreaturePartsUiPrefab"] = new[] { "CollectionItemUI" },
			["IdolQuestPopup.goldenRayIdolPiecesUI"] = 5,
			["IdolQuestPopup.burrowerCrabIdolPiecesUI"] = 5,
			["IdolQuestPopup.evmevanMiniIdolPiecesUI"] = 5,
			["tk2dLocalizedText.textMesh"] = Self,
			["IdolQuestPopup.goldenRaySubMissionUIList"] = IdolSubMissionRows("goldenRaySubMissionUIList", "goldenRayContent"),
			["IdolQuestPopup.burrowerCrabSubMissionUIList"] = IdolSubMissionRows("burrowerCrabSubMissionUIList", "burrowerCrabContent"),
			["IdolQuestPopup.evmevanMiniSubMissionUIList"] = IdolSubMissionRows("evmevanMiniSubMissionUIList", "evmevanMiniCrabContent"),
			["UIManager.upgradeMenuButton"] = new[] { "tk2dUILayout", "SpriteButton" },
			["TutorialManager.openSettingsMenuButton"] = UiButton("settingsMenuButton"),
			["TutorialManager.openUpgradeMenuButton"] = UiButton("upgradeMenuButton"),
			["TutorialManager.openSkillTreeButton"] = UiButton("skillTreeButton"),
			["TutorialManager.openQueenTabButton"] = UiButton("uiMenuTabButtons", 1),
			["TutorialManager.openPowerUpTabButton"] = UiButton("uiMenuTabButtons", 2),
			["TutorialManager.artifactsTabButton"] = UiButton("uiMenuTabButtons", 3),
			["TutorialManager.openShopTabButton"] = UiButton("uiMenuTabButtons", 4),
			["TutorialManager.tournamentSideButton"] = UiButton("joinTournamentButton"),
			["InputManager.tapCollider"] = new Vector3(100000, 100000, 1),
			["EffectsManager.effectEditorSettings"] = (Func<object>)EffectList,
			["MonsterRoarEffect.thisTransform"] = Self,
			["MonsterRoarEffect.circleCollider"] = (Func<object>)RoarRing,
			["DropsManager.dropsLayerMask"] = (LayerMask)(1 << 9),
			["DropsManager.pickUpRadius"] = 80f,
			["ColorSettingManager.uiTextCrabFamily1Color"] = new Color(0.75f, 0.45f, 1f),
			["ColorSettingManager.uiTextCrabFamily2Color"] = new Color(0.3f, 0.9f, 0.45f),
			["ColorSettingManager.uiTextCrabFamily3Color"] = new Color(1f, 0.3f, 0.35f),
			["ColorSettingManager.uiStatHighlightColor"] = new Color(1f, 0.85f, 0.2f),
			["ColorSettingManager.uiStatHighlightColor2"] = new Color(0.4f, 1f, 0.4f),
			["ColorSettingManager.uiNameColor"] = new Color(0.5f, 0.85f, 1f),
			["ColorSettingManager.uiQueenDPSToDmgColor"] = new Color(1f, 0.6f, 0.2f),
			["ColorSettingManager.uiWhiteArtifactColor"] = new Color(1f, 1f, 1f),
			["ColorSettingManager.uiPurpleArtifactColor"] = new Color(0.75f, 0.45f, 1f),
			["ColorSettingManager.uiGreenArtifactColor"] = new Color(0.3f, 0.9f, 0.45f),
			["ColorSettingManager.uiRedArtifactColor"] = new Color(1f, 0.3f, 0.35f),
			["ColorSettingManager.uiOfferHighlightColor"] = new Color(1f, 0.85f, 0.2f),
			["ColorSettingManager.uiTournamentLeaderboardItemBackgroundColor"] = new Color(0.2f, 0.3f, 0.5f),
			["ColorSettingManager.uiCurrentTournamentLeaderboardItemBackgroundColor"] = new Color(0.9f, 0.7f, 0.2f),
			["ColorSettingManager.uiTournamentLeaderboardItemProgressColor"] = new Color(1f, 1f, 1f),
			["ColorSettingManager.uiCurrentTournamentLeaderboardItemProgressColor"] = new Color(0.2f, 0.2f, 0.2f),
			["ColorSettingManager.uiSkillTreeCannotLearnColor"] = new Color(0.4f, 0.4f, 0.4f),
			["ColorSettingManager.uiSkillTreeCanLearnColor"] = new Color(1f, 1f, 1f),
			["ColorSettingManager.uiSkillTreeHasLearnedColor"] = new Color(1f, 0.85f, 0.2f),

			// Menu, settings, account, texts, gifts, achievements.
			// The menu steps back while a screen it opened is shown, and comes back to the front after it.
			["MenuPopUp.canMinimize"] = true,
			["SettingsPopUp.willMinimizeBelow"] = true,
			["AchievementsPopUp.willMinimizeBelow"] = true,
			["StatisticsPopUp.willMinimizeBelow"] = true,
			["EvolutionPopUp.willMinimizeBelow"] = true,
			["CrystalsPopUp.willMinimizeBelow"] = true,
			["LanguagesPopUp.willMinimizeBelow"] = true,
			["FollowUsPopUp.willMinimizeBelow"] = true,
			["CreditsPopUp.willMinimizeBelow"] = true,
			["HelpPopUp.willMinimizeBelow"] = true,
			["NotificationUI.tk2dToggle"] = (Func<object>)NotificationToggle,
			["CrystalsPopUp.set1Items"] = 10,
			["CrystalsPopUp.set2Items"] = 10,
			["CrystalsPopUp.set3Items"] = 10,
			["EvolutionPopUp.familyCountText"] = 3,
			["EvolutionPopUp.familyBonusDamageText"] = 3,
			["EvolutionPopUp.evolutionDataInfoStatsText"] = 2,
			["EvolutionPopUp.scrollableAreas"] = 3,
			["EvolutionPopUp.amethystItems"] = EvolutionRows(0, "krill"),
			["EvolutionPopUp.emeraldItems"] = EvolutionRows(1, "crab"),
			["EvolutionPopUp.garnetItems"] = EvolutionRows(2, "lobster"),
			["EvolutionPopUpItem.uiItem"] = Self,
			["AchievementListItem.uiLayout"] = Self,
			["AchievementListItem.starSprites"] = 3,
			["ProfanityChecker.assetPath"] = "Profanity",
			["ProfanityChecker.loadAsset"] = true,
			["CreditsPopUp.logoPrefabPath"] = "Credits/Logo",
			["CreditsPopUp.endLogoPrefabPath"] = "Credits/EndLogo",
			["CreditsPopUp.creditData"] = "[{'titleLocalizedId': 'ui_popup_credits_title_developer', 'names': ['Evmevan']}]",
			["ChangeNamePopUp.messageTextObj"] = (Func<object>)(() => ((Component)FieldText("ChangeNamePopUp", "messageTextObj", "ui_popup_changename_message")()).gameObject),
			["ServerGiftPopUp.titleText"] = FieldText("ServerGiftPopUp", "titleText", "ui_popup_gift_title_0"),
			// The personal gift's button label, which it keeps as the gift passes none.
			["GiftPopUp.buttonText"] = FieldText("GiftPopUp", "buttonText", "ui_text_collectreward"),
			// The server gift's button takes the gift as it closes the pop-up.
			["ServerGiftPopUp.closeButton"] = (Func<object>)(() =>
			{
				var button = new GameObject("closeButton");
				if (Building("ServerGiftPopUp", "closeButton") is Component popUp) button.transform.SetParent(popUp.transform, false);
				SceneText(button.transform, "buttonText", "ui_text_collectreward");
				return button.AddComponent(Resources.FindType("SpriteButton"));
			}),

			// Abilities, prestige, skill tree, creature details, artifacts, tutorials.
			["NukePowerUp.defaultDuration"] = 2f, ["NukePowerUp.defaultCooldown"] = 300f,
			["NukePowerUp.damageMultiplierBase"] = 20, ["NukePowerUp.damageMultiplierIncreasePerLevel"] = 5, ["NukePowerUp.talentMotherCrablingCount"] = 5,
			["NukePowerUp.talentCommanderSpeedIncrease"] = 0.25f, ["NukePowerUp.talentCommanderDamageIncrease"] = 0.5f,
			["NukePowerUp.talentGuardianDodgeIncrease"] = 0.2f, ["NukePowerUp.talentGuardianDamageMultiplier"] = 10,
			["NukePowerUp.crabTransform"] = (Func<object>)NukeCrab, ["NukePowerUp.crabClawTransform"] = new[] { "tk2dSpriteAnimator" },
			["AutoSpawnPowerUp.defaultDuration"] = 30f, ["AutoSpawnPowerUp.defaultCooldown"] = 600f,
			["AutoSpawnPowerUp.spawnsPerSecondBase"] = 5, ["AutoSpawnPowerUp.spawnsPerSecondIncreasePerLevel"] = 0,
			["AutoSpawnPowerUp.damageIncreaseBase"] = 0, ["AutoSpawnPowerUp.damageIncreasePerLevel"] = 10,
			["CriticalPowerUp.defaultDuration"] = 30f, ["CriticalPowerUp.defaultCooldown"] = 900f,
			["CriticalPowerUp.criticalRateBase"] = 30, ["CriticalPowerUp.criticalRateIncreasePerLevel"] = 2,
			["CriticalPowerUp.talentConstantDamagePerSecond"] = 0.5f, ["CriticalPowerUp.talentSlowAttackCooldownSpeed"] = 0.5f,
			["CriticalPowerUp.talentCriticalDamageIncreaseAmount"] = 1f,
			["ExtraAutoCreaturePowerUp.defaultDuration"] = 30f, ["ExtraAutoCreaturePowerUp.defaultCooldown"] = 1200f,
			["ExtraAutoCreaturePowerUp.damageIncreaseBase"] = 2, ["ExtraAutoCreaturePowerUp.damageIncreasePerLevel"] = 1,
			["ExtraAutoCreaturePowerUp.talentIncreasedSpawnSpeedMultiplier"] = 0.5f, ["ExtraAutoCreaturePowerUp.talentIncreasedDurationMultiplier"] = 0.5f,
			["ExtraAutoCreaturePowerUp.talentIncreasedVsBossMultiplier"] = 1f,
			["ExtraPlayerCreaturePowerUp.defaultDuration"] = 30f, ["ExtraPlayerCreaturePowerUp.defaultCooldown"] = 900f,
			["ExtraPlayerCreaturePowerUp.damageIncreaseBase"] = 0, ["ExtraPlayerCreaturePowerUp.damageIncreasePerLevel"] = 10,
			["ExtraPlayerCreaturePowerUp.talentIncreasedDurationMultiplier"] = 0.5f, ["ExtraPlayerCreaturePowerUp.talentSpeedMultiplier"] = 50,
			["GoldPowerUp.defaultDuration"] = 30f, ["GoldPowerUp.defaultCooldown"] = 1800f,
			["GoldPowerUp.goldMultiplierBase"] = 0.1f, ["GoldPowerUp.goldMultiplierIncreasePerLevel"] = 0.02f, ["GoldPowerUp.tapCooldown"] = 0.1f,
			["GoldPowerUp.talentIncreasedGoldMultiplier"] = 0.5f, ["GoldPowerUp.talentGoldOnMonsterDieMultiplier"] = 1f,
			["GoldPowerUp.talentDamageByGoldMultiplier"] = 1f, ["GoldPowerUp.activateSpecialMinimumMultiplier"] = 0.5f,
			["PowerUpManager.launchBurrowCrabButton"] = (Func<object>)UiBurrowCrabButton, ["UIManager.launchBurrowCrabButton"] = (Func<object>)BurrowCrabButton,
			["BurrowCrabLaunchButton.slideMaxDistance"] = 300f, ["BurrowCrabLaunchButton.clickTriggerPercentage"] = 0.9f, ["BurrowCrabLaunchButton.backgroundMaxAlpha"] = 1f, ["BurrowCrabLaunchButton.textMaxAlpha"] = 1f,
			["PlayerCreatureUpgradeList.layoutContainerSizer"] = (Func<object>)CrabRows,
			["AutoCreatureUpgradeList.scrollableArea"] = Rows("AutoCreatureUpgradeList", "scrollableArea", "tk2dUIScrollableArea"),
			["PowerUpUpgradeList.scrollableArea"] = Rows("PowerUpUpgradeList", "scrollableArea", "tk2dUIScrollableArea"),
			["PrestigeListItem.prestigeButton"] = new[] { "PrestigeButton" },
			["PrestigeListItem.parentLayout"] = (Func<object>)(() => Get(Holder("PlayerCreatureUpgradeList"), "layoutContainerSizer")),
			["TutorialManager.prestigeButton"] = (Func<object>)PrestigeRowButton,
			["UIManager.slidingMessage"] = HiddenUi("slidingMessage", "SlidingMessage"),
			["SkillTreeManager.lockedPopUp"] = SkillTreeMessage("lockedPopUp", "ui_popup_skilltreelocked"),
			["SkillTreeManager.skillLabLockedPopUp"] = SkillTreeMessage("skillLabLockedPopUp", "ui_popup_skilllablocked"),
			["SkillTreeManager.skillLabUnlockedPopUp"] = SkillTreeMessage("skillLabUnlockedPopUp", "ui_popup_skilllabunlocked"),
			["GeneralMessagePopUp.closeButtonText"] = FieldText("GeneralMessagePopUp", "closeButtonText", "ui_text_ok"),
			["SkillTreeManager.resetButton"] = ResetButton("SkillTreeManager", true), ["ResetSkillTreePopUp.resetButton"] = ResetButton("ResetSkillTreePopUp", false),
			["ArtifactSetCompleteEffect.textMesh"] = FieldText("ArtifactSetCompleteEffect", "textMesh", "ui_text_artifactset_complete"),
			["SkillTreeManager.skillNodes"] = (Func<object>)SkillNodes, ["SkillTreeManager.shadowBigScale"] = (Func<object>)SkillTreeLayout,
			["SkillTreeNodeItem.uiItem"] = Self, ["SkillTreeNodeItem.circleCollider"] = Self,
			["PlayerCreatureDetailsPopUp.evolutionItems"] = 2, ["PlayerCreatureDetailsPopUp.evolutionDetailsStatsText"] = 2,
			["PlayerCreatureEvolutionChoiceItem.evolutionBonusStats"] = 2,
			["GemRerollEffect.overlay"] = TapOverlay("GemRerollEffect"), ["EvolutionGildEffect.overlayUiItem"] = TapOverlay("EvolutionGildEffect", "overlayUiItem"),
			["ArtifactUpgradeListItem.uiLayout"] = Self, ["ArtifactUpgradeList.layoutContainerSizer"] = (Func<object>)ArtifactRows,
			["UIManager.newArtifactEffect"] = HiddenUi("newArtifactEffect", "NewArtifactEffect"),
			["NewArtifactEffect.overlay"] = TapOverlay("NewArtifactEffect"), ["NewArtifactEffect.artifactUpgradeList"] = (Func<object>)UiArtifactList,
			["KingMount.defaultCooldown"] = 1800f,
			["SkillManager.shopSkillList"] = (Func<object>)ShopSkills,

			// Shop, offers, VIP, fairies, offline gold, ads, skins, butterfly event.
			// The shop list's two fixed rows: the VIP pack first, restore purchases (kept after the shop items).
			["ShopMenuList.scrollableArea"] = (Func<object>)(() =>
			{
				var area = new GameObject("scrollableArea").AddComponent<tk2dUIScrollableArea>();
				area.transform.SetParent(((Component)Object.FindObjectOfType(Resources.FindType("ShopMenuList"))).transform, false);
				foreach (var row in new[] { "VipPackListItem", "RestorePurchasesListItem" })
				{
					var go = new GameObject(row);
					go.transform.SetParent(area.contentContainer.transform, false);
					area.ContentLayoutContainer.AddLayout(go.AddComponent<tk2dUILayout>(), tk2dUILayoutItem.FixedSizeLayoutItem());
					go.AddComponent(Resources.FindType(row));
				}
				return area;
			}),
			["GemsPackOfferPopUp.gemSetPromoIAPItems"] = 1,
			["GemSetPromoIAPItem.productId"] = "com.evmevan.crabwar.amethystgemset",
			// A fairy flies its path until tapped; it is never picked up by itself.
			["Fairy.autoPickupTime"] = 0f,
			// The gold boost button counts down the power-up manager's own boost.
			["UIManager.monsterGoldBoostButton"] = new[] { "MonsterGoldBoostButton" },
			["MonsterGoldBoostButton.powerUp"] = (Func<object>)(() => ManagerPowerUp("monsterGoldBoostSpecialPowerUp", "MonsterGoldBoostSpecialPowerUp")),
			["MonsterGoldBoostSpecialPowerUp.defaultDuration"] = 14400f,
			["PowerUpManager.massiveGoldSpecialPowerUp"] = (Func<object>)(() => ManagerPowerUp("massiveGoldSpecialPowerUp", "MassiveGoldSpecialPowerUp")),
			["PowerUpManager.instantKillSpecialPowerUp"] = (Func<object>)(() => ManagerPowerUp("instantKillSpecialPowerUp", "InstantKillSpecialPowerUp")),
			["PowerUpManager.refreshSkillSpecialPowerUp"] = (Func<object>)(() => ManagerPowerUp("refreshSkillSpecialPowerUp", "RefreshSkillSpecialPowerUp")),
			["MassiveGoldSpecialPowerUp.monsterGoldMultiplier"] = 200f,
			["AutoTapSpecialPowerUp.defaultDuration"] = 30f,
			["GoldenMonsterBoostPowerUp.defaultDuration"] = 30f,
			["PowerUpManager.speedBoostPowerUp"] = (Func<object>)(() => ManagerPowerUp("speedBoostPowerUp", "SpeedBoostPowerUp", 30f)),
			["SpeedBoostPowerUp.speedIncrease"] = 50,
			// A shop row is a list item of its own, holding its buy buttons.
			["ShopMenuListItem.uiLayout"] = (Func<object>)(() =>
			{
				var row = SceneFiller.chain[SceneFiller.chain.Count - 1];
				if (Get(row, "uiLayout") != null) return null;
				row.gameObject.AddComponent<tk2dUIItem>();
				return row.gameObject.AddComponent<tk2dUILayout>();
			}),
			["OfflineGoldEffect.coinCount"] = 10,
			["OfflineGoldEffect.spawnDuration"] = 0.5f,
			["OfflineGoldEffect.randomCoinSprite"] = 1,
			["EasterEventRewardEffect.overlay"] = TapOverlay("EasterEventRewardEffect"),

			// Daily dungeon, tournament, co-op, idol quest, monthly event.
			["CoopInputManager.tapCollider"] = new Vector3(100000, 100000, 1),
			["CoopInputManager.tapBlockLayer"] = (LayerMask)(1 << TapBlockLayer),
			["DailyDungeonPopUp.items"] = 7,
			// A lightning bug moves as a whole; its tap receiver sits on its 150-unit tap collider, made just before it, on the layer that takes taps.
			["LightningBug.thisTransform"] = Self,
			["LightningBug.tapCollider"] = new Vector3(150, 150, 1),
			["LightningBug.inputReceiver"] = (Func<object>)(() =>
			{
				var tapCollider = Engine.objects.FindLast(g => g.name == "tapCollider");
				tapCollider.layer = TapBlockLayer;
				return tapCollider.AddComponent(Resources.FindType("CoopInputReceiver"));
			}),
			["CoopInputReceiver.sourceCollider"] = Self,
			// The co-op tutorial's three helper crabs stand just below its monster, hidden until they join.
			["CoopGameManager.tutorialHelperCreatures"] = (Func<object>)(() =>
			{
				var kind = Resources.FindType("CustomCreature");
				var helpers = Array.CreateInstance(kind, 3);
				for (int i = 0; i < helpers.Length; i++)
				{
					var helper = (Component)Object.Instantiate(Resources.Load("Creatures/CustomCrab", kind));
					helper.transform.position = new Vector3(80 * (i - 1), i == 1 ? -160 : -140, 0);
					helper.gameObject.SetActive(false);
					helpers.SetValue(helper, i);
				}
				return helpers;
			}),
			// Where the crabs wait for a co-op fight: at the bottom of the screen, the player's in the middle.
			["CoopGameManager.playerStartPosition"] = (Func<object>)(() => { var point = new GameObject("playerStartPosition").transform; point.position = new Vector3(0, -700, 0); return point; }),
			["CoopGameManager.helperStartPositions"] = (Func<object>)(() => Array.ConvertAll(new[] { -300f, 300f, 0f }, x =>
			{
				var point = new GameObject("helperStartPosition").transform;
				point.position = new Vector3(x, x == 0 ? -800 : -700, 0);
				return point;
			})),
			["CustomCreatureManager.customCreaturePrefab"] = "Creatures/CustomCrab",
			["CoopBattleStartPopUp.helperNameText"] = 3,
			["CoopReptilePopUp.coopLevelSelector"] = 5,
			["CoopReptilePopUp.reptileCountIndicator"] = 5,
			["CoopChestPopUp.chestCustomCreatureParts"] = 3,
			["CoopChestPopUp.chestIAPItemList"] = 3,
			["CoopEventChestPopUp.eventChestIAPItems"] = 1,
			["EventInstantChestPopUp.chestCustomCreatureParts"] = 3,
			["CoopReptileEventCompleteEffect.overlay"] = TapOverlay("CoopReptileEventCompleteEffect"),
			["NewBingoItemEffect.overlay"] = TapOverlay("NewBingoItemEffect"),
			["BingoChestRewardItemEffect.overlay"] = TapOverlay("BingoChestRewardItemEffect"),
			// A chest's opening reveals the parts its pop-up shows, flying each out to a place of its own.
			["OpenChestEffect.parts"] = (Func<object>)ChestParts,
			["OpenChestEffect.partPositions"] = 3,
			// A part shows one line a stat bonus, and each part has one.
			["ChestCustomCreaturePartUI.statTexts"] = 1,
			["AvatarTabUI.partInfoStatTextList"] = 1,
			["DynamicRewardPopUp.rewardPopUpItems"] = 3,
			["CoopThanksListItem.uiLayout"] = Self,
			["AncientBingoUI.bingoItems"] = 9,
			// The tutorial arrow holds its sprite as its first child, which the first monthly tutorial moves to the drops' layer.
			["TutorialManager.tutorialArrowTransform"] = (Func<object>)(() =>
			{
				var arrow = new GameObject("tutorialArrowTransform").transform;
				new GameObject("arrowSprite").AddComponent(Resources.FindType("tk2dSprite")).transform.SetParent(arrow, false);
				return arrow;
			}),
			// The tournament's missions are of the kind with an icon and a description.
			["MissionManager.tournamentMissionDataList"] = (Func<object>)(() =>
			{
				var all = Resources.LoadAll("Missions/Tournament", Resources.FindType("TournamentMissionData"));
				var items = Array.CreateInstance(Resources.FindType("MissionData"), all.Length);
				all.CopyTo(items, 0);
				return items;
			}),
			["TournamentPopUp.leaderboardItemPrefab"] = new[] { "TournamentLeaderboardItem" },
			["TournamentPopUp.prizeItems"] = 2,
			["TournamentPopUp.joinPrizeItems"] = 2,
			["TournamentPopUp.tierIcons"] = 2,
			["TournamentPopUp.tierNameTexts"] = 2,
			["TournamentPopUp.trophiesTexts"] = 2,
			["TournamentPopUp.tierInfoButtons"] = 2,
			["TournamentTierInfoPopUp.tierIcons"] = 2,
			["TournamentTierInfoPopUp.tierNameTexts"] = 2,
			["TournamentTierInfoPopUp.trophiesTexts"] = 2,
			["EntryGiftPopUp.items"] = 3,
		};

		// The effect class the scene gives each EffectsManager.Effects value; any other value is a ParticleSystemEffect.
		static readonly Dictionary<string, string> EffectClasses = new Dictionary<string, string>
		{
			["Prestige"] = "PrestigeEffect", ["Offline_Gold"] = "OfflineGoldEffect", ["Achievement_CollectGem"] = "ClaimAchievementGemEffect",
			["Monster_Roar"] = "MonsterRoarEffect", ["Monster_FreezeWave"] = "MonsterFreezeWaveEffect",
			["QueenUnlock_A"] = "QueenUnlockEffect", ["QueenUnlock_B"] = "QueenUnlockEffect", ["QueenUnlock_C"] = "QueenUnlockEffect",
			["Evolve_A"] = "EvolveEffect", ["Evolve_B"] = "EvolveEffect", ["Evolve_C"] = "EvolveEffect",
			["Creature_BloodStain"] = "BloodEffect", ["AutoCreature_BloodStain"] = "BloodEffect",
			["ArtifactSet_Complete"] = "ArtifactSetCompleteEffect", ["BuyEvmevanCrab"] = "EvmevanCrabBuyEffect",
			["ExplodingFairy"] = "ExplodingFairyEffect", ["PearlCrab"] = "PearlCrabEffect", ["GemReroll"] = "GemRerollEffect",
			["EvolutionGild"] = "EvolutionGildEffect", ["LaunchBurrowCrab"] = "BurrowCrabEffect", ["BuyBurrowCrab"] = "BurrowCrabBuyEffect",
			["FairyEventTrigger"] = "FairyEventTriggerEffect", ["FairyEventTriggerDouble"] = "FairyEventTriggerEffect",
			["CoopEventTrigger"] = "FairyEventTriggerEffect", ["CoopEventTriggerDouble"] = "FairyEventTriggerEffect",
			["Coop2EventTrigger"] = "FairyEventTriggerEffect", ["Coop2EventTriggerDouble"] = "FairyEventTriggerEffect",
			["Coop2EventComplete"] = "CoopReptileEventCompleteEffect", ["EasterEventReward"] = "EasterEventRewardEffect",
			["CoopSceneTransitionIn"] = "CoopSceneTransitionInEffect", ["CoopSceneTransitionOut"] = "CoopSceneTransitionOutEffect",
			["CoopRankUp"] = "CoopRankUpEffect",
			["IdolQuestObtain_GoldenRay"] = "ParticleExplosionEffect", ["IdolQuestObtain_BurrowerCrab"] = "ParticleExplosionEffect",
			["IdolQuestObtain_MiniCrab"] = "ParticleExplosionEffect", ["IdolQuestComplete_GoldenRay"] = "ParticleExplosionEffect",
			["IdolQuestComplete_BurrowerCrab"] = "ParticleExplosionEffect", ["IdolQuestComplete_MiniCrab"] = "ParticleExplosionEffect",
			["NewBingoItem"] = "NewBingoItemEffect", ["BingoChestFly"] = "BingoChestParticleFlyEffect",
			["BingoChestItem"] = "BingoChestRewardItemEffect", ["BingoLineComplete"] = "BingoLineCompleteEffect",
		};

		// Effects whose scene object is one the UI manager holds (it sets the effect's values before playing it).
		static readonly Dictionary<string, string> UiEffects = new Dictionary<string, string> { ["Offline_Gold"] = "offlineGoldEffect" };

		// One scene object a value of EffectsManager.Effects, inactive under the EffectsManager until played.
		static object EffectList()
		{
			var manager = Resources.FindType("EffectsManager");
			var setting = manager.GetNestedType("EffectEditorSetting");
			var holder = Object.FindObjectOfType(manager) as Component;
			var ui = Object.FindObjectOfType(Resources.FindType("UIManager"));
			var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(setting));
			var made = new Dictionary<string, Component>();
			foreach (var name in Enum.GetNames(manager.GetNestedType("Effects")))
			{
				if (ui != null && UiEffects.TryGetValue(name, out var field) && ui.GetType().GetField(field).GetValue(ui) is Component held)
				{
					made[name] = held;
				}
				else
				{
					var go = new GameObject(name);
					go.SetActive(false);
					if (holder != null) go.transform.SetParent(holder.transform, false);
					made[name] = go.AddComponent(Resources.FindType(EffectClasses.TryGetValue(name, out var kind) ? kind : "ParticleSystemEffect"));
				}
				var effect = made[name];
				var item = Activator.CreateInstance(setting);
				setting.GetField("effectType").SetValue(item, Enum.Parse(setting.GetField("effectType").FieldType, name));
				setting.GetField("effectObject").SetValue(item, effect);
				list.Add(item);
			}
			// The transition out fades what the transition in showed.
			foreach (var field in new[] { "effectObject", "sprite" })
			{
				var f = made["CoopSceneTransitionOut"].GetType().GetField(field);
				f.SetValue(made["CoopSceneTransitionOut"], made["CoopSceneTransitionIn"].GetType().GetField(field).GetValue(made["CoopSceneTransitionIn"]));
			}
			return list;
		}

		// Buttons the scene wired to a method by name: the holder's type = the methods, one button each, named after its method.
		public static readonly Dictionary<string, string[]> Buttons = new Dictionary<string, string[]>
		{
			["MenuPopUp"] = ("ShowSettingsPopUp ShowAchievementsPopUp ShowStatisticsPopUp ShowEvolutionPopUp ShowCrystalsPopUp ShowLanguagesPopUp "
				+ "ShowFollowUsPopUp ShowCreditsPopUp ShowHelpPopUp ShowMoreGames OpenRateAppUrl ShowGameServiceAchievementUI").Split(' '),
			["LanguagesPopUp"] = ("ChangeLanguageEN ChangeLanguageZHCN ChangeLanguageZHTW ChangeLanguageDE ChangeLanguageFR ChangeLanguageES "
				+ "ChangeLanguageIT ChangeLanguagePT ChangeLanguageTH ChangeLanguageRU ChangeLanguageVI ChangeLanguageKO ChangeLanguageJA").Split(' '),
			["FollowUsPopUp"] = "OpenFacebookUrl OpenTwitterUrl OpenYoutubeUrl OpenInstagramUrl".Split(' '),

			// Menu, settings, account, texts, gifts, achievements.

			// Abilities, prestige, skill tree, creature details, artifacts, tutorials.

			// Shop, offers, VIP, fairies, offline gold, ads, skins, butterfly event.

			// Daily dungeon, tournament, co-op, idol quest, monthly event.
		};

		internal static void AddButtons(Component holder)
		{
			if (!Buttons.TryGetValue(holder.GetType().Name, out var methods)) return;
			foreach (var method in methods)
			{
				var button = new GameObject(method).AddComponent<tk2dUIItem>();
				button.transform.SetParent(holder.transform, false);
				button.sendMessageTarget = holder.gameObject;
				button.SendMessageOnClickMethodName = method;
			}
		}

		// The tournament pop-ups' mission panel: its in-progress and complete groups, inside the mission's container.
		static readonly string[] TournamentMission =
		{
			"missionInProgressGroup missionIconSprite missionProgressBar missionProgressText missionRewardAmountText missionProgressBarToggleSprite",
			"missionCompleteRewardGroup missionRewardIconText", "missionContainer missionCompleteText missionInProgressGroup missionCompleteRewardGroup",
		};

		// Objects the scene holds inside a container of their holder, so that hiding the container hides them:
		// the holder's type (or a kind it comes from) = its containers, each the container's field, then the fields of what sits in it.
		public static readonly Dictionary<string, string[]> Containers = new Dictionary<string, string[]>
		{
			// Shop, offers, VIP, fairies, offline gold, ads, skins, butterfly event.
			["MonsterGoldBoostPopUp"] = new[] { "activeGroup timeText" },
			["BuySkinPopUp"] = new[] { "buyButtonObject yesButton" },
			["EasterEventPopUp"] = new[] { "claimButtonObject claimButton", "progressObject progressText", "lockedObject lockedText" },

			// Daily dungeon, tournament, co-op, idol quest, monthly event.
			["TournamentPopUp"] = new[]
			{
				"joinContainer joinPrizeItems timeLeftToJoinText joinEndTimeLabelObject joinStartTimeLabelObject joinButton showPrizeListButton",
				"prizeContainer prizeItems prizeListBackButton",
				"leaderboardContainer leaderboardItemContainer ellipsisObject",
				"currentRankingContainer showPrizeListButton2 currentRankingPrizeItem nextRankingPrizeItem timeUntilEndLabel timeUntilEndText continueButton lastUpdatedText leaveButton",
				"resultContainer rewardPrizeItem resultProgressText claimRewardButton claimRewardButtonText shareButton",
			}.Concat(TournamentMission).ToArray(),
			["TournamentClaimOldPopUp"] = TournamentMission,
			["DailyDungeonPopUp"] = new[] { "cooldownGroupObject cooldownTimeText", "tomorrowGroupObject tomorrowTimeText" },
			["CoopMainPopUp"] = new[] { "timeLeftPanel timeLeftText", "chestAlertObject chestAlertText" },
			["CoopChestPopUp"] = new[] { "chestAlertObject chestAlertText" },
			["CoopReptilePopUp"] = new[] { "cooldownReadyPanel fightButton", "cooldownNotReadyPanel cooldownTimeText fightNowButton confirmFightNowButton" },
			["CoopEventChestPopUp"] = new[] { "claimMissionRewardButtonObject claimMissionRewardButton", "missionProgressObject missionProgressText", "lockedObject lockedText" },
			["EventChestIAPItem"] = new[] { "buyButtonObject buyButton buttonText" },
			["EventMissionItem"] = new[] { "claimButtonObject claimButton", "targetPanel targetAmountText" },
		};

		internal static void AddToContainers(Component holder)
		{
			Transform Of(object v) { return v is GameObject go ? go.transform : (v as Component)?.transform; }
			for (var type = holder.GetType(); type != null; type = type.BaseType)
				foreach (var fields in Containers.TryGetValue(type.Name, out var containers) ? containers : new string[0])
				{
					var names = fields.Split(' ');
					var container = Of(Get(holder, names[0]));
					for (int i = 1; i < names.Length; i++)
					{
						var value = Get(holder, names[i]);
						foreach (var v in value as Array ?? new[] { value })
							if (Of(v) is Transform t && t.parent == holder.transform) t.SetParent(container, false);
					}
				}
		}

		// The concrete kind a scene holds for a field of an abstract component type.
		public static readonly Dictionary<string, string> Concrete = new Dictionary<string, string>
		{
			["tk2dBaseSprite"] = "tk2dSprite",
			["Renderer"] = "MeshRenderer",
			["Collider2D"] = "BoxCollider2D",
			["Collider"] = "BoxCollider",
			["Area"] = "RectangleArea",
		};

		// Fields named so hold a prefab: an inactive template outside the scene, not a child.
		public static readonly string[] PrefabSuffixes = { "Prefab", "prefab", "Template" };

		// Components of these types (or kinds of them) start on an inactive object, as the scenes hold them.
		public static readonly string[] InactiveTypes = { "PopUp", "ClaimAchievementGemEffect", "ReceiveGemEffect", "CrystalExplosionEffect", "AncientScarabButton" };

		// Resource path of a prefab, or of its folder ("Creatures/"), = the components its template carries.
		public static readonly Dictionary<string, string[]> Prefabs = new Dictionary<string, string[]>
		{
			["Backgrounds/Tile"] = new[] { "SpriteRenderer" },
			["Creatures/"] = new[] { "Creature", "BoxCollider2D", "tag:Creature" },
			["Creatures/CustomCrab"] = new[] { "CustomCreature", "BoxCollider2D", "tag:Creature" },

			// Menu, settings, account, texts, gifts, achievements.

			// Abilities, prestige, skill tree, creature details, artifacts, tutorials.

			// Shop, offers, VIP, fairies, offline gold, ads, skins, butterfly event.

			// Daily dungeon, tournament, co-op, idol quest, monthly event.
		};

		internal static string[] PrefabComponents(string path)
		{
			if (Prefabs.TryGetValue(path, out var list)) return list;
			int slash = path.LastIndexOf('/');
			return slash >= 0 && Prefabs.TryGetValue(path.Substring(0, slash + 1), out list) ? list : new string[0];
		}

		internal static object Rule(Type type, string field)
		{
			for (var t = type; t != null; t = t.BaseType)
				if (Fields.TryGetValue(t.Name + "." + field, out var v)) return v is Func<object> make ? make() : v;
			return null;
		}
	}
}
