/*
 * Positions a range marker inside a parent of fixed size, clamping the requested position so the
 * marker's center stays within the parent; the Width/2 offset applies to both axes. The
 * constructor places it at the top, centered horizontally.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace GarroDex.Presentation.ViewModels.Calibration
{
	[ExcludeFromCodeCoverage]
	public class LlpRangeIndicatorViewModel : LlpRangeItemViewModel
	{
		private Size ParentSize { get; }

		private double Offset { get; }

		public LlpRangeIndicatorViewModel(double width, double height, Size parentSize) : base(width, height)
		{
			ParentSize = parentSize;
			Offset = Width / 2;

			UpdatePosition(0, parentSize.Width / 2);
		}

		/// <summary>
		/// Example with a parent 105 wide and Offset 19.5: a left of 150 clamps to 85.5.
		/// </summary>
		public void UpdatePosition(double top, double left)
		{
			if (top > ParentSize.Height)
			{
				Top = ParentSize.Height - Offset;
			}
			else if (top < 0)
			{
				Top = -Offset;
			}
			else
			{
				Top = top - Offset;
			}

			if (left > ParentSize.Width)
			{
				Left = ParentSize.Width - Offset;
			}
			else if (left < 0)
			{
				Left = -Offset;
			}
			else
			{
				Left = left - Offset;
			}
		}
	}
}
