/*
 * Three message kinds, numbered from zero in the order declared.
 */
namespace Braveren.SmartMessage
{
  public enum MessageType
  {
	Update,
	Offer,
	Training
  }
}
