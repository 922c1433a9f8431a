using Xunit;

public class StartupTests
{
    [Fact]
    public void TheStartRunsAndEnds()
    {
        Assert.Equal(0, Program.Main(new string[0]));
    }
}
