// Stands in for the PDF renderer plug-in's IPDFDevice (Paroxe.PdfRenderer): the viewer that owns the action handlers.
namespace Paroxe.PdfRenderer
{
	public interface IPDFDevice
	{
		IPDFDeviceActionHandler BookmarksActionHandler { get; }
		IPDFDeviceActionHandler LinksActionHandler { get; }
	}
}
