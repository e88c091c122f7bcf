/*
 * Checks that Md5.HashString returns the digest as 32 lower-case hex digits, for a plain ASCII
 * input and for an accented one.
 */
using Xunit;

namespace Tests
{
    public class Md5Tests
    {
        [Fact]
        public void HashStringGivesTheLowerCaseHexDigest()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5.Md5.HashString("abc"));
            Assert.Equal("441b5ddfa7dffbc7bed9564da24a13f6", MD5.Md5.HashString("jelszó"));
        }
    }
}
