using WindowsFormsApplication2;
using Xunit;

// Tests set COM_PORTS while the window's X11 set-up reads DISPLAY; setenv beside getenv on
// another thread can lose DISPLAY, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsFormsApplication2.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensAndCloses()
        {
            using (var form = new Form1())
            {
                form.Show();
                Assert.True(form.Visible);
                form.Close();
            }
        }
    }
}
