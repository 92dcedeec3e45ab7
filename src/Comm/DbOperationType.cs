namespace GarriFen.Comm
{
	/// <summary>
	/// Define operation type
	/// </summary>
	public enum DbOperationType
	{
		/// <summary>
		/// Modify operation
		/// </summary>
		DbotUpd = 0,
		/// <summary>
		/// Insert operation
		/// </summary>
		DbotIns = 1,
		/// <summary>
		/// Delete operation
		/// </summary>
		DbotDel = 2
	}

}
