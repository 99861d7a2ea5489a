using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace PELRIMEX.API
{
	/// <summary>
	/// Form calls into Windows.
	/// </summary>
	public static class FormWork
	{
		private const int WM_NCLBUTTONDOWN = 0xA1;
		private const int HTCAPTION = 2;
		[DllImport("user32.dll")] private static extern bool ReleaseCapture();
		[DllImport("user32.dll")] private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// A left press drags the form as if its title bar were held.
		/// </summary>
		public static void Move(Form f, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				ReleaseCapture();
				SendMessage(f.Handle, WM_NCLBUTTONDOWN, (IntPtr)HTCAPTION, IntPtr.Zero);
			}
		}
	}
}
