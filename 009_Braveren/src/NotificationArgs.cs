/*
 * Mutable integer payload that notification handlers read and then increment.
 */
using Braveren.AppFramework;

public class NotificationArgs
{
  public int Value;
}
