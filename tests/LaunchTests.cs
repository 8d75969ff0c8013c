using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void LaunchOpensTheMainMenu()
    {
        Assert.Equal("MMENU", GameScene.Manager.GetCurrentWindow());
    }
}
