/*
 * Answers a bool per feature enum name and raises change notification for one name.
 */
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
	public interface IPixieHelper : IPublicInterface
	{
		bool this[string featureEnumName] { get; }
        void RaiseFeaturePropertyChanged(string featureEnumName);
	}
}
