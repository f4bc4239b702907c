using Xunit;

public class SmokeTests
{
    [Fact]
    public void Runs()
    {
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Localization.json")));
        Assert.NotNull(typeof(Program));
    }

    [Fact]
    public void Runs2()
    {
        Assert.Equal(2, 1 + 1);
    }
}
