/*
 * Checks the arithmetic of the widget layout containers: each test sets a container's padding,
 * spacing and size, then asserts the positions and sizes its children receive. Child layout params
 * give fixed sizes, edge offsets, proportional weights and ordering. The overlay, the two grids
 * and the two stacks are laid out as soon as their size or children are set, while the pager
 * animates, so its tests poll with WaitFor. The list cases check row placement and which recycled
 * rows are attached at a given scroll offset.
 */
using System.Linq;
using System.Threading.Tasks;
using Widgets.Core;
using Widgets.Ext;
using Xunit;

namespace Misalio.Tests.Widgets {
    public class LayoutTests {
        /// <summary>
        /// Wraps a layout-params set in a plain text widget, which then serves only as a box to be
        /// placed.
        /// </summary>
        private static TextWidget Child(LayoutParams lp) => new TextWidget { LayoutParams = lp };

        [Fact]
        public void OverflowAnchorsCentresAndStretches() {
            // Padding 2 inside a 104x54 box leaves a 100x50 area starting at (2, 2), so left 5 and
            // top 3 put this child at (7, 5).
            var left = Child(new LayoutParams().WithSize(20, 10).WithLeft(5).WithTop(3));
            // Anchored to the far edges: x = 104 - 2 - 5 - 20 = 77 and y = 54 - 2 - 3 - 10 = 39.
            var right = Child(new LayoutParams().WithSize(20, 10).WithRight(5).WithBottom(3));
            // With no offsets the child is centred: x = 2 + (100 - 20) / 2 = 42 and y = 2 + (50 -
            // 10) / 2 = 22.
            var centred = Child(new LayoutParams().WithSize(20, 10));
            // Offsets on both sides of an axis stretch the child: width 100 - 10 - 20 = 70 at x
            // 12, height 50 at y 2.
            var stretched = Child(new LayoutParams().WithLeft(10).WithRight(20).WithTop(0).WithBottom(0));
            var overflow = new OverflowWidget { Padding = 2, Widgets = (left, right, centred, stretched) };
            overflow.Size = (104, 54);

            Assert.Equal((7f, 5f), (left.X, left.Y));
            Assert.Equal((77f, 39f), (right.X, right.Y));
            Assert.Equal((42f, 22f), (centred.X, centred.Y));
            Assert.Equal(new Vector2(12, 2), stretched.Position);
            Assert.Equal(new Vector2(70, 50), stretched.Size);
        }

        [Fact]
        public void HorizontalGridSharesWhatFixedChildrenLeave() {
            var fixedChild = Child(new LayoutParams().WithWidth(20));
            var one = Child(new LayoutParams());
            var two = Child(new LayoutParams().WithWidthProportional(2).WithTop(4));
            // Inner width 110 - 10 = 100, minus two spacings of 10, leaves 80; the fixed child
            // takes 20 and the remaining 60 splits 1:2 between the default weight and weight 2,
            // giving widths 20 and 40.
            var grid = new HorizontalGridWidget { Padding = 5, Spacing = 10, Widgets = (fixedChild, one, two) };
            grid.Size = (110, 30);

            Assert.Equal((5f, 20f), (fixedChild.X, fixedChild.Width));
            Assert.Equal((35f, 20f), (one.X, one.Width));
            Assert.Equal((65f, 40f), (two.X, two.Width));
            // Top 4 shifts the last child to y = 5 + 4 = 9 and shrinks its height to 30 - 10 - 4 =
            // 16.
            Assert.Equal((9f, 16f), (two.Y, two.Height));

            // Order 5 sorts this child after the other two, so they move left to x 5 and 35 and it
            // lands at 35 + 40 + 10 = 85.
            fixedChild.LayoutParams = new LayoutParams().WithWidth(20).WithOrder(5);
            Assert.Equal(85f, fixedChild.X);
            Assert.Equal(5f, one.X);
        }

        [Fact]
        public void VerticalGridLaysOutDownwards() {
            var top = Child(new LayoutParams().WithHeight(10));
            var rest = Child(new LayoutParams().WithLeft(3).WithRight(3));
            var grid = new VerticalGridWidget { Spacing = 2, Widgets = (top, rest) };
            grid.Size = (40, 50);

            // Without padding the second child starts after height 10 plus spacing 2, takes the
            // remaining 50 - 12 = 38 in height, and loses 3 on each side in width.
            Assert.Equal(new Vector2(0, 12), new Vector2(top.Y, rest.Y));
            Assert.Equal(new Vector2(34, 38), rest.Size);
        }

        [Fact]
        public void StacksSizeThemselves() {
            var row = new HorizontalStackWidget {
                Padding = 2, Spacing = 5,
                Widgets = (Child(new LayoutParams().WithWidth(10)), Child(new LayoutParams().WithWidth(20).WithLeft(1)))
            };
            // Padding 2 + 10 + spacing 5 + left 1 + 20 + padding 2 = 40; the stack also writes
            // this width into its own layout params.
            Assert.Equal(40f, row.Width);
            Assert.Equal(40f, row.LayoutParams.GetValueOrZero(LayoutParamsUtils.WidthKey));

            var column = new VerticalStackWidget {
                LayoutParams = new LayoutParams().WithTop(7),
                Padding = 12, Spacing = 6,
                Widgets = (Child(new LayoutParams().WithHeight(30)), Child(new LayoutParams().WithHeight(44)))
            };
            // 12 + 30 + 6 + 44 + 12 = 104; storing the height keeps the top value already in the
            // layout params.
            Assert.Equal(104f, column.Height);
            Assert.Equal(7f, column.LayoutParams.GetTop());
            Assert.Equal(104f, column.LayoutParams.GetValueOrZero(LayoutParamsUtils.HeightKey));
        }

        [Fact]
        public async Task PagerPagesByTapAndBySwipe() {
            var pager = new PagerWidget { Pages = (new TextWidget(), new TextWidget(), new TextWidget()) };
            pager.Size = (100, 50);
            // Pages sit side by side in one host container, which is moved horizontally to show a
            // page.
            var host = (ContainerWidget)pager.Widgets[0];
            Assert.Equal(new Vector2(300, 50), host.Size);
            Assert.Equal(200f, pager.Pages[2].X);

            pager.NextPage();
            await WaitFor(() => pager.PageIndexValue.Value == 1);
            Assert.Equal(-100f, host.X);

            var gesture = pager.Gestures.Single();
            // A 70-pixel drag to the left advances one page.
            gesture.OnEvent(new FingerDownEvent(80, 10, 0));
            gesture.OnEvent(new FingerMoveEvent(10, 10, 0));
            gesture.OnEvent(new FingerUpEvent(10, 10, 0));
            await WaitFor(() => pager.PageIndexValue.Value == 2);
            Assert.Equal(-200f, host.X);

            // A 10-pixel drag to the right is expected to settle back on page 2 rather than return
            // to page 1.
            gesture.OnEvent(new FingerDownEvent(10, 10, 0));
            gesture.OnEvent(new FingerMoveEvent(20, 10, 0));
            gesture.OnEvent(new FingerUpEvent(20, 10, 0));
            await WaitFor(() => host.X == -200f);
            Assert.Equal((-200f, 2), (host.X, pager.PageIndexValue.Value));

            // A tap on the last page stays there.
            pager.NextPage();
            // Nothing changes to wait on here, so a fixed pause gives any animation time to run.
            await Task.Delay(100);
            Assert.Equal((-200f, 2), (host.X, pager.PageIndexValue.Value));

            // Replacing the pages resizes the host to two page widths and lays the new pages out
            // again.
            pager.Pages = (new TextWidget(), new TextWidget());
            Assert.Equal(new Vector2(200, 50), host.Size);
            Assert.Equal(new Vector2(100, 0), pager.Pages[1].Position);
        }

        [Fact]
        public void ListsPlaceTheirRows() {
            var list = new ListWidget { ItemHeight = 30, DataTemplate = (item, _) => new TextWidget { Text = (string)item } };
            list.Size = (200, 100);
            list.ItemsSource = new object[] { "a", "b", "c" };
            var rows = ((ContainerWidget)list.Content!).Widgets;
            Assert.Equal(new[] { "a", "b", "c" }, rows.Cast<TextWidget>().Select(it => it.Text));
            // Rows are stacked at multiples of ItemHeight, so the third row starts at 2 * 30 = 60
            // and spans the full width.
            Assert.Equal(new Vector2(0, 60), rows[2].Position);
            Assert.Equal(new Vector2(200, 30), rows[2].Size);

            var items = Enumerable.Range(0, 5).Select(_ => new TextWidget { Height = 20 }).ToArray();
            var recycled = new RecycledListWidget { Spacing = 5 };
            // Rows of height 20 with spacing 5 start at 0, 25, 50, 75 and 100, giving content
            // height 5 * 20 + 4 * 5 = 120.
            recycled.Size = (100, 40);
            recycled.RecycledWidgets = items;
            var visible = ((ContainerWidget)recycled.Content!).Widgets;
            // A 40-high viewport at scroll 0 covers only the rows starting at 0 and 25.
            Assert.Equal(items.Take(2), visible);
            Assert.Equal(new Vector2(0, 25), items[1].Position);
            Assert.Equal(120f, recycled.Content!.Height);

            // From scroll 60 the viewport reaches 100, so rows 2 to 4 are expected, including the
            // row whose top sits exactly at 100.
            recycled.ScrollYValue.Value = 60;
            Assert.Equal(items.Skip(2), ((ContainerWidget)recycled.Content!).Widgets);
        }

        /// <summary>
        /// Polls every 10 ms up to 200 times, about two seconds, and returns quietly on timeout so
        /// the next assertion reports the failure.
        /// </summary>
        private static async Task WaitFor(System.Func<bool> condition) {
            for (int i = 0; i < 200 && !condition(); i++)
                await Task.Delay(10);
        }
    }

    internal static class LayoutParamsTestExt {
        /// <summary>
        /// Reads a float from layout params, giving 0 when the key is absent.
        /// </summary>
        public static float GetValueOrZero(this LayoutParams lp, string key) => lp.TryGetFloatValue(key, out var v) ? v : 0;
    }
}
