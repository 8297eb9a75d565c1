/*
 * Measurement units for graphics sizes; Pixel is the only one defined.
 */
namespace NORNERIO;

public enum GraphicsUnit
{
   Pixel
}
