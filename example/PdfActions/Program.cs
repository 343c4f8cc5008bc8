// The example of PDFActionHandlerHelper: a device and a handler of its own that print what they are
// asked, fed every kind of action, a bookmark and a link.
using System;
using System.IO;
using Paroxe.PdfRenderer;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Writer;

namespace PdfActions
{
	/// <summary>
	/// Runs every kind of PDFAction through PDFActionHandlerHelper against a Device whose two
	/// Handlers only print what they are asked, then removes its files. Run first writes a real
	/// two-page PDF and a text file into a fresh temp folder, because remote-goto actions name
	/// files that the handlers resolve against that folder. It then sends goto, remote-goto, URI
	/// and launch actions straight to the links handler, and bookmarks and links to the device.
	/// Each printed header is followed by the handler lines that call produced.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			Run(Console.Out);
		}

		public static void Run(TextWriter output)
		{
			// The "N" format gives 32 hex digits with no dashes, so every run gets a folder of its
			// own and two runs never share other.pdf or notes.pdf.
			string folder = Path.Combine(Path.GetTempPath(), "PdfActions-" + Guid.NewGuid().ToString("N"));
			WriteFiles(folder);

			// Both handlers share the same folder and writer and differ only in their label, so
			// the bracketed name on each printed line shows which handler the helper called.
			Device device = new Device
			{
				BookmarksActionHandler = new Handler("bookmarks", folder, output),
				LinksActionHandler = new Handler("links", folder, output)
			};
			IPDFDeviceActionHandler links = device.LinksActionHandler;
			// openOther is built once and reused by the bookmark case below, so both ask for the
			// same file and page index 1 of its two pages.
			PDFAction openOther = new PDFAction(PDFAction.ActionType.RemoteGoTo, new PDFDest(1), "other.pdf");

			output.WriteLine("GoTo page index 2:");
			PDFActionHandlerHelper.ExecuteAction(links, device, new PDFAction(PDFAction.ActionType.GoTo, new PDFDest(2)));
			output.WriteLine("RemoteGoTo other.pdf, page index 1:");
			PDFActionHandlerHelper.ExecuteAction(links, device, openOther);
			output.WriteLine("RemoteGoTo missing.pdf:");
			// missing.pdf is never written, so its resolved path names a file that does not exist.
			PDFActionHandlerHelper.ExecuteAction(links, device, new PDFAction(PDFAction.ActionType.RemoteGoTo, new PDFDest(0), "missing.pdf"));
			output.WriteLine("RemoteGoTo notes.pdf (not a PDF):");
			// notes.pdf does exist, but WriteFiles fills it with plain text.
			PDFActionHandlerHelper.ExecuteAction(links, device, new PDFAction(PDFAction.ActionType.RemoteGoTo, new PDFDest(0), "notes.pdf"));
			output.WriteLine("Uri:");
			PDFActionHandlerHelper.ExecuteAction(links, device, new PDFAction(PDFAction.ActionType.Uri, uriPath: "https://example.org/help"));
			output.WriteLine("Launch:");
			PDFActionHandlerHelper.ExecuteAction(links, device, new PDFAction(PDFAction.ActionType.Launch, filePath: "readme.txt"));
			output.WriteLine("Bookmark with a destination (page index 4):");
			// A bookmark gets either a destination or an action with the other null; this call and
			// the next exercise both cases.
			PDFActionHandlerHelper.ExecuteBookmarkAction(device, new PDFBookmark(new PDFDest(4), null));
			output.WriteLine("Bookmark with an action (RemoteGoTo other.pdf):");
			PDFActionHandlerHelper.ExecuteBookmarkAction(device, new PDFBookmark(null, openOther));
			output.WriteLine("Link with a destination (page index 5):");
			// Links are given the same two shapes as the bookmarks above: a destination alone,
			// then an action alone.
			PDFActionHandlerHelper.ExecuteLinkAction(device, new PDFLink(new PDFDest(5), null));
			output.WriteLine("Link with an action (Uri):");
			PDFActionHandlerHelper.ExecuteLinkAction(device, new PDFLink(null, new PDFAction(PDFAction.ActionType.Uri, uriPath: "https://example.org/")));

			// The recursive delete removes the two files together with the folder, and it is
			// reached only when every call above has returned.
			Directory.Delete(folder, true);
		}

		// A real two-page PDF (other.pdf) and a file that is no PDF (notes.pdf).
		public static void WriteFiles(string folder)
		{
			// The folder must exist before the two writes below.
			Directory.CreateDirectory(folder);
			PdfDocumentBuilder builder = new PdfDocumentBuilder();
			builder.AddPage(PageSize.A4);
			builder.AddPage(PageSize.A4);
			// Build returns the whole document as bytes: two A4 pages with no content, enough for
			// page indexes 0 and 1.
			File.WriteAllBytes(Path.Combine(folder, "other.pdf"), builder.Build());
			File.WriteAllText(Path.Combine(folder, "notes.pdf"), "not a PDF");
		}

		/// <summary>
		/// Holds the two handler properties it implements from IPDFDevice, settable so Run can plug
		/// in its own Handlers.
		/// </summary>
		public class Device : IPDFDevice
		{
			public IPDFDeviceActionHandler BookmarksActionHandler { get; set; }
			public IPDFDeviceActionHandler LinksActionHandler { get; set; }
		}

		// Remote files are named relative to the folder of the open document, as a viewer would.
		private class Handler : IPDFDeviceActionHandler
		{
			/// <summary>
			/// Label printed in brackets before every line.
			/// </summary>
			private readonly string m_Name;
			/// <summary>
			/// Base folder for every relative remote file name.
			/// </summary>
			private readonly string m_Folder;
			private readonly TextWriter m_Output;

			public Handler(string name, string folder, TextWriter output)
			{
				m_Name = name;
				m_Folder = folder;
				m_Output = output;
			}

			private void Print(string text)
			{
				m_Output.WriteLine("  [" + m_Name + "] " + text);
			}

			public void HandleGotoAction(IPDFDevice device, int pageIndex)
			{
				Print("go to page index " + pageIndex);
			}

			public string HandleRemoteGotoActionPathResolving(IPDFDevice device, string filePath)
			{
				Print("resolve path " + filePath);
				// Path.Combine returns filePath unchanged when it is already rooted, so only
				// relative names are placed under the folder.
				return Path.Combine(m_Folder, filePath);
			}

			public string HandleRemoteGotoActionPasswordResolving(IPDFDevice device, string resolvedFilePath)
			{
				Print("password for " + Path.GetFileName(resolvedFilePath) + "? none");
				// Always answers null, and Print reports that as no password.
				return null;
			}

			public void HandleRemoteGotoActionResolved(IPDFDevice device, PDFDocument document, int pageIndex)
			{
				// IsValid is printed so the output shows whether the opened file parsed as a PDF.
				Print("opened the document (valid: " + document.IsValid + "), page index " + pageIndex);
			}

			public void HandleRemoteGotoActionUnresolved(IPDFDevice device, string resolvedFilePath)
			{
				Print("cannot open " + Path.GetFileName(resolvedFilePath));
			}

			public void HandleUriAction(IPDFDevice device, string uri)
			{
				Print("open URI " + uri);
			}

			public void HandleLaunchAction(IPDFDevice device, string filePath)
			{
				Print("launch " + filePath);
			}
		}
	}
}
