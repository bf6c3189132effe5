using Xunit;

namespace Valrizo.ValrizoInstaller.Tests
{
    public class HelpersTests
    {
        [Theory]
        [InlineData("1.10", "1.9", 1)]        // parts compare as numbers, not as text
        [InlineData("2023", "2024", -1)]
        [InlineData("1.2.0.0", "1.2", 0)]     // a missing part counts as 0
        [InlineData("0.1", "", 1)]            // an empty installed version is older than any
        [InlineData(null, "0.1", -1)]
        [InlineData(null, "", 0)]
        [InlineData("1.2-beta", "1.2-alpha", 1)] // a part that is not a number compares as text
        public void CompareVersions_OrdersDottedVersions(string a, string b, int expectedSign)
        {
            Assert.Equal(expectedSign, System.Math.Sign(Helpers.CompareVersions(a, b)));
        }
    }
}
