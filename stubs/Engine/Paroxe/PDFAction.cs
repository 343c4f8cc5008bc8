// Stands in for the PDF renderer plug-in's PDFAction (Paroxe.PdfRenderer): an action of a link or bookmark.
namespace Paroxe.PdfRenderer
{
	public class PDFAction
	{
		public enum ActionType
		{
			Unsupported,
			GoTo,
			RemoteGoTo,
			Uri,
			Launch
		}

		private readonly ActionType m_Type;
		private readonly PDFDest m_Dest;
		private readonly string m_FilePath;
		private readonly string m_URIPath;

		public PDFAction(ActionType type, PDFDest dest = null, string filePath = null, string uriPath = null)
		{
			m_Type = type;
			m_Dest = dest;
			m_FilePath = filePath;
			m_URIPath = uriPath;
		}

		public ActionType GetActionType() { return m_Type; }
		public PDFDest GetDest() { return m_Dest; }
		public string GetFilePath() { return m_FilePath; }
		public string GetURIPath() { return m_URIPath; }
	}
}
