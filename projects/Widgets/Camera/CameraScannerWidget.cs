/*
 * Holds a camera scanner widget's scan mode, torch flag and latest frame, each in a BindableValue
 * that starts as None, false and null, with plain properties as shortcuts onto them.
 */
using Widgets.Core;

namespace Widgets.Camera
{
  public class CameraScannerWidget: AWidget
  {
    public readonly BindableValue<CameraScannerWidgetMode> ScanModeValue = new BindableValue<CameraScannerWidgetMode>(CameraScannerWidgetMode.None);
    public readonly BindableValue<bool> TorchValue = new BindableValue<bool>(false);
    public readonly BindableValue<FrameResult> FrameValue = new BindableValue<FrameResult>(null);

    /// <summary>
    /// Getting or setting any of these properties goes straight to the matching bindable's Value,
    /// so code using the property and code using the bindable see the same value.
    /// </summary>
    public CameraScannerWidgetMode ScanMode
    {
      get => ScanModeValue.Value;
      set => ScanModeValue.Value = value;
    }

    public bool Torch
    {
      get => TorchValue.Value;
      set => TorchValue.Value = value;
    }

    public FrameResult Frame
    {
      get => FrameValue.Value;
      set => FrameValue.Value = value;
    }
  }

  public enum CameraScannerWidgetMode
  {
    None,
    BarcodeOnly,
    TextOnly,
    BarcodeAndText,
  }
}
