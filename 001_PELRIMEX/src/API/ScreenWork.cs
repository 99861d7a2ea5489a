using System.Windows.Forms;

namespace PELRIMEX.API
{
	public static class ScreenWork
	{
		/// <summary>
		/// DPI of the form's screen divided by 96: 144 DPI gives 1.5.
		/// </summary>
		public static float GetScreenScalingFactor(Form f)
		{
			using var g = f.CreateGraphics();
			return g.DpiX / 96f;
		}
	}
}
