/*
 * Steps a hover component for 100 frames at 30 per second and checks that its x offset reaches
 * somewhere in its range, comes back to the start, and leaves y at zero.
 */
using UnityEngine;
using Xunit;

public class ObjectHoverTests : EngineTest
{
	[Fact]
	public void HoverDriftsOutWithinItsRangeThenComesBackToItsStart()
	{
		ObjectHover hover = new GameObject("Cloud").AddComponent<ObjectHover>();
		hover.transform.localPosition = new Vector3(5f, 0f, 0f);
		hover.xRange = new Vector2(10f, 20f);
		float far = 0f, back = float.MaxValue;
		for (int i = 0; i < 100; i++)
		{
			Frames(1f / 30f);
			float offset = hover.transform.localPosition.x - 5f;
			far = Mathf.Max(far, offset);
			if (far >= 10f)
				back = Mathf.Min(back, offset);
		}
		Assert.InRange(far, 10f, 20f);
		Assert.Equal(0f, back, 3);
		Assert.Equal(0f, hover.transform.localPosition.y);
	}
}
