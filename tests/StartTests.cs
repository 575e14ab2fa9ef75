using WindowsFormsApplication2;
using Xunit;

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
