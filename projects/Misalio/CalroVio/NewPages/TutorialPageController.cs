/*
 * Runs the intro tutorial page and reports its use to the tracker. Each page change logs an
 * IntroPage_ event with a 1-based number, and Next, Skip and Get Started log their own events.
 * RunAsync binds Skip and Get Started to close the given tutorial state, then waits for that
 * state's result.
 */
using Misalio;
using Widgets.Core;
using static Misalio.Storyboards.MainStoryboardTemplate2;

namespace CalroVio.NewPages
{
    internal class TutorialPageController : DefaultPageControllerBase
    {
        private readonly TrackerComponent _tracker;
        private readonly TutorialPageWidget _page;

        public override DefaultPageWidgetBase Page => _page;

        public TutorialPageController(ImageRepository imageRepository, TrackerComponent tracker)
        {
            _tracker = tracker;
            _page = new TutorialPageWidget(imageRepository);

            _page.PageIndex.Subscribe(OnPageChanged);

            _page.NextAction = () =>
            {
                _tracker.TrackEvent("IntroNextButtonPressed");
            };
        }

        private void OnPageChanged(int index)
        {
            // Page indices are 0-based, so index 0 is logged as IntroPage_1.
            _tracker.TrackEvent($"IntroPage_{index + 1}");
        }

        public async Task RunAsync(TutorialState state)
        {
            // Skip and Get Started are set per run because they close the state passed to this
            // call; Next is set once in the constructor because it only tracks.
            _page.SkipAction = () =>
            {
                _tracker.TrackEvent("IntroSkipButtonPressed");
                state.CompleteWithClose();
            };

            _page.GetStartedAction = () =>
            {
                _tracker.TrackEvent("IntroGetStartedButtonPressed");
                state.CompleteWithClose();
            };

            // Returns once the state produces its result, for example after Skip or Get Started
            // calls CompleteWithClose.
            await state.GetResult();
        }
    }
}
