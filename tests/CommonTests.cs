using System.Globalization;
using System.IO;
using System.Threading;
using PandaTVRecorder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CommonTests
{
    [Fact]
    public void GetSizeUsesEachOfItsFourRanges()
    {
        // The invariant culture fixes the decimal point as a dot for the expected strings.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal("1023字节", Common.GetSize(1023));
        // 1536 / 1024 = 1.5, shown with two decimals.
        Assert.Equal("1.50K", Common.GetSize(1536));
        Assert.Equal("1.50M", Common.GetSize(1.5 * 1024 * 1024));
        Assert.Equal("2.00G", Common.GetSize(2.0 * 1024 * 1024 * 1024));
    }

    [Fact]
    public void DeUnicodeDecodesValidEscapesOnly()
    {
        Assert.Equal("熊猫直播赛", Common.DeUnicode("\\u718a\\u732B\\u76f4\\u64ad\\u8d5b"));
        // g is not a hex digit, so the escape is left unchanged.
        Assert.Equal("\\u71g4", Common.DeUnicode("\\u71g4"));
    }

    [Fact]
    public void VerifyFileIsOpenTellsWhetherTheFileIsHeld()
    {
        string path = Path.GetTempFileName();
        using (new FileStream(path, FileMode.Open))
        {
            Assert.True(Common.VerifyFileIsOpen(path));
        }
        Assert.False(Common.VerifyFileIsOpen(path));
        File.Delete(path);
        // A file that no longer exists also counts as not held.
        Assert.False(Common.VerifyFileIsOpen(path));
    }
}
