/*
 * Starts the app twice on the same storage. The first run shows the tutorial, Skip leads home and
 * the run count becomes one; the second start goes straight home and counts two.
 */
using System.Threading.Tasks;
using CalroVio.NewPages;
using Xunit;

namespace Misalio.Tests.App {
    [Collection("MisalioServer")]
    public class StartTests : AppDriver {
        [Fact]
        public async Task FirstRunShowsTheTutorialThenHomeAndLaterRunsGoHome() {
            Start();
            var tutorial = await Shown<TutorialPageWidget>();
            Tap("Next");
            await Until(() => tutorial.PageIndex.Value == 1);
            Tap("Skip");
            await Shown<HomePageWidget>();
            Assert.Equal(1, Cfg.RunNumber);

            Start();
            await Shown<HomePageWidget>();
            Assert.False(Cfg.FirstRun);
            Assert.Equal(2, Cfg.RunNumber);
        }
    }
}
