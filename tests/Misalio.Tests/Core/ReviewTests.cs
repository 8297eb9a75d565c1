/*
 * Drives ReviewFeatureController over a Cfg on MemoryStorage. Automatic showing starts only after
 * AllowReview, "not now" holds it back for a number of runs counted in RunNumber, and a submit
 * needs a star rating and then stops further automatic showing.
 */
using Services;
using Xunit;

namespace Misalio.Tests.Core {
    public class ReviewTests {
        private readonly Cfg _cfg = new Cfg(new MemoryStorage());
        private readonly ReviewFeatureController _review;

        public ReviewTests() {
            _review = new ReviewFeatureController(_cfg, new TrackerComponent(new CompositeAnalyticsService()));
        }

        [Fact]
        public void ShownAfterAnOrderAndNotSoonAfterNotNow() {
            _cfg.RunNumber = 5;
            Assert.False(_review.TryAutoShow());

            _review.AllowReview();
            Assert.True(_review.TryAutoShow());

            _review.OnNotNow();
            // OnNotNow came at run 5; run 7 still stays hidden and run 8 shows again.
            _cfg.RunNumber = 7;
            Assert.False(_review.TryAutoShow());
            _cfg.RunNumber = 8;
            Assert.True(_review.TryAutoShow());
        }

        [Theory]
        [InlineData(-1, false, "")]
        [InlineData(4, true, "good")]
        [InlineData(3, true, "bad")]
        public void SubmitNeedsAStarAndSendsGoodOrBad(int stars, bool done, string action) {
            _review.AllowReview();
            var chosen = "";

            Assert.Equal(done, _review.OnSubmit(stars, () => chosen = "good", () => chosen = "bad"));
            Assert.Equal((action, done), (chosen, _cfg.IsReviewed));
            Assert.Equal(!done, _review.TryAutoShow());
        }
    }
}
