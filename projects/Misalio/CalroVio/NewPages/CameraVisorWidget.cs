/*
 * Runs a full-screen barcode and text scanner with a darkened overlay around a framed visor
 * rectangle. Each camera frame first resizes the camera view to cover the screen at the preview's
 * aspect ratio, then is republished through FrameValue. The canvas redraws the overlay whenever
 * the visor rectangle moves or resizes. HasKeyboard changes the visor's bottom edge and lays the
 * widget out again.
 */
using Services;
using Widgets.Camera;
using Widgets.Core;
using Widgets.Ext;

namespace CalroVio.NewPages;

internal class CameraVisorWidget : OverflowWidget {
	readonly IPlatformInfo _platformInfo;
	readonly CameraScannerWidget _camera;
	readonly OverflowWidget _rect;

	public bool Torch {
		get => _camera.Torch;
		set => _camera.Torch = value;
	}

	public bool HasKeyboard {
		set {
			if (value) {
				// With a keyboard, the bottom margin shrinks from 170 to 90, extending the
				// rectangle downward; calling Layout makes the new margin take effect immediately.
				_rect.LayoutParams = _rect.LayoutParams.WithBottom(90);
			} else {
				_rect.LayoutParams = _rect.LayoutParams.WithBottom(170);
			}
			Layout();
		}
	}

	public readonly BindableValue<FrameResult?> FrameValue = new(null);

	public CameraVisorWidget(ImageRepository imageRepository, IPlatformInfo platformInfo) {
		_platformInfo = platformInfo;
		_camera = new CameraScannerWidget {
			ScanMode = CameraScannerWidgetMode.BarcodeAndText,
			LayoutParams = new LayoutParams().WithTop(0).WithSize((float)platformInfo.ScreenWidth, (float)platformInfo.ScreenHeight)
		};
		_camera.FrameValue.Add(OnBarcodeScanned);

		var canvas = new CanvasWidget {
			OnVisualFunc = OnVisual
		};

		var borderWidget1 = new ImageWidget {
			Image = imageRepository.GetImage("camera_frame_1.png"),
			LayoutParams = new LayoutParams().WithSize(20, 20).WithRight(0).WithBottom(0)
		};
		var borderWidget2 = new ImageWidget {
			Image = imageRepository.GetImage("camera_frame_2.png"),
			LayoutParams = new LayoutParams().WithSize(20, 20).WithLeft(0).WithBottom(0)
		};
		var borderWidget3 = new ImageWidget {
			Image = imageRepository.GetImage("camera_frame_3.png"),
			LayoutParams = new LayoutParams().WithSize(20, 20).WithRight(0).WithTop(0)
		};
		var borderWidget4 = new ImageWidget {
			Image = imageRepository.GetImage("camera_frame_4.png"),
			LayoutParams = new LayoutParams().WithSize(20, 20).WithLeft(0).WithTop(0)
		};
		var borderWidget5 = new BorderWidget {
			FillColor = new(219, 68, 55),
			Radius = 3,
			LayoutParams = new LayoutParams().WithHeight(6).WithLeft(0).WithRight(0)
		};

		_rect = new OverflowWidget {
			Widgets = [
				borderWidget1,
				borderWidget2,
				borderWidget3,
				borderWidget4,
				borderWidget5
			],
			LayoutParams = new LayoutParams()
				.WithRight(40).WithLeft(40)
				.WithTop(90).WithBottom(170)
		};
		// OnVisual reads _rect's position and size, so any change to either must repaint the
		// canvas.
		_rect.SizeValue.Add(_ => {
			canvas?.InvalidateVisual();
		});
		_rect.PositionValue.Add(_ => {
			canvas?.InvalidateVisual();
		});

		Widgets = [
			_camera,
			canvas,
			_rect,
		];
	}

	IEnumerable<AVisualUnit> OnVisual(double width, double height) {
		if (_rect is null) {
			yield break;
		}
		// These corners are inset 5 units inside _rect; for example, a rect at (40, 90) sized 320
		// by 400 gives corners (45, 95) and (355, 485).
		var lx = _rect.X + 5;
		var ly = _rect.Y + 5;
		var rx = _rect.X + _rect.Width - 5;
		var ry = _rect.Y + _rect.Height - 5;

		// The polyline traces the whole canvas boundary, then joins to and traces the inset
		// rectangle, drawn in black at alpha 63 of 255.
		yield return new ShapeUnit(
			(0, 0),
			new RgbaColor(0, 0, 0, 63),
			new Polyline((width, 0), (width, height), (0, height), (0, 0),
				(lx, ly),
				(lx, ry),
				(rx, ry),
				(rx, ly),
				(lx, ly)
			)
		);
	}

	/// <summary>
	/// Resizing runs before FrameValue is updated, so listeners are notified only after the layout
	/// step.
	/// </summary>
	void OnBarcodeScanned(FrameResult? value) {
		UpdateCameraSize(value);
		FrameValue.Value = value;
	}

	void UpdateCameraSize(FrameResult? value) {
		if (value is null || _camera is null) {
			return;
		}
		var width = (float)_platformInfo.ScreenWidth;
		var height = (float)_platformInfo.ScreenHeight;
		// A zero screen or preview size would make the ratios infinite or NaN, so such frames are
		// ignored.
		if (width == 0 || height == 0) {
			return;
		}
		(var previewWidth, var previewHeight) = value.GetPreviewSize();
		if (previewWidth == 0 || previewHeight == 0) {
			return;
		}
		// Taking the larger ratio scales the preview to cover the screen. For a 400x800 screen and
		// a 480x640 preview, the ratios are 0.83 and 1.25, so the height is fixed at 800 and the
		// width becomes 1.25 × 480 = 600, overflowing horizontally.
		var widthRatio = width / previewWidth;
		var heightRatio = height / previewHeight;
		float newWidth, newHeight;
		if (widthRatio > heightRatio) {
			newWidth = width;
			newHeight = widthRatio * previewHeight;
		} else {  // widthRatio <= heightRatio
			newWidth = heightRatio * previewWidth;
			newHeight = height;
		}
		LayoutParamsUtils.TryGetWidth(_camera.LayoutParams, out var oldWidth);
		LayoutParamsUtils.TryGetHeight(_camera.LayoutParams, out var oldHeight);
		// Skipping unchanged sizes avoids a layout pass on every frame.
		if (oldWidth == newWidth && oldHeight == newHeight) {
			return;  // Nothing changed
		}
		if (float.IsNaN(newWidth) || float.IsNaN(newHeight)) {
			return;
		}
		_camera.LayoutParams.WithSize(newWidth, newHeight);
		Layout();
	}
}
