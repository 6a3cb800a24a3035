/*
 * Picks whether an XIRR covers one member or a whole group.
 */
namespace Bralerio.Shared.VMGold.MI
{
	public enum XIRRType
	{
		Group,
		Member
	}
}
