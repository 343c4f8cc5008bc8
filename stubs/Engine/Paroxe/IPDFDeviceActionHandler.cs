// Stands in for the PDF renderer plug-in's IPDFDeviceActionHandler (Paroxe.PdfRenderer).
namespace Paroxe.PdfRenderer
{
	public interface IPDFDeviceActionHandler
	{
		void HandleGotoAction(IPDFDevice device, int pageIndex);
		string HandleRemoteGotoActionPathResolving(IPDFDevice device, string filePath);
		string HandleRemoteGotoActionPasswordResolving(IPDFDevice device, string resolvedFilePath);
		void HandleRemoteGotoActionResolved(IPDFDevice device, PDFDocument document, int pageIndex);
		void HandleRemoteGotoActionUnresolved(IPDFDevice device, string resolvedFilePath);
		void HandleUriAction(IPDFDevice device, string uri);
		void HandleLaunchAction(IPDFDevice device, string filePath);
	}
}
