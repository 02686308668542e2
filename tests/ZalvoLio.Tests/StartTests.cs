using Xunit;

namespace ZalvoLio.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshPhoneOpensActivateAndActivatedPhoneOpensSync()
        {
            var fresh = Phones.Start().Show();
            Assert.Contains("== Activate ==", fresh);
            Assert.Contains("[GroupId: demo]", fresh);
            Assert.Contains("[UserId: news]", fresh);

            // Its sync is refused online, so Login comes up over the Sync page.
            var activated = Phones.Start("SyncUrl=http://127.0.0.1:9");
            activated.Until(s => s.Contains("== Login =="));
            Assert.Contains("== Sync ==", activated.Execute("back"));
        }
    }
}
