using System.Collections.Generic;
using Newtonsoft.Json;
using System;

/// <summary>
/// Auto-spawns on an interval while enabled, and keeps a list of unlocked skins plus one selected
/// skin.
/// </summary>
public class SpecialCreatureSlot : CreatureSlot, IAutoSpawnCreatureSlot {
	private const string LOCALIZATION_SHEET_NAME = "SpecialCreatures";

	#region IAutoSpawnCreatureSlot members

	public float FinalSpawnInterval;

	public float AutoSpawnInterval {
		get {
			// This is zero until RecalculateStats copies in the base spawn interval.
			return FinalSpawnInterval;
		}
	}

	public bool IsAutoSpawnEnabled {
		get {
			return IsEnabled;
		}
	}

	#endregion

	public SpecialCreatureSlot() {
		UnlockedSkins = new List<string>();
	}

	public event Action OnSkinUnlocked;

	public virtual float SpawnInterval {
		get {
			return ((SpecialCreatureSlotBaseSetting)BaseSetting).baseSpawnInterval;
		}
	}

	public override string CreatureName {
		get {
			// For example, shortKey "abc" gives "specialcreature_abc_name".
			string key = string.Format("specialcreature_{0}_{1}", this.CreatureData.shortKey, "name");

			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public override string CreatureDescription {
		get {
			string key = string.Format("specialcreature_{0}_{1}", this.CreatureData.shortKey, "desc");

			return Language.Get(key, LOCALIZATION_SHEET_NAME);
		}
	}

	public override tk2dSpriteData CreatureThumbnailSprite {
		get {
			// The skin thumbnail is used only if the selected skin is non-empty, unlocked and has
			// data; otherwise the default thumbnail is returned.
			if(!string.IsNullOrEmpty(SelectedSkin) && UnlockedSkins.Contains(SelectedSkin)) {
				CreatureSkinData data = GetSkinData(SelectedSkin);

				if(data != null) {
					return data.upgradeThumbnail;
				}
			}

			return base.CreatureThumbnailSprite;
		}
	}

	public override string CreaturePrefabName {
		get {
			return string.Format("specialcreature_{0}", this.CreatureData.shortKey);
		}
	}

	public virtual string ExtraInfo1 {
		get {
			string extraInfo1Key = string.Format("specialcreature_{0}_{1}", this.CreatureData.shortKey, "extrainfo1");

			// A missing key gives an empty string instead of a lookup.
			if (Language.Has(extraInfo1Key, LOCALIZATION_SHEET_NAME)) {
				return Language.Get(extraInfo1Key, LOCALIZATION_SHEET_NAME);
			}

			return string.Empty;
		}
	}

	public virtual string ExtraInfo2 {
		get {
			string extraInfo2Key = string.Format("specialcreature_{0}_{1}", this.CreatureData.shortKey, "extrainfo2");

			if (Language.Has(extraInfo2Key, LOCALIZATION_SHEET_NAME)) {
				return Language.Get(extraInfo2Key, LOCALIZATION_SHEET_NAME);
			}

			return string.Empty;
		}
	}

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
	}

	public virtual bool IsPremium {
		get {
			return ((SpecialCreatureSlotBaseSetting)BaseSetting).isPremium;
		}
	}

	public virtual List<string> UnlockedSkins { get; private set; }

	public override void Reset() {
		base.Reset();
	}
	
	public virtual void RecalculateStats()
	{
		FinalSpawnInterval = SpawnInterval;
	}

	public void UnlockSkin(string skin) {
		// Duplicates are ignored, and the event fires only for a new skin.
		if(!UnlockedSkins.Contains(skin)) {
			UnlockedSkins.Add(skin);

			if(OnSkinUnlocked != null) {
				OnSkinUnlocked();
			}
		}
	}

	public void SelectSkin(string skin) {
		if(UnlockedSkins.Contains(skin)) {
			// Locked skins are ignored, and reselecting the current skin raises no change event.
			if(SelectedSkin != skin) {
				SelectedSkin = skin;

				TriggerCreatureChanged();
			}
		}
	}

	public override string GetSaveGameData() {
		return JsonConvert.SerializeObject(new SpecialCreatureSlotSaveData() {
			Lvl = Level,
			Lock = isLocked,
			SelectedSkin = this.SelectedSkin,
			Skins = this.UnlockedSkins
		});
	}

	public override void LoadSaveGameData(int versionNumber, string dataString) {
		// The base load is not called; all four saved fields are restored here.
		var data = JsonConvert.DeserializeObject<SpecialCreatureSlotSaveData>(dataString);

		Level = data.Lvl;
		isLocked = data.Lock;
		SelectedSkin = data.SelectedSkin;
		UnlockedSkins = data.Skins;

		// Nulls are replaced so later Contains and IsNullOrEmpty checks work.
		if (SelectedSkin == null) {
			SelectedSkin = string.Empty;
		}

		if(UnlockedSkins == null) {
			UnlockedSkins = new List<string>();
		}
	}
}
