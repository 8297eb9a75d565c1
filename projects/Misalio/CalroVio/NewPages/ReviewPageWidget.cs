/*
 * Page widget whose only content is a ReviewWidget, kept public so a controller can set its
 * actions and read its star count.
 */
using Widgets.Core;

namespace CalroVio.NewPages
{
    internal class ReviewPageWidget : DefaultPageWidgetBase
    {
        public readonly ReviewWidget ReviewWidget;

        public ReviewPageWidget(ImageRepository imageRepository) : base(imageRepository)
        {
            ReviewWidget = new ReviewWidget(imageRepository);
            Widgets = ReviewWidget;
        }
    }
}
