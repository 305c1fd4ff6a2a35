// Stand-in for ActiproSoftware UIStudio: the gradient fills of ActiproSoftware.Drawing and the
// renderers of ActiproSoftware.UIStudio.TabStrip. They hold their settings and have no effect.

using System.Drawing;

namespace ActiproSoftware.Drawing
{
	public enum BackgroundFillRotationType
	{
		AboutCenter
	}

	public class LinearGradientColorPosition
	{
		/// <summary>
		/// This stub drops the color and position, whereas the Actipro class keeps them as one stop
		/// of the gradient.
		/// </summary>
		public LinearGradientColorPosition(Color color, float position)
		{
		}
	}

	public class MultiColorLinearGradient
	{
		public float Angle { get; set; }
		public Color StartColor { get; set; }
		public Color EndColor { get; set; }
		public LinearGradientColorPosition[] IntermediateColors { get; set; }
		public BackgroundFillRotationType RotationType { get; set; }
	}
}

namespace ActiproSoftware.UIStudio.TabStrip
{
	using ActiproSoftware.Drawing;

	public class VisualStudio2005DocumentWindowTabStripRenderer
	{
		public MultiColorLinearGradient TabStripButtonHotBackgroundFill { get; set; }
		public MultiColorLinearGradient TabStripButtonHotPressedBackgroundFill { get; set; }
	}

	public class VisualStudio2005ToolWindowTabStripRenderer
	{
		public MultiColorLinearGradient TabStripButtonHotBackgroundFill { get; set; }
		public MultiColorLinearGradient TabStripButtonHotPressedBackgroundFill { get; set; }
	}
}
