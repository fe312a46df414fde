using UnityEngine;
using Xunit;

public class Tk2dTests
{
	public Tk2dTests() { Player.Reset(); }

	/// <summary>
	/// The box's top-left corner sits at the origin and it grows right and down, so Box("left", 20,
	/// 10) spans x 0 to 20.
	/// </summary>
	static tk2dUILayout Box(string name, float width, float height)
	{
		var layout = new GameObject(name).AddComponent<tk2dUILayout>();
		layout.bMin = new Vector3(0, -height, 0);
		layout.bMax = new Vector3(width, 0, 0);
		return layout;
	}

	[Fact]
	public void SpriteButtonClickRunsItsHandlerOnlyWhileEnabled()
	{
		var button = new GameObject("button").AddComponent<SpriteButton>();
		int clicks = 0;
		button.OnClick += () => clicks++;
		button.uiItem.SimulateClick();
		// The click after disabling must not reach the handler, so the count stays at one.
		button.IsEnabled = false;
		button.uiItem.SimulateClick();
		Assert.Equal(1, clicks);
	}

	[Fact]
	public void JustifiedContainerSharesTheFreeWidthBetweenItsChildren()
	{
		var row = new GameObject("row").AddComponent<tk2dUILayoutJustifiedContainer>();
		row.horizontal = true;
		row.margin = new Vector2(10, 0);
		row.bMax = new Vector3(100, 10, 0);
		var left = Box("left", 20, 10);
		var right = Box("right", 30, 10);
		// Row width 100 less a margin of 10 on each side leaves 80. The children take 20 + 30 =
		// 50, so the free 30 goes between them: left spans 10 to 30 and right spans 60 to 90.
		row.AddLayout(left, tk2dUILayoutItem.FixedSizeLayoutItem());
		row.AddLayout(right, tk2dUILayoutItem.FixedSizeLayoutItem());
		Assert.Equal(10f, left.GetMinBounds().x, 3);
		Assert.Equal(60f, right.GetMinBounds().x, 3);
		Assert.Equal(90f, right.GetMaxBounds().x, 3);
		Assert.Equal(100f, row.GetInnerSize().x, 3);
	}

	[Fact]
	public void TwoClicksWithinASecondMakeOneDoubleClick()
	{
		var item = new GameObject("item").AddComponent<tk2dUIItemEx>();
		int doubles = 0;
		item.OnDoubleClick += () => doubles++;
		item.uiItem.SimulateClick();
		// Clicks half a second apart pair into one double click. The third click comes two seconds
		// later and does not pair with the second.
		Player.RunSeconds(0.5f);
		item.uiItem.SimulateClick();
		Player.RunSeconds(2f);
		item.uiItem.SimulateClick();
		Assert.Equal(1, doubles);
	}
}
