/*
 * Empty base type shared by platform-specific property classes such as PlatformFloat.
 */
namespace MiteRa.CommonTools.PlatformSpecificProperties
{
	
	public class AbstractPlatformSpecificProperty {
	}
}
