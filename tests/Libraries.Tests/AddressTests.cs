/*
 * Checks the address helpers: how strings are classified, host-name and IP lookups through the
 * resolver, and the validator that accepts an address and brackets IPv6 literals.
 */
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using Xunit;

namespace Libraries.Tests
{
    public class AddressTests
    {
        /// <summary>
        /// Command-line flags and the empty string must be classified as Undefined rather than
        /// taken as host names.
        /// </summary>
        [Theory]
        [InlineData("127.0.0.2", HPAddressTypeValidator.IPV4)]
        [InlineData("fe80::1", HPAddressTypeValidator.IPV6)]
        [InlineData("plotter-1.example", HPAddressTypeValidator.HostName)]
        [InlineData("-s", HPAddressTypeValidator.Undefined)]
        [InlineData("-show", HPAddressTypeValidator.Undefined)]
        [InlineData("-uninstall", HPAddressTypeValidator.Undefined)]
        [InlineData("", HPAddressTypeValidator.Undefined)]
        public void ClassifiesAddressesAndTheCommandLineFlags(string value, HPAddressTypeValidator expected)
        {
            Assert.Equal(expected, HPDesignjetUtilityValidator.ValidateAddress(value));
        }

        [Fact]
        public void ResolvesLoopbackBothWaysAndGivesNothingForAFailedLookUp()
        {
            string hostName = HPDesignjetUtilityValidator.GetHostNameFromIP("127.0.0.1");
            Assert.NotEqual(string.Empty, hostName);
            Assert.Equal("127.0.0.1", HPDesignjetUtilityValidator.GetIPFromHost("localhost"));
            // '.invalid' is a reserved top-level domain, so the lookup fails and an empty string
            // comes back.
            Assert.Equal(string.Empty, HPDesignjetUtilityValidator.GetIPFromHost("no-such-host.invalid"));
        }

        [Fact]
        public void TheElevatedProcessTakesAddressesAndBracketsIPv6()
        {
            Assert.True(ValidatorHelper.ValidateIPOrHostName("fe80::1", out string address));
            // The brackets make the IPv6 literal usable as a URI host.
            Assert.Equal("[fe80::1]", address);
            Assert.False(ValidatorHelper.ValidateIPOrHostName("-s", out address));
            // When the value is rejected, the out value is empty rather than null.
            Assert.Equal(string.Empty, address);
        }
    }
}
