// Stand-in for Photon's LiteLobbyPeer (the lite lobby client of the Photon client library).
using System.Collections;

namespace ExitGames.Client.Photon.LitePeer.Examples
{
	public class LiteLobbyPeer
	{
		IPhotonPeerListener pListener;

		public LiteLobbyPeer(IPhotonPeerListener listener) { pListener = listener; }
		public bool Connect(string address, string application) { return false; }
		public void Disconnect() { }
		public void Service() { }
		public void StopThread() { }
		public bool SendOutgoingCommands() { return false; }
		public bool DispatchIncomingCommands() { return false; }
		public bool OpRaiseEvent(byte code, Hashtable data, bool reliable) { return false; }
		public bool OpJoin(string room) { return false; }
		public bool OpLeave() { return false; }
		public bool OpJoinFromLobby(string room, string lobby, Hashtable properties, bool broadcast) { return false; }
		public long ServerTimeInMilliSeconds { get { return 0; } }
	}
}
