/*
 * Global settings service with Init and Exit calls and float or int Set by identifier; Get reads
 * floats only.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public interface IGlobalSettings : IPublicInterface
    {
        bool Init();
        bool Exit();

        bool Set(GlobalSetting Ident, float value);
        float Get(GlobalSetting Ident);
        bool Set(GlobalSetting Ident, int value);
    }
}
