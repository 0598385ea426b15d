/*
 * Declares a string key and value pair, both settable.
 */
namespace Braveren.ULServices
{
    public interface IULSParameter
    {
        string Key { get; set; }
        string Value { get; set; }
    }
}
