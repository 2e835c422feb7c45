// Stand-in for the Photon client library (ExitGames.Client.Photon): the listener interface and
// the event and response types the game reads.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public interface IPhotonPeerListener
	{
		void DebugReturn(DebugLevel level, string message);
		void OnEvent(EventData photonEvent);
		void OnOperationResponse(OperationResponse operationResponse);
		void OnStatusChanged(StatusCode statusCode);
	}

	/// <summary>
	/// This stub's DebugLevel has no members, unlike Photon's, which names levels such as ERROR and
	/// INFO.
	/// </summary>
	public enum DebugLevel { }

	public enum StatusCode
	{
		Connect, Disconnect, ExceptionOnConnect, SecurityExceptionOnConnect, Exception,
		TimeoutDisconnect, DisconnectByServer, DisconnectByServerLogic, DisconnectByServerUserLimit
	}

	public class EventData
	{
		public byte Code;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
		public object this[byte key] { get { return Parameters.TryGetValue(key, out object v) ? v : null; } }
	}

	public class OperationResponse
	{
		public byte OperationCode;
		internal Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
		public object this[byte key] { get { return Parameters.TryGetValue(key, out object v) ? v : null; } }
	}
}
