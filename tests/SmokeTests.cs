using Xunit;

public class SmokeTests
{
    [Fact]
    public void FirstLaunchShowsTheMenu()
    {
        Harness.Start();
        Harness.Wait(1);
        Assert.Equal("MainMenu", Harness.Scene);
        Assert.Empty(UnityEngine.Engine.Errors);
    }
}
