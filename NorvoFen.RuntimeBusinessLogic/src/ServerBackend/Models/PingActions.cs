/*
 * Holds action strings for the client-server ping exchange; ToServer names are sent by clients and
 * FromServer names by the server. Groups cover ping and pong, asking other clients to close,
 * answering a close request, deleting a ping notice, upload and download checks, and check-out
 * marking.
 */
namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Models
{
    public static class PingActions
    {
	    public const string PingToServer = "Ping";
        public const string PongFromServer = "Pong";
        public const string HasPrimaryEMailAddress = "HasPrimaryEMailAddress";

        public const string AskOthersToCloseToServer = "AskCloseOthers";
        public const string AreAllOtherClientsClosedToServer = "AreOthersClosed";
        public const string AllOthersAreClosedFromServer = "OthersClosed";
        public const string OthersAreOpenFromServer = "OthersNotClosed";

        public const string AskCloseFromServer = "AskClose";
        public const string WasClosedToServer = "WasClosed";
        public const string DenyCloseToServer = "DenyClose";

        public const string DeletePingNotifyFromClientToServer = "DeletePingNotify";

	    public const string CheckCanUploadFromClientToServer = "CanUpload";
	    public const string CheckCanDownloadFromClientToServer = "CanDownload";

	    public const string MarkAsCheckedOut = "MarkAsCheckedOut";
    }
}
