namespace Melbelor.Tools.VOS.OdxConverter.UI
{
	/// <summary>
	/// One row of the ODX files grid: the file name and whether the file has a subject.
	/// </summary>
	public class NCOdcDataGridViewRow
	{
		public string FileName { get; set; }

		public string Subject { get; set; }
	}
}
