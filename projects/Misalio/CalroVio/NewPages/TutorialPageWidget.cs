/*
 * Builds a four-page tutorial inside a PagerWidget, each page stacking an animated canvas, a
 * message image, a dots image and a button row. Each page's canvas is registered in _canvasList in
 * build order, so list position equals pager index, and OnPageChanged turns on continuous redraw
 * only for the current page's canvas. Each canvas keeps its own animation clock, fed by the time
 * between draws, and every animation on a page is sampled from that one clock. The Skip, Next and
 * Get started buttons call the public action fields, and Next also advances the pager itself.
 */
using System;
using System.Collections.Generic;
using Misalio;
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages;

internal class TutorialPageWidget : DefaultPageWidgetBase
{
    /// <summary>
    /// The pager's index is zero-based, while the image names built by BuildDots and BuildMessage
    /// count pages from 1.
    /// </summary>
    public BindableValue<int> PageIndex => _pager.PageIndexValue;
    /// <summary>
    /// These callbacks may be left null; every call site uses ?.Invoke.
    /// </summary>
    public Action NextAction;
    public Action SkipAction;
    public Action GetStartedAction;

    private readonly ImageRepository _imageRepository;
    private readonly PagerWidget _pager;
    /// <summary>
    /// Filled by BuildCanvas, one entry per page in page order; OnPageChanged relies on that order
    /// to match canvases to pager indices.
    /// </summary>
    private readonly List<CanvasExWidget> _canvasList = new List<CanvasExWidget>();

    public TutorialPageWidget(
        ImageRepository imageRepository) : base(imageRepository)
    {
        _imageRepository = imageRepository;
        var page1 = BuildPage1();
        var page2 = BuildPage2();
        var page3 = BuildPage3();
        var page4 = BuildPage4();
        _pager = new PagerWidget
        {
            Pages = (page1, page2, page3, page4),
        };
        // Subscribed after all four pages are built, so _canvasList already holds every canvas
        // when the handler runs.
        _pager.PageIndexValue.Subscribe(OnPageChanged);
        Widgets = _pager;
    }

    private void OnPageChanged(int index)
    {
        // Enables AutoInvalidate for the canvas at index and disables it for the rest: moving to
        // index 2 enables only the third page's canvas, and an index outside 0–3 leaves all four
        // off.
        for (var i = 0; i < _canvasList.Count; i++)
        {
            _canvasList[i].AutoInvalidate = i == index;
        }
    }

    private VerticalGridWidget BuildPage1()
    {
        // Moves between 131.7 and 87.7 over 1800 ms; the value is subtracted from the canvas
        // height below, so it is the item's distance up from the bottom edge.
        var anim1 = new PingPongInfiniteAnimation(new Animation()
            .WithDuration(1800)
            .WithBounds(131.7, 87.7)
            .WithEasing(Animation.EaseInOutQuad)
        );
        var bgImg = _imageRepository.GetImage("tutorial.page1_img_bg.png");
        var item1Img = _imageRepository.GetImage("tutorial.page1_img_item1.png");
        var canvas = BuildCanvas((tdh, t) =>
        {
            tdh.DrawImage(bgImg, 0, 0, tdh.Width, tdh.Height);
            tdh.DrawImage(item1Img, 76.5f, tdh.Height - (float)anim1.GetValue(t), 133.5f, 2.7f);
        });
        var dots = BuildDots(1);
        var message = BuildMessage(1);
        var buttons = BuildSkipButton();
        return new VerticalGridWidget
        {
            Widgets = (canvas, message, dots, buttons),
        };
    }
    
    private VerticalGridWidget BuildPage2()
    {
        // An 1800 ms move from 120 to 247 followed by a 300 ms hold at 247, so the item rests at
        // 247 before the sequence continues.
        var anim = new PingPongInfiniteAnimation(new SequenceAnimation()
            .AddAnimation(new Animation()
                .WithDuration(1800)
                .WithBounds(120, 247)
                .WithEasing(Animation.EaseOutCubic)
            )
            .AddAnimation(new Animation()
                .WithDuration(300)
                .WithBounds(247, 247)
            )
        );
        var bgImg = _imageRepository.GetImage("tutorial.page2_img_bg.png");
        var fgImg = _imageRepository.GetImage("tutorial.page2_img_fg.png");
        var item1Img = _imageRepository.GetImage("tutorial.page2_img_item1.png");
        var canvas = BuildCanvas((tdh, t) =>
        {
            tdh.DrawImage(bgImg, 0, 0, tdh.Width, tdh.Height);
            // Drawn before fgImg, so the foreground image paints over it where they overlap; only
            // the x position is animated.
            tdh.DrawImage(item1Img, (float)anim.GetValue(t), 86, 72, 357);
            tdh.DrawImage(fgImg, 79, 89, 163, 357);
        });
        var dots = BuildDots(2);
        var message = BuildMessage(2);
        var buttons = BuildSkipButton();
        return new VerticalGridWidget
        {
            Widgets = (canvas, message, dots, buttons),
        };
    }
    
    private VerticalGridWidget BuildPage3()
    {
        // Local factory, so every item on this page shares the 1800 ms duration and easing; since
        // all are sampled with the same t, the items move in step.
        PingPongInfiniteAnimation Anim(double x1, double x2) => new PingPongInfiniteAnimation(
            new Animation()
                .WithDuration(1800)
                .WithBounds(x1, x2)
                .WithEasing(Animation.EaseInOutCubic)
        );
        var item1X = Anim(194, 195);
        var item1Y = Anim(132, 134);
        var item1A = Anim(33, 29);
        var item2X = Anim(259, 253);
        var item2Y = Anim(254, 252);
        var item2A = Anim(0, 7);
        var item3X = Anim(101, 99);
        var item3Y = Anim(83, 80);
        var item3A = Anim(29, 35);
        var bgImg = _imageRepository.GetImage("tutorial.page3_img_bg.png");
        var item1Img = _imageRepository.GetImage("tutorial.page3_img_item1.png");
        var item2Img = _imageRepository.GetImage("tutorial.page3_img_item2.png");
        var canvas = BuildCanvas((tdh, t) =>
        {
            tdh.DrawImage(bgImg, 0, 0, tdh.Width, tdh.Height);
            // item1Img is drawn twice at two sizes, each with its own position and sixth-argument
            // animation.
            tdh.DrawImage(item1Img, item1X.GetValueF(t), item1Y.GetValueF(t), 149, 140, item1A.GetValueF(t));
            tdh.DrawImage(item1Img, item2X.GetValueF(t), item2Y.GetValueF(t), 110, 104, item2A.GetValueF(t));
            tdh.DrawImage(item2Img, item3X.GetValueF(t), item3Y.GetValueF(t), 80, 95, item3A.GetValueF(t));
        });
        var dots = BuildDots(3);
        var message = BuildMessage(3);
        var buttons = BuildSkipButton();
        return new VerticalGridWidget
        {
            Widgets = (canvas, message, dots, buttons),
        };
    }
    
    private VerticalGridWidget BuildPage4()
    {
        PingPongInfiniteAnimation Anim(double x1, double x2) => new PingPongInfiniteAnimation(
            new Animation()
                .WithDuration(1800)
                .WithBounds(x1, x2)
                .WithEasing(Animation.EaseInOutCubic)
        );
        // item4X has equal bounds, so that item only moves vertically.
        var item1X = Anim(24, 17);
        var item1Y = Anim(300, 289);
        var item1A = Anim(80, 74);
        var item2X = Anim(245, 237);
        var item2Y = Anim(184, 190);
        var item3X = Anim(275, 266);
        var item3Y = Anim(288, 282);
        var item4X = Anim(213, 213);
        var item4Y = Anim(361, 344);
        var bgImg = _imageRepository.GetImage("tutorial.page4_img_bg.png");
        var fgImg = _imageRepository.GetImage("tutorial.page4_img_fg.png");
        var item1Img = _imageRepository.GetImage("tutorial.page4_img_item1.png");
        var item2Img = _imageRepository.GetImage("tutorial.page4_img_item2.png");
        var canvas = BuildCanvas((tdh, t) =>
        {
            tdh.DrawImage(bgImg, 0, 0, tdh.Width, tdh.Height);
            tdh.DrawImage(item1Img, item1X.GetValueF(t), item1Y.GetValueF(t), 178, 151, item1A.GetValueF(t));
            tdh.DrawImage(item2Img, item2X.GetValueF(t), item2Y.GetValueF(t), 87, 85);
            tdh.DrawImage(item2Img, item3X.GetValueF(t), item3Y.GetValueF(t), 68, 67);
            tdh.DrawImage(item2Img, item4X.GetValueF(t), item4Y.GetValueF(t), 46, 45);
            tdh.DrawImage(fgImg, 10, 220, 161, 207, 21);
        });
        var dots = BuildDots(4);
        var message = BuildMessage(4);
        // On the last page a single button replaces the Skip/Next row; it keeps that row's side
        // and bottom margins but is 48 high instead of 32.
        var button1 = new ButtonWidget
        {
            LayoutParams = new LayoutOpt
            {
                LeftRight = 40,
                Top = 8,
                Bottom = 40,
                Height = 48,
            },
            ClickAction = () =>
            {
                GetStartedAction?.Invoke();
            },
            Text = "Get started",
            TextColor = (255, 255, 255),
            BorderRadius = 9,
            BorderFillColor = 0x52BEFF.ToRgbaColor(),
        };
        return new VerticalGridWidget
        {
            Widgets = (canvas, message, dots, button1),
        };
    }

    private HorizontalGridWidget BuildSkipButton()
    {
        var button1 = new ButtonWidget
        {
            TextSize = 16,
            TextColor = 0x52BEFF.ToRgbaColor(),
            Text = "Skip",
            ClickAction = () =>
            {
                // Skip does not move the pager; it only reports through SkipAction.
                SkipAction?.Invoke();
            },
            LayoutParams = new LayoutOpt
            {
                Width = 50,
            },
        };
        var button2 = new ButtonWidget
        {
            TextSize = 16,
            TextColor = 0x52BEFF.ToRgbaColor(),
            Text = "Next",
            ClickAction = () =>
            {
                // NextAction runs before NextPage is called, so a handler runs before this click
                // changes PageIndex.
                NextAction?.Invoke();
                _pager.NextPage();
            },
            LayoutParams = new LayoutOpt
            {
                Width = 50,
            },
        };
        // Three columns: Skip, an empty TextWidget in the middle, and Next, with both buttons 50
        // wide.
        return new HorizontalGridWidget
        {
            LayoutParams = new LayoutOpt
            {
                LeftRight = 40,
                Top = 8,
                Bottom = 40,
                Height = 32,
            },
            Widgets = (button1, new TextWidget(), button2),
        };
    }

    /// <summary>
    /// Every call adds a canvas to _canvasList, so this must run exactly once per page and in page
    /// order; the clock below is local to each canvas and only advances when that canvas is drawn.
    /// </summary>
    private CanvasExWidget BuildCanvas(Action<TransformedDrawHelper, TimeSpan> onDraw)
    {
        var canvas = new CanvasExWidget();
        _canvasList.Add(canvas);
        var startTime = DateTime.UtcNow;
        var time = TimeSpan.Zero;
        // Caps each step at 100 ms: if a canvas goes undrawn for 5 s, its clock moves only 100 ms,
        // so the animation resumes near where it stopped instead of jumping.
        var limit = TimeSpan.FromMilliseconds(100);
        canvas.DrawFunc = dh =>
        {
            var tdh = TransformedDrawHelper.InnerCenter(dh, 393, 464); // Shared across all devices
            var endTime = DateTime.UtcNow;
            var elapsedTime = endTime - startTime;
            // startTime is reset on every draw, so elapsedTime is the gap since the previous draw,
            // or since BuildCanvas ran for the first draw.
            startTime = endTime;
            time += elapsedTime < limit ? elapsedTime : limit;
            onDraw.Invoke(tdh, time);
        };
        return canvas;
    }
    
    /// <summary>
    /// index is the 1-based page number used in the image name, not the pager's zero-based index.
    /// </summary>
    private AWidget BuildDots(int index) => new ImageWidget
    {
        Image = _imageRepository.GetImage($"tutorial.page{index}_dots.png"),
        ImageAlignment = ImageAlignment.Center,
        LayoutParams = new LayoutParams()
            .WithHeight(6)
            .WithTop(24)
            .WithBottom(32),
    };
    
    private AWidget BuildMessage(int index) => new ImageWidget
    {
        Image = _imageRepository.GetImage($"tutorial.page{index}_text.png"),
        ImageAlignment = ImageAlignment.Center,
        LayoutParams = new LayoutParams()
            .WithHeight(122)
            .WithTop(48),
    };
}
