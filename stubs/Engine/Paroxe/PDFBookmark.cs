// Stands in for the PDF renderer plug-in's PDFBookmark (Paroxe.PdfRenderer): a bookmark with a destination or an action.
namespace Paroxe.PdfRenderer
{
	public class PDFBookmark
	{
		private readonly PDFDest m_Dest;
		private readonly PDFAction m_Action;

		public PDFBookmark(PDFDest dest, PDFAction action)
		{
			m_Dest = dest;
			m_Action = action;
		}

		public PDFDest GetDest() { return m_Dest; }
		public PDFAction GetAction() { return m_Action; }
	}
}
