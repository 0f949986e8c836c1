using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void NewPlayerStartsOnTheFirstGameTutorialWithANewAccount()
	{
		StartGame();
		Assert.IsType<FirstGameTutorialController>(Current);
		lock (Server.State) Assert.True(Server.State.Players.ContainsKey(Data.player.Id));
	}
}
