/*
 * Licence state given when saving schemes or reading licence keys.
 */
namespace Bralerio.Shared.VMGold
{
	public enum LicenseType
	{
		Demo,
		Licensed
	}
}
