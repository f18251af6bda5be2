/*
 * Names three server choices, each fixed to an explicit integer value.
 */
namespace ValteVan
{
	public enum ServerEnum
	{
		Shanghai = 1,
		Virginia = 2,
		Local = 99
	}
}
