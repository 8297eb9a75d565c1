/*
 * Wraps a ReviewWidget as an extension whose widget exists only when the review feature agrees to
 * auto-show. Not now hides the widget and reports to the feature controller. Submit passes the
 * star count and both completion callbacks to OnSubmit and hides the widget only when that call
 * returns true.
 */
using Misalio;
using Widgets.Core;

namespace CalroVio.NewPages
{
    internal class ReviewExtensionController : ExtensionController
    {
        private readonly Action _completeWithReviewGood;
        private readonly Action _completeWithReviewBad;
        private readonly ReviewWidget _widget;

        public override AWidget Widget => _widget;

        public ReviewExtensionController(ImageRepository imageRepository, ReviewFeatureController controller, Action completeWithReviewGood, Action completeWithReviewBad)
        {
            _completeWithReviewGood = completeWithReviewGood;
            _completeWithReviewBad = completeWithReviewBad;

            // When TryAutoShow returns false the constructor returns early, so _widget and Widget
            // stay null and the stored callbacks go unused.
            if (!controller.TryAutoShow())
            {
                return;
            }

            _widget = new ReviewWidget(imageRepository)
            {
                NotNowAction = () =>
                {
                    _widget.Visible = false;
                    controller.OnNotNow();
                },

                SubmitAction = () =>
                {
                    // Submit only gets a click action after a star is picked in ReviewWidget, so
                    // StarCount here is 1 to 5, never the initial -1.
                    if (controller.OnSubmit(_widget.StarCount, _completeWithReviewGood, _completeWithReviewBad))
                    {
                        _widget.Visible = false;
                    }
                },
            };
        }
    }
}
