/*
 * Turns a PDF link or bookmark into calls on the device's action handler. ExecuteBookmarkAction
 * and ExecuteLinkAction pick the device's bookmark or link handler. When the item has a
 * destination, they jump straight to its page; otherwise they pass the item's action to
 * ExecuteAction, which dispatches on the action type. Nothing happens when the needed handler is
 * null.
 */
using System;

namespace Paroxe.PdfRenderer
{
	public static class PDFActionHandlerHelper
	{
		public static void ExecuteAction(IPDFDeviceActionHandler actionHandler, IPDFDevice device, PDFAction action)
		{
			if (action != null)
			{
				// Only GoTo, RemoteGoTo, Uri and Launch are handled; any other action type matches
				// no case and does nothing.
				switch (action.GetActionType())
				{
				case PDFAction.ActionType.GoTo:
				{
					PDFDest dest = action.GetDest();

					actionHandler.HandleGotoAction(device, dest.PageIndex);
					break;
				}

				case PDFAction.ActionType.RemoteGoTo:
				{
					string resolvedPath = actionHandler.HandleRemoteGotoActionPathResolving(device, action.GetFilePath());

					// The handler-resolved path must exist before a password is requested. A
					// missing file and a document that opens but is not valid both end in
					// HandleRemoteGotoActionUnresolved with the resolved path.
					if (System.IO.File.Exists(resolvedPath))
					{
						string password = actionHandler.HandleRemoteGotoActionPasswordResolving(device, resolvedPath);

						PDFDocument newDocument = new PDFDocument(resolvedPath, password);

						if (newDocument.IsValid)
						{
							actionHandler.HandleRemoteGotoActionResolved(device, newDocument, action.GetDest().PageIndex);
						}
						else
						{
							actionHandler.HandleRemoteGotoActionUnresolved(device, resolvedPath);
						}
					}
					else
					{
						actionHandler.HandleRemoteGotoActionUnresolved(device, resolvedPath);
					}

					break;
				}

				case PDFAction.ActionType.Uri:
				{
					actionHandler.HandleUriAction(device, action.GetURIPath());
					break;
				}

				case PDFAction.ActionType.Launch:
				{
					actionHandler.HandleLaunchAction(device, action.GetFilePath());
					break;
				}
				}
			}
		}

		public static void ExecuteBookmarkAction(IPDFDevice device, PDFBookmark bookmark)
		{
			if (device.BookmarksActionHandler != null)
			{
				PDFDest dest = bookmark.GetDest();

				// A destination takes precedence: the bookmark's action is read only when it has
				// no destination, and the link method below follows the same rule.
				if (dest != null)
				{
					device.BookmarksActionHandler.HandleGotoAction(device, dest.PageIndex);
				}
				else
				{
					PDFAction action = bookmark.GetAction();

					if (action != null)
					{
						ExecuteAction(device.BookmarksActionHandler, device, action);
					}
				}
			}
		}

		public static void ExecuteLinkAction(IPDFDevice device, PDFLink link)
		{
			if (device.LinksActionHandler != null)
			{
				PDFDest dest = link.GetDest();

				if (dest != null)
				{
					device.LinksActionHandler.HandleGotoAction(device, dest.PageIndex);
				}
				else
				{
					PDFAction action = link.GetAction();

					if (action != null)
					{
						ExecuteAction(device.LinksActionHandler, device, action);
					}
				}
			}
		}
	}
}
