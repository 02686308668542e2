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

            var activated = Phones.Start("SyncUrl=http://127.0.0.1:9").Show();
            Assert.Contains("== Sync ==", activated);
        }
    }
}
