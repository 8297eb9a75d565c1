/*
 * Decides when to offer the rating prompt from counters kept in Cfg. AllowReview arms it,
 * TryAutoShow checks the stored state, OnNotNow records a refusal at the current run, and OnSubmit
 * ends it for good by marking the app reviewed.
 */
namespace Misalio;

public class ReviewFeatureController
{
    const int RunsAfterNotNow = 3;

    readonly Cfg _cfg;
    readonly TrackerComponent _tracker;

    public ReviewFeatureController(Cfg cfg, TrackerComponent tracker)
    {
        _cfg = cfg;
        _tracker = tracker;
    }

    public void AllowReview()
    {
        _cfg.ReviewEnabledTimestamp = Cfg.CurrentTimestamp;
    }

    public bool TryAutoShow()
    {
        if (_cfg.IsReviewed || _cfg.ReviewEnabledTimestamp == 0)
            return false;

        // After a refusal the prompt waits three runs: refused on run 5, run 7 gives 2 and false,
        // run 8 gives 3 and true.
        return _cfg.LastNotNowTimestamp == 0 || _cfg.RunNumber - _cfg.LastNotNowRunNumber >= RunsAfterNotNow;
    }

    public void OnNotNow()
    {
        _tracker.TrackEvent("RateUsNotNowPressed");
        _cfg.LastNotNowTimestamp = Cfg.CurrentTimestamp;
        _cfg.LastNotNowRunNumber = _cfg.RunNumber;
    }

    /// <summary>
    /// Fewer than one star is ignored and returns false; 4 or 5 stars call good, 1 to 3 call bad,
    /// and either way TryAutoShow returns false from then on.
    /// </summary>
    public bool OnSubmit(int stars, Action good, Action bad)
    {
        if (stars < 1)
            return false;

        _tracker.TrackEvent("RateUsSubmitPressed", "stars", stars);
        _cfg.IsReviewed = true;
        if (stars >= 4)
            good();
        else
            bad();
        return true;
    }
}
