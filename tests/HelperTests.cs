/*
 * Checks two helpers of the site directly, without the harness: the string cipher and the
 * seconds-to-text conversion.
 */
using System;
using DR;
using Xunit;

namespace Tests
{
    public class HelperTests
    {
        [Fact]
        public void CipherRoundTripsAndRefusesAnotherPassphrase()
        {
            string secret = StringCipher.Encrypt("pass^word é", "CookieKeyPlaceholder");
            Assert.Equal("pass^word é", StringCipher.Decrypt(secret, "CookieKeyPlaceholder"));
            Assert.Matches("^[A-Za-z0-9_-]+$", secret);
            // A wrong passphrase must throw rather than return some other text.
            Assert.ThrowsAny<Exception>(() => StringCipher.Decrypt(secret, "another"));
        }

        [Theory]
        [InlineData(0, "0:00")]
        [InlineData(7, "07")]
        [InlineData(754, "12:34")]
        public void TimeStringsAreSecondsUnderAMinuteAndMinutesAbove(int seconds, string shown)
        {
            // 754 seconds is 12 minutes 34 seconds; zero still takes the minutes form "0:00".
            Assert.Equal(shown, Dlib.timestringconv(seconds));
        }
    }
}
