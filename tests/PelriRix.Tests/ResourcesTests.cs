using System.Resources;
using Xunit;

namespace PelriRix.Tests
{
    /// <summary>MainWindow, its XAML and the carousel read these resources; without them the window does not open.</summary>
    public class ResourcesTests
    {
        [Fact]
        public void Resources_HoldWhatTheWindowReads()
        {
            var resources = new ResourceManager("PelriRix.Properties.Resources", typeof(PelriRix.ViewModels.MainWindowViewModel).Assembly);

            Assert.Equal("Step 2 of 2", string.Format(resources.GetString("STR_STEP"), "2"));
            foreach (var key in new[] { "STR_DOWNLOADING", "STR_INSTALLING", "STR_UNABLE_INSTALL_SUB_TEXT_1", "STR_UNABLE_INSTALL_SUB_TEXT_3", "STR_INSTALL_BUTTON", "STR_NOTNOW_BUTTON", "STR_LEARNMORE_BUTTON", "STR_DONT_SHOW_AGAIN_CHECKBOX" })
                Assert.False(string.IsNullOrEmpty(resources.GetString(key)), key);
            // The error text's first and last pieces become its retry and support links.
            Assert.Matches(@"^\{0\}.*\{1\}$", resources.GetString("STR_UNABLE_INSTALL_SUB_TEXT_2"));
            Assert.Equal(0x89, Properties.Resources.ImageStepOne[0]);
            Assert.Equal(0x89, Properties.Resources.ImageStepTwo[0]);
        }
    }
}
