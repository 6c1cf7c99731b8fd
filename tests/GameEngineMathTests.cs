using UnityEngine;
using Xunit;

// The value scaling that the HUD, the camera and the menus map their inputs with, and the touch
// zones that split the screen between the two sticks.
public class GameEngineMathTests
{
	[Fact]
	public void ScalingMapsClampsAndInverts()
	{
		Assert.Equal(150f, GameEngineMath.ScaleValueWithSource(5f, 0f, 10f, 100f, 200f), 3);
		Assert.Equal(200f, GameEngineMath.ScaleValueWithSourceClamped(15f, 0f, 10f, 100f, 200f), 3);
		Assert.Equal(80f, GameEngineMath.ScaleValueInvertedWithSource(2f, 0f, 10f, 100f, 0f), 3);
		Assert.Equal(100f, GameEngineMath.ScaleValueInvertedWithSourceClamped(-5f, 0f, 10f, 100f, 0f), 3);
	}

	[Fact]
	public void LeftBottomRectContainsItsEdgesOnly()
	{
		Rect left = new Rect(0f, 0f, 960f, 918f);
		Assert.True(GameEngineMath.DoesLeftBottomRectContainPoint(left, new Vector2(960f, 918f)));
		Assert.False(GameEngineMath.DoesLeftBottomRectContainPoint(left, new Vector2(961f, 10f)));
	}
}
