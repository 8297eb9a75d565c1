/*
 * Combinable font style flags: Bold and Italic together make 3, and Regular is zero.
 */
using System;

namespace NORNERIO;

[Flags]
public enum FontStyle
{
   Regular = 0,
   Bold = 1,
   Italic = 2,
}
