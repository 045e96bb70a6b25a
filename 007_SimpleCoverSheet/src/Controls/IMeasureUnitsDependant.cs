using System.Drawing;

namespace SimpleCoversheet.Controls
{
	/// <summary>
	/// IMeasureUnitsDependant interface provides a method to query for measure units.
	/// </summary>
	public interface IMeasureUnitsDependant
	{
		/// <summary>
		/// Gets the measure units used by the implementing component.
		/// </summary>
		GraphicsUnit MeasureUnits {get;}
	}
}
