/*
 * Pairs an image file name with the trophy type it shows.
 */
using ElsaVel.BusinessLogic.Enums;

namespace ElsaVel.Views
{
	public class TropyBindingModel
	{
		public string Filename { get; set; }
		public TrophyType TrophyType { get; set; }
	}
}
