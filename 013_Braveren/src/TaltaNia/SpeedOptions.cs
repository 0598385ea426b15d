/*
 * Two combinable speed bits; Flags is their union, value 3.
 */
using System;
namespace Braveren.TaltaNia
{ [Flags]
  public enum SpeedOptions 
  {
	None   = 0x00000000,
	Smooth = 0x00000001,
	HoldPitch = 0x00000002,
	Flags = Smooth | HoldPitch
  }
}
