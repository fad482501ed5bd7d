/*
 * Checks SignupController.SignupDomainUrl: the domain name is joined to the signup host's suffix
 * after its first label, any path is dropped, and a host that is not on the list falls back to the
 * chatservice suffix.
 */
using System;
using DrareTo;
using Xunit;

namespace Client.Tests
{
    public class DrareToTests
    {
        [Fact]
        public void SignupDomainUrl_JoinsDomain_WithSuffixOfSignupUrl()
        {
            using (var temp = new TempAppData())
            {
                foreach (var (url, expected) in new[] {
                    ("https://ms.teamservice.example", "sales-acme.teamservice.example"),
                    ("https://ms.expressservice.example/api", "sales-acme.expressservice.example"),
                    ("https://signup.other.test", "sales-acme.chatservice.example") })
                {
                    var controller = new SignupController(null) { SignupUrl = url, DomainName = "sales-acme" };
                    Assert.Equal(expected, controller.SignupDomainUrl);
                }
            }
        }
    }
}
