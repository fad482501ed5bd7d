using System;
using DrareTo;
using Xunit;

namespace Client.Tests
{
    public class DrareToTests
    {
        [WpfFact]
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

    /// <summary>
    /// A fact about a class with a WPF-typed field: Mono cannot load such a class (it has no
    /// PresentationFramework), so there the test is skipped; it runs on Windows.
    /// </summary>
    public sealed class WpfFactAttribute : FactAttribute
    {
        public WpfFactAttribute()
        {
            if (Type.GetType("Mono.Runtime") != null)
                Skip = "PresentationFramework does not load under Mono";
        }
    }
}
