/*
 * Chooses whether build status is detected automatically or forced to debug or release.
 */
namespace MiteRa.CommonTools
{
	public enum BuildStatusStrategy
	{
		AutoDetect,
		ForceDebug,
		ForceRelease
	}
}
