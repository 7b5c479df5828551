namespace welvitec
{
	/// <summary>
	/// Told by the mapping editor (Alrorix.frmMain) that it has closed.
	/// </summary>
	public interface IWaitForCloseForm
	{
		void FormIsClosed();
	}
}
