/*
 * These tests check two rules behind the delivery cells. One is the colour chosen for a
 * comma-separated, three-flag TMC string, where the flag order rather than the count decides the
 * colour. The other is that a numeric validation behaviour attached to an Entry rejects text that
 * is not a whole number by keeping the previous text.
 */
using System.Globalization;
using Xamarin.Forms;
using Xunit;
using ZalvoLio.Behaviors;
using ZalvoLio.Converters;

namespace ZalvoLio.Tests
{
    /// <summary>The rules the delivery cells rest on: TMC colours and numeric counts.</summary>
    public class RuleTests
    {
        /// <summary>
        /// "True,True,False" and "True,False,True" give different colours, so it is the position of
        /// each true flag that decides.
        /// </summary>
        [Theory]
        [InlineData("True,True,False", "LightCoral")]
        [InlineData("True,False,True", "Gold")]
        [InlineData("False,False,True", "LightGreen")]
        [InlineData("False,False,False", "Default")]
        public void TmcColourPutsDoNotDeliverBeforeVipBeforeAlerted(string tmc, string colour)
        {
            // Named colours such as LightCoral are static fields of Color and Default is a static
            // property, so the field is tried first and the property second.
            var expected = (Color)(typeof(Color).GetField(colour)?.GetValue(null) ?? typeof(Color).GetProperty(colour).GetValue(null));
            Assert.Equal(expected, new TmcColorConverter().Convert(tmc, typeof(Color), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void CountEntriesTakeOnlyWholeNumbers()
        {
            // A phone is started first, and its return is unused, so the app and Xamarin.Forms are
            // running before an Entry is built.
            Phones.Start();
            var entry = new Entry { Text = "6" };
            entry.Behaviors.Add(new NumericValidationBehavior());
            // "6a" is refused and the text goes back to "6", while "12" is kept.
            entry.Text = "6a";
            Assert.Equal("6", entry.Text);
            entry.Text = "12";
            Assert.Equal("12", entry.Text);
        }
    }
}
