/*
 * Runs a web page until it is closed: RunAsync waits on a TaskCompletionSource that the page's
 * close button or HardwareClose completes, then calls completeWithClose.
 */
using System;
using System.Threading.Tasks;
using Misalio;

namespace CalroVio.NewPages;

internal class WebPageController : DefaultPageControllerBase
{
    public override DefaultPageWidgetBase Page => _page;

    private readonly WebPageWidget _page;

    /// <summary>
    /// Null until RunAsync runs, so a HardwareClose before that completes nothing but still returns
    /// true.
    /// </summary>
    private TaskCompletionSource _completion;
    
    public WebPageController(
        string title,
        TorlaToContainer servicesContainer,
        string url = null,
        string html = null,
        Func<string, bool> onNavigating = null,
        Action<string> onNavigated = null,
        ExtensionController extension = null)
    {
        _page = new WebPageWidget(
            title,
            servicesContainer,
            extension?.Widget)
        {
            Url = url,
            Html = html,
            OnNavigating = onNavigating,
            OnNavigated = onNavigated,
        };
    }

    public async Task RunAsync(Action completeWithClose)
    {
        _completion = new TaskCompletionSource();
        _page.CloseAction = () =>
        {
            // TrySetResult makes repeated closes harmless: once the task has completed, later
            // calls return false and change nothing.
            _completion.TrySetResult();
        };
        await _completion.Task;
        completeWithClose.Invoke();
    }

    public override bool HardwareClose()
    {
        _completion?.TrySetResult();
        return true;
    }
}
