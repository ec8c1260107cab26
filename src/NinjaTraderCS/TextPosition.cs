/*
 * Five text anchor positions, converted through the ResourceEnumConverter type converter.
 */
namespace NinjaTrader.NinjaScript.DrawingTools
{
	[System.ComponentModel.TypeConverter("NinjaTrader.Custom.ResourceEnumConverter")]
	public enum TextPosition
	{
		BottomLeft,
		BottomRight,
		Center,
		TopLeft,
		TopRight
	}
}
