// Stands in for the PDF renderer plug-in's PDFLink (Paroxe.PdfRenderer): a page link with a destination or an action.
namespace Paroxe.PdfRenderer
{
	public class PDFLink
	{
		private readonly PDFDest m_Dest;
		private readonly PDFAction m_Action;

		public PDFLink(PDFDest dest, PDFAction action)
		{
			m_Dest = dest;
			m_Action = action;
		}

		public PDFDest GetDest() { return m_Dest; }
		public PDFAction GetAction() { return m_Action; }
	}
}
