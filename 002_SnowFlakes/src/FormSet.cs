/*
 * Settings window for the snowfall: seven trackbars write flake count, drop rate, far-flake
 * opacity, wind speed, gravity, flake mass and wind cycle into App as they move, and a label
 * beside each shows the value. The constructor sets each trackbar's range, loads its value from
 * App through N.Get, then calls the handler directly so label and App agree. Reset buttons assign
 * defaults to the trackbars, which runs the same handlers. Wind-direction buttons go through
 * SetWindType, which restarts the cycle timer on App.SnowWindow. Closing saves settings through
 * App.WriteSet.
 */
using PELRIMEX; using Sett = PELRIMEX.Sett;
using Interface = PELRIMEX.Interface;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;

namespace SnowFlakes {
public class FormSet : Form
{
	private readonly App App;
	private IContainer components;

	/// <summary>
	/// Adds an extended window style bit to the parameters used when the window handle is created;
	/// callers of the getter need unmanaged-code permission.
	/// </summary>
	protected override CreateParams CreateParams { [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)] get { CreateParams p = base.CreateParams; p.ExStyle |= 0x02000000; return p; } }

	public FormSet(App app)
	{
		this.App = app;
		// Every control used below is created in InitializeComponent, which is passed here, so
		// this call must come before any control access.
		Interface.Forms.Set(this, InitializeComponent);

		Interface.Btn.Add(btnAbout, btnQuit, btnFlakes, btnDrop, btnOpac, btnWind, btnGravity, btnMass);
		// The actions are listed in the same order as the buttons on the line above. Assigning a
		// trackbar's Value raises its ValueChanged handler, which updates App and the label.
		Interface.Btn.AddWork(() => this.App.ShowAbout(false),
			() => { Close(); this.App?.Quit(); },
			() => tbFlakes.Value = N.X(App.MaxFlakes, 0.2),
			() => tbDrop.Value = 1,
			() => tbOpac.Value = 70,
			() => tbWind.Value = 1,
			() => tbGravity.Value = 10,
			() => tbMass.Value = 10);

		Interface.CBtn.Add(btnRand, btnCenter, btnLeft, btnRight);
		Interface.CBtn.AddWork(() => SetWindType(WindType.Random),
			() => SetWindType(WindType.Center),
			() => SetWindType(WindType.Left),
			() => SetWindType(WindType.Right));

		tbFlakes.Minimum = 100;
		tbFlakes.Maximum = App.MaxFlakes;
		tbFlakes.Value = N.Get(App.FlakeCount, 100, App.MaxFlakes);
		// ValueChanged fires only when Value actually changes, so the handler is called directly
		// to fill the label and write the value back to App; the handlers ignore sender and e, so
		// null is accepted.
		tbFlakes_ValueChanged(null, null);

		tbDrop.Minimum = 1;
		tbDrop.Maximum = 10;
		tbDrop.Value = N.Get(App.DropRate, 1, 10);
		tbDrop_ValueChanged(null, null);

		tbOpac.Minimum = 50;
		tbOpac.Maximum = 100;
		tbOpac.Value = N.Get(N.X(App.Opacity, 100d), 50, 100, 70);
		tbOpac_ValueChanged(null, null);

		tbWind.Minimum = 1;
		tbWind.Maximum = 20;
		tbWind.Value = N.Get(N.X(App.WindSpeed, 10d), 1, 20);
		tbWind_ValueChanged(null, null);

		tbGravity.Minimum = 5;
		tbGravity.Maximum = 25;
		tbGravity.Value = N.Get(N.X(App.Gravity, 10d), 5, 25, 10);
		tbGravity_ValueChanged(null, null);

		tbMass.Minimum = 1;
		tbMass.Maximum = 20;
		tbMass.Value = N.Get(N.X(App.FlakeMass, 10d), 1, 20, 10);
		tbMass_ValueChanged(null, null);

		tbCycle.Minimum = 0;
		tbCycle.Maximum = 6;
		tbCycle.Value = N.Get(App.WindCycle, 0, 6, 1);
		tbCycle_ValueChanged(null, null);

		// Any wind value other than Random, Left or Right checks the Center button.
		if (App.Wind == WindType.Random)
			Interface.CBtn.Set(btnRand, true);
		else if (App.Wind == WindType.Left)
			Interface.CBtn.Set(btnLeft, true);
		else if (App.Wind == WindType.Right)
			Interface.CBtn.Set(btnRight, true);
		else Interface.CBtn.Set(btnCenter, true);
	}

	private void FormSet_Shown(object sender, EventArgs e)
	{
		tableSet.Focus();
		Interface.UI.SetMoveFormRecursive(this);
		if (Sett.ShowAppChanges)
			App.ShowAbout(false);
		else Activate();
	}

	/// <summary>
	/// If WriteSet throws, Cancel stays true and the form does not close; otherwise it is reset to
	/// false and closing goes ahead.
	/// </summary>
	private void FormSet_FormClosing(object sender, FormClosingEventArgs e) { e.Cancel = true; App.WriteSet(); e.Cancel = false; }

	/// <summary>
	/// Does nothing when the requested wind is already set. When a cycle is active, stopping and
	/// then starting the timer restarts its countdown from this change.
	/// </summary>
	internal void SetWindType(WindType wind)
		{ if (App.Wind != wind) {
			if (App.WindCycle > 0) { 
				if (App.SnowWindow.TimerCycle.IsEnabled)
					App.SnowWindow.TimerCycle.Stop();
				App.SnowWindow.TimerCycle.Start(); }
			// All four direction buttons are cleared first so exactly one ends up checked.
			Interface.CBtn.Uncheck(btnRand, btnCenter, btnLeft, btnRight);
			if (wind == WindType.Random)
				Interface.CBtn.Check(btnRand);
			else if (wind == WindType.Left)
				Interface.CBtn.Check(btnLeft);
			else if (wind == WindType.Right)
				Interface.CBtn.Check(btnRight);
			else Interface.CBtn.Check(btnCenter);
			App.SetWindType(wind);
		} }

	private void tbFlakes_ValueChanged(object sender, EventArgs e)
		{ App.FlakeCount = tbFlakes.Value;
			labFlakes.Text = $"Max flakes{Str.NL}count: {App.FlakeCount}"; }

	private void tbDrop_ValueChanged(object sender, EventArgs e)
		{ App.DropRate = tbDrop.Value;
			labDrop.Text = $"Drop rate:{Str.NL}{App.DropRate}"; }

	private void tbOpac_ValueChanged(object sender, EventArgs e)
		{ App.Opacity = 0.01 * tbOpac.Value;
			labOpac.Text = $"Far flakes{Str.NL}opacity: {tbOpac.Value}"; }

	private void tbWind_ValueChanged(object sender, EventArgs e)
		{ App.WindSpeed = 0.1 * tbWind.Value;
			labWind.Text = $"Wind{Str.NL}speed: {tbWind.Value}"; }

	private void tbGravity_ValueChanged(object sender, EventArgs e)
		{ App.Gravity = 0.1 * tbGravity.Value;
			labGravity.Text = $"Gravity:{Str.NL}{tbGravity.Value}"; }

	private void tbMass_ValueChanged(object sender, EventArgs e)
		{ App.FlakeMass = 0.1 * tbMass.Value;
			labMass.Text = $"Flake{Str.NL}mass: {tbMass.Value}"; }

	private void tbCycle_ValueChanged(object sender, EventArgs e)
		{ App.WindCycle = tbCycle.Value;
			// 0 shows None; otherwise each step is ten seconds, so 3 shows 30 sec.
			labCycle.Text = "Wind cycle: " + (tbCycle.Value == 0 ? "None" : (tbCycle.Value * 10).ToString() + " sec");
			// Only a focused trackbar, meaning the user is moving it, touches the timer; the
			// constructor's direct call updates App and the label but leaves the timer alone.
			if (tbCycle.Focused) {
				if (App.SnowWindow.TimerCycle.IsEnabled)
					App.SnowWindow.TimerCycle.Stop();
				if (App.WindCycle > 0) {
					// The interval follows the same ten-second steps as the label: 3 gives 30
					// seconds.
					App.SnowWindow.TimerCycle.Interval = TimeSpan.FromSeconds(App.WindCycle * 10);
					App.SnowWindow.TimerCycle.Start();
				} } }

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
		{ if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing); }

#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
		{
		tableSet = new TableLayoutPanel(); tbFlakes = new TrackBar(); btnCenter = new Button(); btnLeft = new Button(); btnRight = new Button(); labWindSource = new Label();
		btnRand = new Button(); btnFlakes = new Button(); labDrop = new Label(); tbDrop = new TrackBar(); btnDrop = new Button(); labFlakes = new Label();
		labWind = new Label(); tbWind = new TrackBar(); btnWind = new Button(); labCycle = new Label(); btnQuit = new Button(); btnAbout = new Button();
		btnOpac = new Button(); labOpac = new Label(); tbOpac = new TrackBar(); tbCycle = new TrackBar(); btnMass = new Button(); tbMass = new TrackBar();
		labMass = new Label(); btnGravity = new Button(); tbGravity = new TrackBar(); labGravity = new Label(); tableSet.SuspendLayout(); ((System.ComponentModel.ISupportInitialize)tbFlakes).BeginInit();
		((System.ComponentModel.ISupportInitialize)tbDrop).BeginInit(); ((System.ComponentModel.ISupportInitialize)tbWind).BeginInit(); ((System.ComponentModel.ISupportInitialize)tbOpac).BeginInit();
		((System.ComponentModel.ISupportInitialize)tbCycle).BeginInit(); ((System.ComponentModel.ISupportInitialize)tbMass).BeginInit(); ((System.ComponentModel.ISupportInitialize)tbGravity).BeginInit(); SuspendLayout();
		tableSet.AutoSize = true; tableSet.AutoSizeMode = AutoSizeMode.GrowAndShrink; tableSet.ColumnCount = 7;
		tableSet.ColumnStyles.Add(new ColumnStyle()); tableSet.ColumnStyles.Add(new ColumnStyle());
		tableSet.ColumnStyles.Add(new ColumnStyle()); tableSet.ColumnStyles.Add(new ColumnStyle());
		tableSet.ColumnStyles.Add(new ColumnStyle()); tableSet.ColumnStyles.Add(new ColumnStyle());
		tableSet.ColumnStyles.Add(new ColumnStyle()); tableSet.Controls.Add(tbFlakes, 0, 3); tableSet.Controls.Add(btnCenter, 1, 1);
		tableSet.Controls.Add(btnLeft, 2, 1); tableSet.Controls.Add(btnRight, 3, 1); tableSet.Controls.Add(labWindSource, 0, 0); tableSet.Controls.Add(btnRand, 0, 1);
		tableSet.Controls.Add(btnFlakes, 0, 4); tableSet.Controls.Add(labDrop, 1, 2); tableSet.Controls.Add(tbDrop, 1, 3); tableSet.Controls.Add(btnDrop, 1, 4);
		tableSet.Controls.Add(labFlakes, 0, 2); tableSet.Controls.Add(labWind, 2, 2); tableSet.Controls.Add(tbWind, 2, 3); tableSet.Controls.Add(btnWind, 2, 4);
		tableSet.Controls.Add(labCycle, 4, 0); tableSet.Controls.Add(btnQuit, 6, 1); tableSet.Controls.Add(btnAbout, 6, 0); tableSet.Controls.Add(btnOpac, 6, 4);
		tableSet.Controls.Add(labOpac, 6, 2); tableSet.Controls.Add(tbOpac, 6, 3); tableSet.Controls.Add(tbCycle, 4, 1); tableSet.Controls.Add(btnMass, 5, 4);
		tableSet.Controls.Add(tbMass, 5, 3); tableSet.Controls.Add(labMass, 5, 2); tableSet.Controls.Add(btnGravity, 4, 4); tableSet.Controls.Add(tbGravity, 4, 3);
		tableSet.Controls.Add(labGravity, 4, 2); tableSet.Dock = DockStyle.Fill; tableSet.Location = new Point(30, 10); tableSet.Name = "tableSet";
		tableSet.RowCount = 5; tableSet.RowStyles.Add(new RowStyle()); tableSet.RowStyles.Add(new RowStyle());
		tableSet.RowStyles.Add(new RowStyle()); tableSet.RowStyles.Add(new RowStyle());
		tableSet.RowStyles.Add(new RowStyle()); tableSet.Size = new Size(1029, 429); tableSet.TabIndex = 0;
		tbFlakes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left; tbFlakes.LargeChange = 100; tbFlakes.Location = new Point(3, 162);
		tbFlakes.MaximumSize = new Size(0, 150); tbFlakes.Name = "tbFlakes"; tbFlakes.Orientation = Orientation.Vertical; tbFlakes.Size = new Size(69, 150);
		tbFlakes.SmallChange = 10; tbFlakes.TabIndex = 1; tbFlakes.TickFrequency = 0; tbFlakes.TickStyle = TickStyle.Both; tbFlakes.ValueChanged += new EventHandler(tbFlakes_ValueChanged);
		btnCenter.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right; btnCenter.Location = new Point(103, 54);
		btnCenter.Margin = new Padding(3, 10, 3, 3); btnCenter.Name = "btnCenter"; btnCenter.Size = new Size(94, 38);
		btnCenter.TabIndex = 3; btnCenter.Text = "Center"; btnCenter.UseVisualStyleBackColor = true;
		btnLeft.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right; btnLeft.Location = new Point(203, 54);
		btnLeft.Margin = new Padding(3, 10, 3, 3); btnLeft.Name = "btnLeft"; btnLeft.Padding = new Padding(10, 0, 10, 0);
		btnLeft.Size = new Size(94, 38); btnLeft.TabIndex = 4; btnLeft.Text = "Left"; btnLeft.UseVisualStyleBackColor = true;
		btnRight.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right; btnRight.Location = new Point(303, 54);
		btnRight.Margin = new Padding(3, 10, 3, 3); btnRight.Name = "btnRight"; btnRight.Padding = new Padding(10, 0, 10, 0);
		btnRight.Size = new Size(75, 38); btnRight.TabIndex = 4; btnRight.Text = "Right"; btnRight.UseVisualStyleBackColor = true;
		labWindSource.Anchor = AnchorStyles.Bottom | AnchorStyles.Left; labWindSource.AutoSize = true; tableSet.SetColumnSpan(labWindSource, 4);
		labWindSource.Location = new Point(3, 24); labWindSource.Name = "labWindSource"; labWindSource.Size = new Size(109, 20);
		labWindSource.TabIndex = 5; labWindSource.Text = "Wind direction";
		btnRand.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right; btnRand.Location = new Point(3, 54);
		btnRand.Margin = new Padding(3, 10, 3, 3); btnRand.Name = "btnRand"; btnRand.Size = new Size(94, 38);
		btnRand.TabIndex = 2; btnRand.Text = "Random"; btnRand.UseVisualStyleBackColor = true;
		btnFlakes.Anchor = AnchorStyles.Left | AnchorStyles.Right; btnFlakes.Location = new Point(3, 355);
		btnFlakes.Name = "btnFlakes"; btnFlakes.Size = new Size(94, 34); btnFlakes.TabIndex = 2;
		btnFlakes.Text = "Reset"; btnFlakes.UseVisualStyleBackColor = true;
		labDrop.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right; labDrop.AutoSize = true;
		labDrop.Location = new Point(103, 119); labDrop.Name = "labDrop"; labDrop.Padding = new Padding(0, 20, 0, 0); labDrop.Size = new Size(94, 40);
		labDrop.TabIndex = 5; tbDrop.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left; tbDrop.LargeChange = 1; tbDrop.Location = new Point(103, 162);
		tbDrop.MaximumSize = new Size(0, 150); tbDrop.Name = "tbDrop"; tbDrop.Orientation = Orientation.Vertical; tbDrop.Size = new Size(69, 150);
		tbDrop.TabIndex = 1; tbDrop.TickFrequency = 0; tbDrop.TickStyle = TickStyle.Both; tbDrop.ValueChanged += new EventHandler(tbDrop_ValueChanged);
		btnDrop.Anchor = AnchorStyles.Left | AnchorStyles.Right; btnDrop.Location = new Point(103, 355); btnDrop.Name = "btnDrop";
		btnDrop.Size = new Size(94, 34); btnDrop.TabIndex = 2; btnDrop.Text = "Reset"; btnDrop.UseVisualStyleBackColor = true;
		labFlakes.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right; labFlakes.AutoSize = true;
		labFlakes.Location = new Point(3, 119); labFlakes.Name = "labFlakes"; labFlakes.Padding = new Padding(0, 20, 0, 0);
		labFlakes.Size = new Size(94, 40); labFlakes.TabIndex = 5;
		labWind.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right; labWind.AutoSize = true;
		labWind.Location = new Point(203, 119); labWind.Name = "labWind"; labWind.Padding = new Padding(0, 20, 0, 0); labWind.Size = new Size(94, 40);
		labWind.TabIndex = 5; tbWind.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left; tbWind.LargeChange = 1; tbWind.Location = new Point(203, 162);
		tbWind.MaximumSize = new Size(0, 150); tbWind.Name = "tbWind"; tbWind.Orientation = Orientation.Vertical; tbWind.Size = new Size(69, 150);
		tbWind.TabIndex = 1; tbWind.TickFrequency = 0; tbWind.TickStyle = TickStyle.Both; tbWind.ValueChanged += new EventHandler(tbWind_ValueChanged);
		btnWind.Anchor = AnchorStyles.Left | AnchorStyles.Right; btnWind.Location = new Point(203, 355); btnWind.Name = "btnWind";
		btnWind.Padding = new Padding(12, 0, 12, 0); btnWind.Size = new Size(94, 34); btnWind.TabIndex = 2; btnWind.Text = "Reset"; btnWind.UseVisualStyleBackColor = true;
		labCycle.Anchor = AnchorStyles.Bottom | AnchorStyles.Left; labCycle.AutoSize = true; tableSet.SetColumnSpan(labCycle, 2); labCycle.Location = new Point(396, 24);
		labCycle.Margin = new Padding(15, 0, 3, 0); labCycle.Name = "labCycle"; labCycle.Size = new Size(84, 20);
		labCycle.TabIndex = 5; labCycle.Text = "Wind cycle";
		btnQuit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right; btnQuit.Location = new Point(584, 47); btnQuit.Name = "btnQuit";
		btnQuit.Padding = new Padding(10, 0, 10, 0); btnQuit.Size = new Size(442, 38); btnQuit.TabIndex = 0;
		btnQuit.Text = "Quit"; btnQuit.UseVisualStyleBackColor = true; btnAbout.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		btnAbout.Location = new Point(584, 3); btnAbout.Name = "btnAbout"; btnAbout.Padding = new Padding(10, 0, 10, 0);
		btnAbout.Size = new Size(442, 38); btnAbout.TabIndex = 0; btnAbout.Text = "About"; btnAbout.UseVisualStyleBackColor = true;
		btnOpac.Anchor = AnchorStyles.Left | AnchorStyles.Right; btnOpac.Location = new Point(584, 355); btnOpac.Name = "btnOpac";
		btnOpac.Size = new Size(442, 34); btnOpac.TabIndex = 2; btnOpac.Text = "Reset"; btnOpac.UseVisualStyleBackColor = true;
		labOpac.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right; labOpac.AutoSize = true;
		labOpac.Location = new Point(584, 119); labOpac.Name = "labOpac"; labOpac.Padding = new Padding(0, 20, 0, 0); labOpac.Size = new Size(442, 40);
		labOpac.TabIndex = 5; tbOpac.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left; tbOpac.Location = new Point(584, 162);
		tbOpac.MaximumSize = new Size(0, 150); tbOpac.Name = "tbOpac"; tbOpac.Orientation = Orientation.Vertical; tbOpac.Size = new Size(69, 150);
		tbOpac.TabIndex = 1; tbOpac.TickFrequency = 0; tbOpac.TickStyle = TickStyle.Both; tbOpac.ValueChanged += new EventHandler(tbOpac_ValueChanged);
		tbCycle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right; tableSet.SetColumnSpan(tbCycle, 2); tbCycle.LargeChange = 1;
		tbCycle.Location = new Point(391, 47); tbCycle.Margin = new Padding(10, 3, 20, 3); tbCycle.MaximumSize = new Size(140, 0); tbCycle.Name = "tbCycle";
		tbCycle.Size = new Size(140, 69); tbCycle.TabIndex = 1; tbCycle.TickStyle = TickStyle.Both; tbCycle.ValueChanged += new EventHandler(tbCycle_ValueChanged);
		btnMass.Anchor = AnchorStyles.Left | AnchorStyles.Right; btnMass.Location = new Point(486, 355); btnMass.Name = "btnMass";
		btnMass.Padding = new Padding(10, 0, 10, 0); btnMass.Size = new Size(92, 34); btnMass.TabIndex = 2; btnMass.Text = "Reset";
		btnMass.UseVisualStyleBackColor = true; tbMass.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left; tbMass.LargeChange = 1;
		tbMass.Location = new Point(486, 162); tbMass.MaximumSize = new Size(0, 150); tbMass.Name = "tbMass"; tbMass.Orientation = Orientation.Vertical;
		tbMass.Size = new Size(69, 150); tbMass.TabIndex = 1; tbMass.TickFrequency = 0; tbMass.TickStyle = TickStyle.Both; tbMass.ValueChanged += new EventHandler(tbMass_ValueChanged);
		labMass.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right; labMass.AutoSize = true; labMass.Location = new Point(486, 119);
		labMass.Name = "labMass"; labMass.Padding = new Padding(0, 20, 0, 0); labMass.Size = new Size(92, 40); labMass.TabIndex = 5;
		btnGravity.Anchor = AnchorStyles.Left | AnchorStyles.Right; btnGravity.Location = new Point(384, 355); btnGravity.Name = "btnGravity";
		btnGravity.Padding = new Padding(10, 0, 10, 0); btnGravity.Size = new Size(96, 34); btnGravity.TabIndex = 2; btnGravity.Text = "Reset";
		btnGravity.UseVisualStyleBackColor = true; tbGravity.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left; tbGravity.LargeChange = 1;
		tbGravity.Location = new Point(384, 162); tbGravity.MaximumSize = new Size(0, 150); tbGravity.Name = "tbGravity"; tbGravity.Orientation = Orientation.Vertical;
		tbGravity.Size = new Size(69, 150); tbGravity.TabIndex = 1; tbGravity.TickFrequency = 0; tbGravity.TickStyle = TickStyle.Both;
		tbGravity.ValueChanged += new EventHandler(tbGravity_ValueChanged);
		labGravity.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right; labGravity.AutoSize = true; labGravity.Location = new Point(384, 119);
		labGravity.Name = "labGravity"; labGravity.Padding = new Padding(0, 20, 0, 0); labGravity.Size = new Size(96, 40); labGravity.TabIndex = 5;
		AutoScaleDimensions = new SizeF(9f, 20f); AutoScaleMode = AutoScaleMode.Font; AutoSize = true;
		AutoSizeMode = AutoSizeMode.GrowAndShrink; ClientSize = new Size(1089, 459);
		Controls.Add(tableSet); DoubleBuffered = true; MaximizeBox = false; Name = "FormSet"; SizeGripStyle = SizeGripStyle.Hide; StartPosition = FormStartPosition.CenterScreen;
		Padding = new Padding(30, 10, 30, 20); FormClosing += new FormClosingEventHandler(FormSet_FormClosing); Shown += new EventHandler(FormSet_Shown);
		tableSet.ResumeLayout(false); tableSet.PerformLayout(); ((System.ComponentModel.ISupportInitialize)tbFlakes).EndInit();
		((System.ComponentModel.ISupportInitialize)tbDrop).EndInit(); ((System.ComponentModel.ISupportInitialize)tbWind).EndInit();
		((System.ComponentModel.ISupportInitialize)tbOpac).EndInit(); ((System.ComponentModel.ISupportInitialize)tbCycle).EndInit();
		((System.ComponentModel.ISupportInitialize)tbMass).EndInit(); ((System.ComponentModel.ISupportInitialize)tbGravity).EndInit();
		ResumeLayout(false); PerformLayout(); }
	  /// <summary>
	  /// Controls created and laid out by InitializeComponent; the constructor and handlers reach
	  /// them only after that call.
	  /// </summary>
	  private Button btnAbout; private Button btnRand; private TableLayoutPanel tableSet; private TrackBar tbFlakes; private TrackBar tbDrop; private TrackBar tbWind;
		private TrackBar tbOpac; private TrackBar tbCycle; private Button btnCenter; private Button btnLeft; private Button btnRight; private Button btnFlakes;
		private Button btnQuit; private Button btnDrop; private Button btnOpac; private Button btnWind; private Label labWindSource; private Label labFlakes; private Label labDrop; private Label labOpac;
	  private Label labWind; private Label labCycle; private TrackBar tbMass; private Button btnMass; private Label labMass; private Label labGravity;
	  private TrackBar tbGravity; private Button btnGravity;
#endregion

}
}
