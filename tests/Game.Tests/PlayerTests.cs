using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
	[Fact]
	public void WalkingTurnsTowardTheMouseAndReachesTheFormsTopSpeed()
	{
		var player = Player();
		Host.Run(0.2f);
		Host.MouseAt(new Vector3(10, 0, 0));
		Host.Hold("Move");
		Host.Run(1f);
		Assert.True(Vector3.Dot(player.transform.forward, Vector3.right) > 0.99f);
		Assert.Equal(player.speedOfGirl, player.CurrentSpeed, 2);
		Assert.True(player.transform.position.x > 3);
		Assert.True(player.IsGrounded);
		Host.Release("Move");
		Host.Run(0.5f);
		Assert.Equal(0, player.CurrentSpeed);
	}
}
