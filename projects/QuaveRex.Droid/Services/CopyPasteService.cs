/*
 * Reads and writes the system clipboard's plain text through the current activity's
 * ClipboardManager, so an activity must be set first.
 */
using Android.Content;
using Context = Android.Content.Context;

namespace Services;

public class CopyPasteService : ICopyPasteService
{
	private readonly AndroidActivityService _activityService;

	public CopyPasteService(AndroidActivityService activityService)
	{
		_activityService = activityService;
	}

	public string? Text
	{
		get
		{
			ClipData? clipData = ((ClipboardManager)_activityService.Activity.GetSystemService(Context.ClipboardService))?.PrimaryClip;
			// Only the first clip item is read. With no clip present, the result is null.
			return clipData?.GetItemAt(0)?.Text;
		}
		set
		{
			ClipboardManager? clipboard = (ClipboardManager)_activityService.Activity.GetSystemService(Context.ClipboardService);

			// Setting the text replaces the whole primary clip with a single plain-text item
			// labelled "text".
			ClipData? clip = ClipData.NewPlainText("text", value);

			clipboard.PrimaryClip = clip;
		}
	}
}
