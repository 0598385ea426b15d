/*
 * Marks which image parameters a request uses, one bit per parameter, so values combine with | and
 * are tested with &.
 */
using System;
namespace Braveren.TaltaNia
{ [Flags]
  public enum ImageParameterUsageFlags
  { 
   None                 = 0,
   Position             = 1 << 0,
   Width                = 1 << 1,
   Height               = 1 << 2,
   ScalingAlgorithm     = 1 << 3,
   GrabOptions          = 1 << 4,
   ClipIndex            = 1 << 5,
   ThumbnailIndex       = 1 << 6,
   MarkIn               = 1 << 7,
   MarkOut              = 1 << 8,
   NoTopFilter          = 1 << 9,
   DontKeepAspect       = 1 << 10,
   SquarePixels         = 1 << 11,
   TrackIndex           = 1 << 12,
   Force2D              = 1 << 13,
   RemoveBackground     = 1 << 14,
   /// <summary>
   /// Flags is the fifteen low bits set, 0x7FFF, covering every member from Position through
   /// RemoveBackground.
   /// </summary>
   Flags                = (1 << 15) - 1
   }
}
