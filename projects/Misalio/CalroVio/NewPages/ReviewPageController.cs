/*
 * Hosts a ReviewWidget as a full page and lets a caller await the user's choice. RunAsync rewires
 * the widget's Not now and Submit actions on each call. It finishes when Not now is pressed or
 * when OnSubmit accepts the rating.
 */
using Misalio;
using Widgets.Core;

namespace CalroVio.NewPages
{
    internal class ReviewPageController : DefaultPageControllerBase
    {
        private readonly ReviewFeatureController _review;
        private readonly ReviewPageWidget _page;

        public override DefaultPageWidgetBase Page => _page;

        public ReviewPageController(ReviewFeatureController review, ImageRepository imageRepository)
        {
            _review = review;
            _page = new ReviewPageWidget(imageRepository);
        }

        internal async Task RunAsync(Action completeWithNotNow, Action completeWithStarsGood, Action completeWithStarsBad)
        {
            // TrySetResult is used so a second press after the task completed does not throw.
            var completion = new TaskCompletionSource();

            _page.ReviewWidget.NotNowAction = () =>
            {
                _review.OnNotNow();
                completeWithNotNow();
                completion.TrySetResult();
            };

            _page.ReviewWidget.SubmitAction = () =>
            {
                // If OnSubmit returns false the task stays pending, so the page stays up and the
                // user can change the rating and submit again.
                if (_review.OnSubmit(_page.ReviewWidget.StarCount, completeWithStarsGood, completeWithStarsBad))
                {
                    completion.TrySetResult();
                }
            };

            await completion.Task;
        }
    }
}
