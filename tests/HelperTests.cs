using UnityEngine;
using Xunit;

public class HelperTests
{
	[Fact]
	public void CrossingSegmentsMeetAtTheirCommonPoint()
	{
		Vector2 hit = Vector2.zero;
		Assert.True(Helper.IsV2LineIntersection(new Vector2(0, 0), new Vector2(10, 10), new Vector2(0, 10), new Vector2(10, 0), ref hit));
		Assert.Equal(5f, hit.x, 3);
		Assert.Equal(5f, hit.y, 3);
		Assert.False(Helper.IsV2LineIntersection(new Vector2(0, 0), new Vector2(1, 1), new Vector2(5, 0), new Vector2(6, 1), ref hit));
	}
}
