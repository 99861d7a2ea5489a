namespace PELRIMEX.Interface
{
	/// <summary>
	/// Whether Forms.Set keeps a form's bounds between runs.
	/// </summary>
	public enum SaveBounds
	{
		None,
		/// <summary>Stored on closing and restored on opening.</summary>
		Normal,
		/// <summary>As Normal, with the restored form centred on its parent.</summary>
		CenterParent
	}
}
