// Stands in for the PDF renderer plug-in's PDFDocument (Paroxe.PdfRenderer): opens the file with PdfPig.
using System;
using UglyToad.PdfPig;

namespace Paroxe.PdfRenderer
{
	public class PDFDocument
	{
		public PDFDocument(string filePath, string password)
		{
			try
			{
				using (PdfDocument document = PdfDocument.Open(filePath, new ParsingOptions { Password = password }))
				{
					IsValid = true;
				}
			}
			catch (Exception)
			{
				IsValid = false;
			}
		}

		public bool IsValid { get; }
	}
}
