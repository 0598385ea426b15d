/*
 * Empty event arguments passed to the weak event test's observers.
 */
using System;

internal class TestEventArgs : EventArgs
{
}
