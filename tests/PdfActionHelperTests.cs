// The PDF action helper. The job test runs the example; the others try the helper's branches
// with a handler that records what it is asked.
using System;
using System.Collections.Generic;
using System.IO;
using Paroxe.PdfRenderer;
using Xunit;
using Device = PdfActions.Program.Device;

namespace Tests
{
	/// <summary>
	/// Each test gets a fresh folder with the example files and two Recorders, one for bookmarks
	/// and one for links, so every check can tell which handler was called.
	/// </summary>
	public class PdfActionHelperTests : IDisposable
	{
		/// <summary>
		/// A new Guid for each instance keeps concurrent tests from sharing files. Dispose removes
		/// the folder afterwards.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "PdfActionTests-" + Guid.NewGuid().ToString("N"));
		private readonly Recorder bookmarks;
		private readonly Recorder links;
		private readonly Device device;

		public PdfActionHelperTests()
		{
			// Writes the example's files into the folder before the recorders resolve paths
			// against it.
			PdfActions.Program.WriteFiles(folder);
			bookmarks = new Recorder(folder);
			links = new Recorder(folder);
			device = new Device { BookmarksActionHandler = bookmarks, LinksActionHandler = links };
		}

		public void Dispose()
		{
			// The delete is recursive because the folder still holds the written files.
			Directory.Delete(folder, true);
		}

		[Fact]
		public void ExampleHandsEveryActionToTheRightHandlerCall()
		{
			StringWriter output = new StringWriter();
			// Runs the whole example and captures what it prints.
			PdfActions.Program.Run(output);
			// The raw string's indentation is trimmed to the closing quotes. Replace turns "\r\n"
			// into "\n" so the comparison does not depend on the platform's newlines. The trailing
			// blank line stands for the final newline.
			Assert.Equal("""
				GoTo page index 2:
				  [links] go to page index 2
				RemoteGoTo other.pdf, page index 1:
				  [links] resolve path other.pdf
				  [links] password for other.pdf? none
				  [links] opened the document (valid: True), page index 1
				RemoteGoTo missing.pdf:
				  [links] resolve path missing.pdf
				  [links] cannot open missing.pdf
				RemoteGoTo notes.pdf (not a PDF):
				  [links] resolve path notes.pdf
				  [links] password for notes.pdf? none
				  [links] cannot open notes.pdf
				Uri:
				  [links] open URI https://example.org/help
				Launch:
				  [links] launch readme.txt
				Bookmark with a destination (page index 4):
				  [bookmarks] go to page index 4
				Bookmark with an action (RemoteGoTo other.pdf):
				  [bookmarks] resolve path other.pdf
				  [bookmarks] password for other.pdf? none
				  [bookmarks] opened the document (valid: True), page index 1
				Link with a destination (page index 5):
				  [links] go to page index 5
				Link with an action (Uri):
				  [links] open URI https://example.org/

				""", output.ToString().Replace("\r\n", "\n"));
		}

		[Theory]
		[InlineData("other.pdf", "path other.pdf|password other.pdf|resolved page 1")]
		[InlineData("missing.pdf", "path missing.pdf|unresolved missing.pdf")]
		[InlineData("notes.pdf", "path notes.pdf|password notes.pdf|unresolved notes.pdf")]
		public void RemoteGoToOpensOnlyAnExistingValidPdf(string file, string calls)
		{
			// Sends a RemoteGoTo to page index 1 with the links recorder as handler. An existing
			// PDF ends in resolved. missing.pdf ends in unresolved without a password request, and
			// notes.pdf gets a password request first.
			PDFActionHandlerHelper.ExecuteAction(links, device, new PDFAction(PDFAction.ActionType.RemoteGoTo, new PDFDest(1), file));
			// The calls are joined in the order they were made, so the checks cover their sequence
			// as well.
			Assert.Equal(calls, string.Join("|", links.Calls));
		}

		[Fact]
		public void BookmarksAndLinksGoToTheirDestinationBeforeTheirAction()
		{
			PDFAction uri = new PDFAction(PDFAction.ActionType.Uri, uriPath: "https://example.org/");
			// A bookmark or link that has a destination records only its goto and not its Uri
			// action. The link with a null destination records only the action.
			PDFActionHandlerHelper.ExecuteBookmarkAction(device, new PDFBookmark(new PDFDest(4), uri));
			PDFActionHandlerHelper.ExecuteLinkAction(device, new PDFLink(new PDFDest(5), uri));
			PDFActionHandlerHelper.ExecuteLinkAction(device, new PDFLink(null, uri));
			Assert.Equal("goto 4", string.Join("|", bookmarks.Calls));
			Assert.Equal("goto 5|uri https://example.org/", string.Join("|", links.Calls));
		}

		[Fact]
		public void NothingHappensWithoutTheirHandler()
		{
			// Each device lacks the handler its item needs, so neither call records anything on
			// either recorder.
			Device onlyLinks = new Device { LinksActionHandler = links };
			Device onlyBookmarks = new Device { BookmarksActionHandler = bookmarks };
			PDFActionHandlerHelper.ExecuteBookmarkAction(onlyLinks, new PDFBookmark(new PDFDest(4), null));
			PDFActionHandlerHelper.ExecuteLinkAction(onlyBookmarks, new PDFLink(new PDFDest(5), null));
			Assert.Empty(links.Calls);
			Assert.Empty(bookmarks.Calls);
		}

		/// <summary>
		/// Logs each call as a short text. Path resolving maps the name into the test folder, and
		/// password resolving returns null, which means no password.
		/// </summary>
		private class Recorder : IPDFDeviceActionHandler
		{
			public readonly List<string> Calls = new List<string>();
			private readonly string folder;

			public Recorder(string folder)
			{
				this.folder = folder;
			}

			public void HandleGotoAction(IPDFDevice device, int pageIndex) { Calls.Add("goto " + pageIndex); }
			/// <summary>
			/// Joining with the folder makes the helper open the copy written by WriteFiles.
			/// </summary>
			public string HandleRemoteGotoActionPathResolving(IPDFDevice device, string filePath) { Calls.Add("path " + filePath); return Path.Combine(folder, filePath); }
			public string HandleRemoteGotoActionPasswordResolving(IPDFDevice device, string resolvedFilePath) { Calls.Add("password " + Path.GetFileName(resolvedFilePath)); return null; }
			public void HandleRemoteGotoActionResolved(IPDFDevice device, PDFDocument document, int pageIndex) { Calls.Add("resolved page " + pageIndex); }
			public void HandleRemoteGotoActionUnresolved(IPDFDevice device, string resolvedFilePath) { Calls.Add("unresolved " + Path.GetFileName(resolvedFilePath)); }
			public void HandleUriAction(IPDFDevice device, string uri) { Calls.Add("uri " + uri); }
			public void HandleLaunchAction(IPDFDevice device, string filePath) { Calls.Add("launch " + filePath); }
		}
	}
}
