/*
 * Kinds of transform target, from None at zero to MyDvd at six.
 */
namespace Braveren.TaltaNia
{
    public enum TransformType
    {
        None,
        File,
        Dvd,
        MobileDevice,
        Web,
        XML,
        MyDvd
    }
}
