/*
 * Covers core widget behaviour: change notification on bindable values, tap detection on buttons,
 * and ISBN extraction and preview sizing on camera frames. The theories build minimal detector and
 * frame results with empty corner arrays and a pixel reader that returns default values, so only
 * the text, barcode and rotation inputs matter.
 */
using System.Collections.Generic;
using System.Linq;
using Widgets.Camera;
using Widgets.Core;
using Xunit;

namespace Misalio.Tests.Widgets {
    public class WidgetCoreTests {
        [Fact]
        public void BindableValueNotifiesOnlyOnChangeUntilDisposed() {
            var value = new BindableValue<int>(1);
            var seen = new List<int>();
            // Subscribe delivers the current value 1 at once, while the handler registered with
            // Add receives only later changes, 2 and 3, hence its count of 2.
            var subscription = value.Subscribe(seen.Add);
            var changes = 0;
            value.Add(_ => changes++);

            // Setting the value it already holds notifies no one.
            value.Value = 1;
            value.Value = 2;
            subscription.Dispose();
            value.Value = 3;

            Assert.Equal(new[] { 1, 2 }, seen);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void TapOnButtonRunsClickActionAndCommand() {
            var clicks = 0;
            var commands = 0;
            var button = new ButtonWidget { ClickAction = () => clicks++ };
            button.Command.Add(() => commands++);

            void Tap(float x1, float x2) {
                foreach (var it in button.Gestures) it.OnEvent(new FingerDownEvent(x1, 5, 0));
                foreach (var it in button.Gestures) it.OnEvent(new FingerMoveEvent(x2, 5, 0));
                foreach (var it in button.Gestures) it.OnEvent(new FingerUpEvent(x2, 5, 0));
            }

            // A drag of 1 pixel counts as a tap; the 55-pixel drag that follows does not, so each
            // of the click action and the command fires once.
            Tap(5, 6);
            Tap(5, 60);

            Assert.Equal((1, 1), (clicks, commands));
        }

        [Theory]
        [InlineData("9780306406157", "", "9780306406157")]
        [InlineData("9791090636071", "", "9791090636071")]
        [InlineData("080442957X", "", "080442957X")]
        [InlineData("9780306406158", "", null)]
        [InlineData("", "ISBN 978-0-306-40615-7", "9780306406157")]
        [InlineData("", "ISBN 0-306-40615-2", "0306406152")]
        [InlineData("", "ISBN 0-306-40615-3", null)]
        public void CameraUtilsFindsIsbnsInBarcodesAndText(string barcode, string text, string? expected) {
            // Each case fills either the barcode or the text and leaves the other empty.
            var detection = new DetectorResult(640, 480, new[] { new DetectorResult.TextBlock(text, new Vector2[4]) },
                new[] { new DetectorResult.Barcode(barcode, new Vector2[4]) });
            var frame = new FrameResult(detection, 640, 480, 0, (x, y) => default);

            Assert.Equal(expected, frame.GetIsbnList().FirstOrDefault());
        }

        [Theory]
        [InlineData(0, 640, 480)]
        [InlineData(90, 480, 640)]
        [InlineData(45, 640, 480)]
        public void FramePreviewSizeFollowsRotation(int rotation, int width, int height) {
            Assert.Equal((width, height), new FrameResult(null, 640, 480, rotation, (x, y) => default).GetPreviewSize());
        }
    }
}
