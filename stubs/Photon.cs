// Stand-in for Photon PUN and its game server: one machine and no network. The host fills the room
// and its players; an RPC calls the [PunRPC] method on the view's own object.
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All }

public class PhotonMessageInfo { }

public class PunRPC : System.Attribute { }

public class PhotonPlayer
{
	public int ID;
	public Hashtable customProperties = new Hashtable ();
}

public class Room
{
	public Hashtable customProperties = new Hashtable ();
	public int maxPlayers;
	public bool visible = true;
}

public static class PhotonNetwork
{
	public static Room room;
	public static PhotonPlayer player;
	public static PhotonPlayer[] playerList;
	public static bool isMasterClient;
	public static bool connected;

	// Ends the connection and tells the scripts, as PUN does.
	public static void Disconnect ()
	{
		connected = false;
		Engine.Broadcast ("OnDisconnectedFromPhoton");
	}
}

public class PhotonView : MonoBehaviour
{
	public int ownerId;
	public int viewID;

	public bool isMine { get { return ownerId == PhotonNetwork.player.ID; } }

	public void RPC (string strMethod, PhotonTargets target, params object[] parameters)
	{
		foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour> ()) {
			MethodInfo method = b.GetType ().GetMethod (strMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null || !method.IsDefined (typeof (PunRPC)))
				continue;
			object[] args = method.GetParameters ().Length > parameters.Length ? parameters.Append (new PhotonMessageInfo ()).ToArray () : parameters;
			Engine.Run (() => method.Invoke (b, args));
		}
	}
}
