/*
 * Contract with one initialization method that returns a bool.
 */
namespace Braveren.RenroTia.Api
{
    public interface IAsycInitModel
    {
        bool Initial();
    }
}
