using System.IO;
using Xunit;

namespace PstSplitter.Tests
{
    public class ProgramTests
    {
        private static int Start(params string[] args)
        {
            return (int)typeof(FormFilters).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Fact]
        public void UnknownSplitTypeOrUnreadableSettingsStopBeforeTheDialog()
        {
            Assert.Equal(1, Start("Bogus"));
            Assert.Equal(2, Start("Size", Path.Combine(Pst.NewFolder(), "missing.settings")));
        }
    }
}
