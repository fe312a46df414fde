/*
 * The achievements screen: a row for each achievement, whose reward is claimed for gems, and the
 * row of the watch-ads mission. The rows are built when the pop-up is prepared, so their alert
 * icons light the menu's badge before the screen is first opened; each showing brings them up to
 * date.
 */
public class AchievementsPopUp : PopUp
{
	public AchievementList achievementList;
	public AdsAchievementListItem adsAchievementListItem;

	public override bool Init()
	{
		if (base.Init())
		{
			achievementList.Init();
			adsAchievementListItem.Init();
			return true;
		}
		return false;
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		achievementList.UpdateAllItemsProgress();
		achievementList.Refresh();
		adsAchievementListItem.UpdateProgress();
	}
}
