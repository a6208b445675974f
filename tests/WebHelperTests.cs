/*
 * Checks that WebHelper.CallUrl returns false for a null, empty or host-less url, and raises an
 * error notice only when not silent. HinweisProvider.Anzeige is replaced to record notice ids and
 * is reset in finally.
 */
using System;
using System.Collections.Generic;
using Rendazo.DalraNex.Services.Classes;
using Rendazo.DalraNex.Services.Hinweise;
using Xunit;

namespace Rendazo.DalraNex.Services.Tests
{
    [Collection("Start")]
    public class WebHelperTests
    {
        [Fact]
        public void CallUrlRefusesAnEmptyUrlAndReportsErrorsUnlessSilent()
        {
            var shown = new List<int>();
            HinweisProvider.Anzeige = (id, text) =>
            {
                shown.Add(id);
                return 0;
            };
            try
            {
                using (new TestData())
                {
                    // The cast selects the Uri overload.
                    Assert.False(WebHelper.CallUrl((Uri)null));
                    Assert.False(WebHelper.CallUrl(string.Empty));

                    // Without a licence for the built-in browser the page goes to the system browser, which
                    // refuses a url without a host.
                    Assert.False(WebHelper.CallUrl("http://", true));
                    Assert.Empty(shown);
                    Assert.False(WebHelper.CallUrl("http://"));
                    Assert.Equal(new[] { HinweisKonstanten.HFehlermeldung }, shown);
                    // The third flag makes the failure surface as UriFormatException instead of
                    // false.
                    Assert.Throws<UriFormatException>(() => WebHelper.CallUrl("http://", true, true));
                }
            }
            finally
            {
                // Reset so later tests in the collection do not report through this list.
                HinweisProvider.Anzeige = null;
            }
        }
    }
}
