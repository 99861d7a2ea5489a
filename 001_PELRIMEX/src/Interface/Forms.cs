/*
 * Wires WinForms forms into shared app behaviour, and finds, shows, activates and closes open
 * forms. Set runs the designer setup and attaches a FormTagObj to Tag. It applies the icon, font,
 * title and theme colours, hooks the load, close, shown and dispose handlers, then restores saved
 * bounds. FormClosing writes a form's rectangle and maximized flag to a per-form file, which
 * SetBounds reads back the next time Set runs for that form. FormResize keeps the tag's
 * WasMaximized flag current so a minimized form can return to its earlier state. Lookups scan
 * Application.OpenForms by title prefix, exact type or tag ID, and act on the first match.
 */
using PELRIMEX.API;
using PELRIMEX.Threads;
using PELRIMEX.Translate;
using System;
using System.Drawing;
using System.Windows.Forms;
using static PELRIMEX.IO.Try;

namespace PELRIMEX.Interface
{
	public static class Forms
	{
		#region Colors
		/// <summary>
		/// Colours are only overwritten when the theme setting is not false; otherwise the designer
		/// colours stay.
		/// </summary>
		internal static void UpdateColors(Form f)
		{
			if(Sett.UseThemes != false)
			{
				f.ForeColor = FormColors.ForeColor;
				f.BackColor = FormColors.BackColor;
			}
		}
		internal static void UpdateColors()
		{
			foreach(Form f in Application.OpenForms)
				UpdateColors(f);
		}
		#endregion
		#region Events
		/// <summary>
		/// If the form opens on a screen whose scaling differs from the primary screen, it is
		/// rescaled; otherwise it is recorded as the last scaled form. The move and resize handlers
		/// are attached only here, so bounds set earlier by SetBounds do not trigger them.
		/// </summary>
		static void FormLoad(object sender, EventArgs e)
		{
			var f = (Form)sender;
			var dpi = ScreenWork.GetScreenScalingFactor(f);
			if(dpi != UI.PrimaryScreenScalingFactor)
				UI.UpdateFormToDPI(f);
			else
			{
				UI.LastScalingFactor = dpi;
				UI.LastScaledForm = f;
			}
			f.LocationChanged += FormLocationChanged;
			f.Resize += FormResize;
		}
		static void FormResize(object sender, EventArgs e)
		{
			var f = (Form)sender;
			// The direct cast relies on Set having assigned a FormTagObj before hooking Load.
			// Minimized leaves the flag unchanged, which is the value WasMaximized reads while the
			// form is minimized.
			var tag = (FormTagObj)f.Tag;
			switch(f.WindowState)
			{
				case FormWindowState.Maximized: tag.WasMaximized = true; break;
				case FormWindowState.Normal: tag.WasMaximized = false; break;
			}
		}
		/// <summary>
		/// Every move re-checks scaling, so dragging the form to another monitor rescales it.
		/// </summary>
		static void FormLocationChanged(object sender, EventArgs e) =>
			UI.UpdateFormToDPI((Form)sender);
		static void FormClosing(object sender, FormClosingEventArgs e)
		{
			e.Cancel = true;
			var f = sender as Form;
			// When the form is maximized or minimized, Bounds reflects that state, so
			// RestoreBounds supplies the normal-window rectangle to save.
			var rect = f.WindowState == FormWindowState.Normal ? f.Bounds : f.RestoreBounds;
			using(var bw = Data.BW)
			{
				// Record layout is Int32 X, Int32 Y, UInt16 width, UInt16 height and then the
				// maximized flag bytes; SetBounds reads the fields back in this order.
				// Convert.ToUInt16 throws OverflowException for a width or height above 65535.
				IO.Try.Write(bw, () => {
					bw.Write(rect.X);
					bw.Write(rect.Y);
					bw.Write(Convert.ToUInt16(rect.Width));
					bw.Write(Convert.ToUInt16(rect.Height));
					bw.Write(Data.ToBytes(WasMaximized(f)));
				}, Sett.FormsFile(f), encr: IO.EncryptionType.None);
			}
			e.Cancel = false;
		}
		/// <summary>
		/// When app changes are to be shown, the About form opens after a delay of 300 and the
		/// update check is skipped for this showing.
		/// </summary>
		static void FormShown(object sender, EventArgs e)
		{
			if(Sett.ShowAppChanges)
			{
				UI.ShowAboutDelayed(300, false);
				return;
			}
			Sett.CheckForUpdates(true);
		}
		/// <summary>
		/// Disposing any form hooked by Set runs the cleanup of every shared control helper listed
		/// here.
		/// </summary>
		static void FormDisposed(object sender, EventArgs e)
		{
			Grid.Cleanup();
			CBtn.Cleanup();
			Btn.Cleanup();
			Lab.Cleanup();
			MenuX.Cleanup();
			RTBox.Cleanup();
			TBox.Cleanup();
		}
		#endregion
		/// <summary>
		/// Version 0 means a saved record was read. A missing file falls back to centring. Any
		/// other version leaves the designer start position untouched.
		/// </summary>
		static void SetBounds(Form f, SaveBounds saveBounds)
		{
			if(saveBounds == SaveBounds.None)
				return;
			using(var br = IO.Try.BR(Sett.FormsFile(f), out int version))
			{
				if(version == 0)
				{
					var rect = new Rectangle(br.ReadInt32(), br.ReadInt32(), br.ReadUInt16(), br.ReadUInt16());
					// CenterParent keeps the saved size but moves the rectangle so its centre
					// matches the parent's centre.
					if(saveBounds == SaveBounds.CenterParent && GotParent(out var parent))
						rect = Rect.CenterToPoint(rect, Rect.GetCenterPoint(parent.Bounds));
					// A rectangle not wholly inside the virtual screen, for example after a
					// monitor is removed, keeps its size but is repositioned from the primary
					// working area.
					if(!SystemInformation.VirtualScreen.Contains(rect))
					{
						var s = Screen.PrimaryScreen.WorkingArea;
						rect = new Rectangle(N.SplitDif(s.Width, rect.Width), N.SplitDif(s.Height, rect.Height), rect.Width, rect.Height);
					}
					f.StartPosition = FormStartPosition.Manual;
					f.Bounds = rect;
					// The flag is bit 0 of the final byte. The tag is updated so that a later
					// minimize and restore returns to maximized.
					if(new System.Collections.BitArray(br.ReadBytes(1))[0])
					{
						f.WindowState = FormWindowState.Maximized;
						if(f.Tag != null)
							((FormTagObj)f.Tag).WasMaximized = true;
					}
				}
				else if(FileMissing(version))
				{
					// With no saved record, a visible, non-minimized parent gives manual centring
					// on it; otherwise Windows centres the form on screen.
					if(saveBounds == SaveBounds.CenterParent && GotParent(out var parent))
					{
						f.StartPosition = FormStartPosition.Manual;
						f.Bounds = Rect.CenterToPoint(f.Bounds, Rect.GetCenterPoint(parent.Bounds));
					}
					else
						f.StartPosition = FormStartPosition.CenterScreen;
				}
			}
		}
		/// <summary>
		/// Applies the same off-screen check as SetBounds, but to a live form, measuring the
		/// normal-window rectangle.
		/// </summary>
		public static void UpdateLocation(Form f)
		{
			var r = f.WindowState == FormWindowState.Normal ? f.Bounds : f.RestoreBounds;
			if(!SystemInformation.VirtualScreen.Contains(r))
			{
				var s = Screen.PrimaryScreen.WorkingArea;
				f.Bounds = new Rectangle(N.SplitDif(s.Width, r.Width), N.SplitDif(s.Height, r.Height), r.Width, r.Height);
			}
		}
		/// <summary>
		/// While minimized, WindowState no longer shows the earlier state, so the tag's flag
		/// decides. A minimized form without a FormTagObj reports false.
		/// </summary>
		public static bool WasMaximized(Form f)
		{
			if(f.Tag != null)
			{
				if(f.Tag is FormTagObj tag)
				{
					if(f.WindowState == FormWindowState.Minimized)
						return tag.WasMaximized;
				}
			}
			return f.WindowState == FormWindowState.Maximized;
		}
		public static FormWindowState RestoreWindowState(Form f) =>
			f.WindowState = WasMaximized(f) ? FormWindowState.Maximized : FormWindowState.Normal;
		/// <summary>
		/// iniComp runs first so the designer's Text and controls exist before the title is
		/// translated and bounds are applied. FormSay and FormAbout get neither the update check
		/// nor the dispose cleanup. FormSay, FormUI and FormThemes never save bounds, though
		/// SetBounds may still read them.
		/// </summary>
		public static void Set(Form f, MethodInvoker iniComp, string title = null, SaveBounds saveBounds = SaveBounds.None, bool checkForUpdates = false)
		{
			iniComp.Invoke();
			f.Tag = new FormTagObj();
			f.Icon = Sett.AppIcon;
			f.AutoScaleMode = AutoScaleMode.Font;
			if(!(f is FormSay || f is FormAbout))
			{
				if(checkForUpdates)
					f.Shown += FormShown;
				f.Disposed += FormDisposed;
			}
			if(saveBounds != SaveBounds.None && !(f is FormSay || f is FormUI || f is FormThemes))
				f.FormClosing += FormClosing;
			f.Load += FormLoad;
			// A null title translates the designer text, or uses the product name if that text is
			// empty. A non-null title that Str.IsEmpty treats as empty gives the product name with
			// a non-commercial suffix unless licensed. FormAbout shows the licence holder's first
			// line, the user name for store installs, or the licence status.
			if(Str.IsEmpty(title))
			{
				if(f.GetType() == typeof(FormAbout))
				{
					if(Sett.Licensed)
					{
						var lh = Trans.Get("License holder:");
						if(Sett.IsStoreApp)
							f.Text = Str.Join(Sett.Product, " (", Environment.UserName, ")");
						else
							f.Text = Str.Join(Sett.Product, " (", lh, " ", Str.Split(Sett.LicenseClient, Str.NL)[0], ")");
					}
					else if(Sett.LicenseExpires)
						f.Text = Str.Join(Sett.Product, " (", Trans.Get("temporary license is expired"), ")");
					else
						f.Text = Str.Join(Sett.Product, " (", Trans.Get("non-commercial use only"), ")");
				}
				else if(title == null)
					f.Text = Str.IsEmpty(f.Text) ? Sett.Product : Trans.Get(f.Text);
				else
					f.Text = Sett.Product + (Sett.Licensed ? Str.Empty : Str.Join(" (", Trans.Get("non-commercial use only"), ")"));
			}
			else
				f.Text = title;
			// Bounds are applied last, after font and colours, so they are not overridden by those
			// changes.
			f.Font = Sett.Font;
			UpdateColors(f);
			SetBounds(f, saveBounds);
		}
		public static bool Active(Form f) => Form.ActiveForm == f;
		/// <summary>
		/// Matching is by StartsWith on the current, possibly translated, Text, so "Report" also
		/// matches a form titled "Report 2".
		/// </summary>
		public static bool IsOpen(string title)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.Text.StartsWith(title))
					return true;
			}
			return false;
		}
		public static bool NotOpen(string title) => !IsOpen(title);
		/// <summary>
		/// A null forced tries a soft activation first and falls back to a forced one. exclude lets
		/// a form skip itself. Only the first matching form is acted on.
		/// </summary>
		public static bool Activate(string title, Form exclude = null, bool? forced = true)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(exclude == null || exclude != f)
				{
					if(f.Text.StartsWith(title))
					{
						if(forced == null)
						{
							if(!Activate(f, false))
								return Activate(f, true);
							return true;
						}
						return Activate(f, forced.Value);
					}
				}
			}
			return false;
		}
		public static bool Activate(string title, out Form found, Form exclude = null, bool? forced = true)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(exclude == null || exclude != f)
				{
					if(f.Text.StartsWith(title))
					{
						found = f;
						if(forced == null)
						{
							if(!Activate(f, false))
								return Activate(f, true);
							return true;
						}
						return Activate(f, forced.Value);
					}
				}
			}
			found = null;
			return false;
		}
		public static Form Get(string title)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.Text.StartsWith(title))
					return f;
			}
			return null;
		}
		/// <summary>
		/// Falls back to the first visible open form and restores it if minimized. Any exception
		/// during the scan yields null.
		/// </summary>
		public static Form GetParent()
		{
			var parent = Form.ActiveForm;
			if(parent != null)
				return parent;
			try
			{
				var forms = Application.OpenForms;
				for(int i = 0, n = forms.Count; i < n; ++i)
				{
					var f = forms[i];
					if(f.Visible)
					{
						if(f.WindowState == FormWindowState.Minimized)
							f.WindowState = WasMaximized(f) ? FormWindowState.Maximized : FormWindowState.Normal;
						return f;
					}
				}
			}
			catch {}
			return null;
		}
		/// <summary>
		/// False when no parent is found or when the parent is still minimized.
		/// </summary>
		public static bool GotParent(out Form parent) =>
			(parent = GetParent()) != null && parent.WindowState != FormWindowState.Minimized;
		/// <summary>
		/// Walks up to the top-level control and returns it only if that control is a Form.
		/// </summary>
		internal static Form Get(Control child)
		{
			if(child != null)
			{
				while(child.Parent != null)
					child = child.Parent;
				if(child is Form)
					return child as Form;
			}
			return null;
		}
		/// <summary>
		/// Returns true if the Form already exists or false if a new instance was created.<para/>Opens if it's closed otherwise activates it.
		/// </summary>
		/// <param name="t">Type must inherit System.Windows.Forms.Form</param>
		public static bool Show(Type t, bool forced = true)
		{
			// A new instance is created even through a non-public parameterless constructor, shown
			// modally, and disposed when the dialog closes.
			if(IsOpen(t, out var f))
			{
				if(!Active(f))
					Activate(f, forced);
				return true;
			}
			using(var child = (Form)Activator.CreateInstance(t, true))
				child.ShowDialog();
			return false;
		}
		/// <summary>
		/// Returns true if the Form already exists or false if a new instance was created.<para/>Opens if it's closed otherwise activates it.
		/// </summary>
		/// <param name="t">Type must inherit System.Windows.Forms.Form</param>
		public static bool Show(Type t, out Form found, bool forced = true)
		{
			if(IsOpen(t, out var f))
			{
				if(!Active(f))
					Activate(f, forced);
				found = f;
				return true;
			}
			using(var child = (Form)Activator.CreateInstance(t, true))
				child.ShowDialog();
			found = null;
			return false;
		}
		public static bool IsOpen(Type t)
		{
			foreach(Form f in Application.OpenForms)
			{
				// Exact type comparison, so subclasses of t do not match.
				if(f.GetType() == t)
					return true;
			}
			return false;
		}
		public static bool NotOpen(Type t) => !IsOpen(t);
		public static bool IsOpen(Type t, out Form found)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.GetType() == t)
				{
					found = f;
					return true;
				}
			}
			found = null;
			return false;
		}
		/// <summary>
		/// Returns true if the Form already exists.
		/// </summary>
		/// <param name="t">Type must inherit System.Windows.Forms.Form</param>
		public static bool Close(Type t)
		{
			// Only the first form of the type is closed. Exceptions from Close are swallowed, and
			// true is still returned when a form was found.
			Form fFound = null;
			bool found = false;
			foreach(Form f in Application.OpenForms)
			{
				if(f.GetType() == t)
				{
					fFound = f;
					found = true;
					break;
				}
			}
			try { fFound?.Close(); }
			catch {}
			return found;
		}
		/// <summary>
		/// Returns if the Form already exists.
		/// </summary>
		/// <param name="t">Type must inherit System.Windows.Forms.Form</param>
		public static void Close(Type t, out bool found)
		{
			Form fFound = null;
			found = false;
			foreach(Form f in Application.OpenForms)
			{
				if(f.GetType() == t)
				{
					fFound = f;
					found = true;
					break;
				}
			}
			try { fFound?.Close(); }
			catch {}
		}
		public static void Activation(Form f)
		{
			// Runs only when the application has no active form. It sends Escape to the focused
			// window, then brings the form to the front and activates it.
			if(Form.ActiveForm == null)
			{
				Th.Wait(50);
				try { SendKeys.Send("{ESC}"); } catch {}
				Th.Wait(100);
				f.BringToFront();
				Th.Wait(100);
				f.Activate();
			}
		}
		/// <summary>
		/// Tries immediately and once more when the one-shot timer fires after 1000 ms; the Tick
		/// handler disables the timer.
		/// </summary>
		public static void LazyActivation(Form f)
		{
			var tActivate = new Timer { Interval = 1000 };
			tActivate.Tick += (s2, e2) => {
				tActivate.Enabled = false;
				Activation(f);
			};
			Activation(f);
			tActivate.Enabled = true;
		}
		/// <summary>
		/// Forced minimizes and restores the form so it comes back in front. Non-forced sends
		/// Escape and restores only a minimized form. The result tells whether the form actually
		/// became ActiveForm.
		/// </summary>
		public static bool Activate(Form f, bool forced = true)
		{
			if(forced)
			{
				f.WindowState = FormWindowState.Minimized;
				RestoreWindowState(f);
			}
			else
			{
				try { SendKeys.Send("{ESC}"); } catch {}
				if(f.WindowState == FormWindowState.Minimized)
					RestoreWindowState(f);
			}
			f.BringToFront();
			f.Activate();
			return Form.ActiveForm == f;
		}
		/// <summary>
		/// Unlike the other overloads, forced defaults to null here. The fallback call uses
		/// Activate's default forced = true.
		/// </summary>
		public static bool Activate(Type t, bool? forced = null)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.GetType() == t)
				{
					if(forced == null)
					{
						if(!Activate(f, false))
							return Activate(f);
						return true;
					}
					return Activate(f, forced.Value);
				}
			}
			return false;
		}
		public static bool Activate(Type t, out Form found, bool? forced = true)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.GetType() == t)
				{
					found = f;
					if(forced == null)
					{
						if(!Activate(f, false))
							return Activate(f);
						return true;
					}
					return Activate(f, forced.Value);
				}
			}
			found = null;
			return false;
		}
		/// <summary>
		/// doBefore runs only when a matching form exists, before activation.
		/// </summary>
		public static bool Activate(Type t, MethodInvoker doBefore, bool? forced = true)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.GetType() == t)
				{
					if(doBefore != null)
						doBefore();
					if(forced == null)
					{
						if(!Activate(f, false))
							return Activate(f);
						return true;
					}
					return Activate(f, forced.Value);
				}
			}
			return false;
		}
		public static bool Activate(Type t, MethodInvoker doBefore, out Form found, bool? forced = true)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.GetType() == t)
				{
					found = f;
					if(doBefore != null)
						doBefore();
					if(forced == null)
					{
						if(!Activate(f, false))
							return Activate(f);
						return true;
					}
					return Activate(f, forced.Value);
				}
			}
			found = null;
			return false;
		}
		/// <summary>
		/// The message appears only when no form of the type is open. A found form that fails to
		/// become active also returns false, but without the message.
		/// </summary>
		public static bool Activate(Type t, string formNotFoundMessage)
		{
			bool b = Activate(t, out var f);
			if(f == null)
				UI.Say(formNotFoundMessage);
			return b;
		}
		public static bool Activate(Type t, out Form found, string formNotFoundMessage)
		{
			bool b = Activate(t, out found);
			if(found == null)
				UI.Say(formNotFoundMessage);
			return b;
		}
		public static Form Get(Type t)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.GetType() == t)
					return f;
			}
			return null;
		}
		/// <summary>
		/// ID lookups expect every open form with a non-null Tag to hold a FormTagObj; the cast
		/// throws for any other Tag object.
		/// </summary>
		public static bool IsOpen(int id)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.Tag != null)
				{
					if(id == ((FormTagObj)f.Tag).ID)
						return true;
				}
			}
			return false;
		}
		public static bool NotOpen(int id)
		{
			return !IsOpen(id);
		}
		/// <summary>
		/// Closes the first form with the ID. Exceptions from Close are swallowed.
		/// </summary>
		public static void Close(int id)
		{
			Form fFound = null;
			foreach(Form f in Application.OpenForms)
			{
				if(f.Tag != null)
				{
					if(id == ((FormTagObj)f.Tag).ID)
					{
						fFound = f;
						break;
					}
				}
			}
			try { fFound?.Close(); }
			catch {}
		}
		/// <summary>
		/// Follows the same forced rules as the title-based Activate, keyed on the tag ID.
		/// </summary>
		public static bool Activate(int id, bool? forced = true)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.Tag != null)
				{
					if(id == ((FormTagObj)f.Tag).ID)
					{
						if(forced == null)
						{
							if(!Activate(f, false))
								return Activate(f, true);
							return true;
						}
						return Activate(f, forced.Value);
					}
				}
			}
			return false;
		}
		public static Form Get(int id)
		{
			foreach(Form f in Application.OpenForms)
			{
				if(f.Tag != null)
				{
					if(id == ((FormTagObj)f.Tag).ID)
						return f;
				}
			}
			return null;
		}
	}
}
