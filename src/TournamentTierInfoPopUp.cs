using System.Linq;

/// <summary>
/// The tournament's tiers from the lowest up, each with its icon, name and the trophies it needs;
/// a slot without a tier is hidden.
/// </summary>
public class TournamentTierInfoPopUp : PopUp
{
	public tk2dBaseSprite[] tierIcons;

	public tk2dTextMesh[] tierNameTexts;

	public tk2dTextMesh[] trophiesTexts;

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		TournamentTierSettings[] tiers = FormulaSettings.Instance.tournamentVars.tiers.OrderBy(t => t.minimumTrophies).ToArray();
		for (int i = 0; i < tierNameTexts.Length; i++)
		{
			bool hasTier = tiers.HasIndex(i);
			tierIcons[i].gameObject.SetActiveWithCheck(hasTier);
			tierNameTexts[i].gameObject.SetActiveWithCheck(hasTier);
			trophiesTexts[i].gameObject.SetActiveWithCheck(hasTier);
			if (hasTier)
			{
				tierIcons[i].SetSprite(tiers[i].tierIcon);
				tierNameTexts[i].SetText(tiers[i].TierName);
				trophiesTexts[i].SetText(tiers[i].minimumTrophies.ToString());
			}
		}
	}
}
