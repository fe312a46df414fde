using UnityEngine;

public class BuyArtifactButton : BuyButton
{
	/// <summary>
	/// Doesn't call base.Start. It listens for clicks and relic display changes itself.
	/// </summary>
	protected override void Start()
	{
		OnClickUIItem += ButtonClickedHandler;

		PlayerSystem.Instance.OnDisplayedRelicsUpdated += PlayerRelicsUpdatedHandler;

		CheckNextArtifactCost();
	}

	public void UpdateArtifactCost()
	{
		int artifactCost = FormulaCalculations.CalculateBuyArtifactCost(MonoSingleton<ArtifactManager>.Instance.ArtifactsCount);
		UpdateCostText( artifactCost );

		// A cost of zero or less shows the zero-cost text and disables clicks on the item.
		if ( artifactCost > 0 )
		{
			costBackgroundToggleSprite.gameObject.SetActive(true);
			buttonText1.gameObject.SetActive(true);
			zeroCostText.gameObject.SetActive(false);
			GetUIItem().enabled = true;
		}
		else
		{
			costBackgroundToggleSprite.gameObject.SetActive(false);
			buttonText1.gameObject.SetActive(false);
			zeroCostText.gameObject.SetActive(true);
			GetUIItem().enabled = false;
		}

		CheckNextArtifactCost();
	}

	private void ButtonClickedHandler( tk2dUIItem uiItem )
	{
		int artifactCost = FormulaCalculations.CalculateBuyArtifactCost(MonoSingleton<ArtifactManager>.Instance.ArtifactsCount);
		// Buys only if the cost is positive and both displayed and actual relics cover it. Actual
		// relics are truncated to int for the check.
		if ( artifactCost > 0 && PlayerSystem.Instance.DisplayedRelics >= artifactCost && (int)PlayerSystem.Instance.Relics >= artifactCost )
		{
			// Deducts relics before buying. If BuyArtifact returns null, both counters are
			// refunded by the same amount.
			PlayerSystem.Instance.AddRelics( -artifactCost );
			PlayerSystem.Instance.AddDisplayedRelics(-artifactCost);
			Artifact artifact = MonoSingleton<ArtifactManager>.Instance.BuyArtifact(artifactCost);
			if(artifact != null)
			{
				MonoSingleton<UIManager>.Instance.ShowNewArtifact(artifact);
				// Refreshes the cost, since the artifact count grew, and then saves.
				UpdateArtifactCost();
				MonoSingleton<GameManager>.Instance.SaveGame(true);
			}
			else
			{
				PlayerSystem.Instance.AddRelics( artifactCost );
				PlayerSystem.Instance.AddDisplayedRelics(artifactCost);
			}
		}
	}

	private void PlayerRelicsUpdatedHandler()
	{
		CheckNextArtifactCost();
	}

	private void CheckNextArtifactCost()
	{
		int artifactCost = FormulaCalculations.CalculateBuyArtifactCost(MonoSingleton<ArtifactManager>.Instance.ArtifactsCount);
		// A positive cost enables the button based on displayed relics only. A cost of zero or
		// less enables it, though UpdateArtifactCost may have disabled the item.
		if(artifactCost > 0)
		{
			if(PlayerSystem.Instance.DisplayedRelics >= artifactCost)
				IsEnabled = true;
			else
				IsEnabled = false;
		}
		else
		{
			IsEnabled = true;
		}
	}
}
