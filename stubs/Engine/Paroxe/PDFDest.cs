// Stands in for the PDF renderer plug-in's PDFDest (Paroxe.PdfRenderer): a destination page.
namespace Paroxe.PdfRenderer
{
	public class PDFDest
	{
		public PDFDest(int pageIndex)
		{
			PageIndex = pageIndex;
		}

		public int PageIndex { get; }
	}
}
