/// <summary>
/// Which part of the environment an environment condition tests.
/// </summary>
internal enum EnvironmentType
{
	ET_STEREO,
	ET_PLATFORM,
	ET_PRODUCT,
	ET_SYSTEM
}
