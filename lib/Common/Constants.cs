/*
 * A float constant equal to one fifth, 0.2, kept for shared use.
 */
namespace Common
{
	public static class Constants
	{
		public const float ONE_OVER_FIVE = 1f / 5f;
	}
}
