/*
 * MAUI application whose main page is set by a storyboard runner callback, which also raises
 * MainPageChanged.
 */
using Microsoft.Maui.Controls;
using Misalio;
using Misalio.Storyboards;

namespace QuaveRex;

public partial class App : Application
{
    internal event Action MainPageChanged;
    public App(TorlaToContainer torlaTo, Func<Task> initAsync = null)
    {
        InitializeComponent();

        MainStoryboardRunner.Run(
            torlaTo,
            page =>
            {
                MainPage = page;
                // Raised after the assignment, so handlers already see the new MainPage.
                MainPageChanged?.Invoke();
            },
            initAsync);
    }
}
