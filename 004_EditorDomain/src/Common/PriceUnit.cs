/*
 * Price adjustment unit: None is 0, Percent is 1 and Yuan is 2.
 */
namespace Editor.Domain.Common
{
	public enum PriceUnit
	{
		None, Percent, Yuan
	}
}
