/*
 * Fairy offer pop-up for bundles. After the base offer setup, it overwrites the extra text with
 * the second quantity of a gem-crystal bundle shop item; for example, a quantity2 of 3 gives "x3".
 * It also holds handlers that launch a pooled crystal particle from the pop-up toward the settings
 * menu icon and hide it when it arrives.
 */
using UnityEngine;
public class FairyBundleOfferPopUp : FairyOfferPopUp {
	public override bool Init() {
		if (base.Init()) {
			return true;
		}
		else {
			return false;
		}
	}

	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();

		// This replaces the related-item price the base may have put in extraText. The text is
		// left as the base set it when the item is missing or is not a GemCrystalBundleShopItem.
		if (this.extraText != null) {
			FairyOfferData offerData = MonoSingleton<FairyManager>.Instance.GetFairyOfferData(this.currentFairyOffer);
			ShopItem shopItem = MonoSingleton<ShopManager>.Instance.FindItem(offerData.shopItemIdentifier);
			if (shopItem != null && shopItem is GemCrystalBundleShopItem) {
				GemCrystalBundleShopItem bundleItem = shopItem as GemCrystalBundleShopItem;
				this.extraText.SetText(string.Format("x{0}", bundleItem.quantity2));
			}
		}
	}

	private void CrystalAcquiredHandler(CrystalData crystalData) {
		// Runs only while the pop-up is visible. The particle bursts in a random direction around
		// the z axis at a speed between 500 and 800 before it homes in on its target.
		if (this.isActiveAndEnabled) {
			GameObject crystalParticleObject = MonoSingleton<ObjectPoolManager>.Instance.GetPool("CrystalParticle").RequestObject();
			CrystalParticle crystalParticle = crystalParticleObject.GetComponent<CrystalParticle>();
			crystalParticleObject.transform.position = this.transform.position;
			crystalParticle.SetCrystal(crystalData);
			ExplosionParticle particle = crystalParticle.explosionParticle;
			particle.OnTargetReached += CrystalParticleTargetReached;
			particle.SetTarget(MonoSingleton<UIManager>.Instance.settingsMenuButtonIconSprite.transform);
			Quaternion randomRotation = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward);
			Vector3 explosionDirection = randomRotation * Vector3.up;
			particle.SetExplosion(explosionDirection, Random.Range(500f, 800f));
			crystalParticleObject.SetActive(true);
		}
	}

	private void CrystalParticleTargetReached(ExplosionParticle explosionParticle) {
		// The handler is removed before the object goes back to the pool, so a reused particle
		// that is subscribed again does not call this twice.
		explosionParticle.OnTargetReached -= CrystalParticleTargetReached;
		explosionParticle.gameObject.SetActive(false);
	}
}
