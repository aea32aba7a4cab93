// Stand-in for the room network library (classic PUN names): one client, the local player, in a
// room that RoomServer plays the other side of. Events and room-property callbacks reach this
// client at the next frame, as the server's round trip does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    /// <summary>Properties by key; a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
            set { base[key] = value; }
        }

        internal void Merge(Hashtable other)
        {
            foreach (var pair in other)
            {
                this[pair.Key] = pair.Value;
            }
        }
    }
}

namespace Photon
{
    public class PunBehaviour : MonoBehaviour
    {
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
        }

        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
        }

        public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
        {
        }
    }
}

public enum ReceiverGroup
{
    Others,
    All,
    MasterClient,
}

public class RaiseEventOptions
{
    public ReceiverGroup Receivers;
}

public class PhotonPlayer
{
    public int ID;
    public string UserId;
    public string NickName;
    public bool IsInactive;
    public bool IsLocal;
    public Hashtable CustomProperties = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        CustomProperties.Merge(propertiesToSet);
    }
}

public class Room
{
    public string Name;
    public bool IsVisible = true;
    public Hashtable CustomProperties = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        CustomProperties.Merge(propertiesToSet);
        RoomServer.ToScene(behaviour => behaviour.OnPhotonCustomRoomPropertiesChanged(propertiesToSet));
    }
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);
    public static EventCallback OnEventCall;

    public static Room room;
    public static PhotonPlayer player;
    public static bool inRoom { get { return room != null; } }
    /// <summary>The room's players, longest in the room first.</summary>
    public static PhotonPlayer[] playerList { get { return RoomServer.players.ToArray(); } }
    public static bool isMasterClient { get { return RoomServer.players.Count > 0 && RoomServer.players[0] == player; } }

    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        RoomServer.sent.Add((eventCode, eventContent, options.Receivers));
        if (options.Receivers == ReceiverGroup.All || (options.Receivers == ReceiverGroup.MasterClient && isMasterClient))
        {
            RoomServer.Deliver(eventCode, eventContent, player);
        }
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        RoomServer.players.Remove(player);
        room = null;
        return true;
    }
}

/// <summary>
/// The other side of the room, for the start and tests: creates the room with its properties,
/// lets players join and leave, and delivers events as raised by a remote player. Every event
/// this client raises is kept in sent.
/// </summary>
public static class RoomServer
{
    public static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    public static readonly List<(byte code, object content, ReceiverGroup receivers)> sent = new List<(byte, object, ReceiverGroup)>();
    static int actors;

    public static Room CreateRoom(string name, Hashtable properties)
    {
        players.Clear();
        sent.Clear();
        PhotonNetwork.player = null;
        PhotonNetwork.room = new Room { Name = name, CustomProperties = properties };
        return PhotonNetwork.room;
    }

    /// <summary>A player enters; the local client hears of a remote one at the next frame.</summary>
    public static PhotonPlayer Join(string userId, string nickName, Hashtable properties, bool isLocal = false)
    {
        var newPlayer = new PhotonPlayer { ID = ++actors, UserId = userId, NickName = nickName, IsLocal = isLocal, CustomProperties = properties };
        players.Add(newPlayer);
        if (isLocal)
        {
            PhotonNetwork.player = newPlayer;
        }
        else
        {
            ToScene(behaviour => behaviour.OnPhotonPlayerConnected(newPlayer));
        }
        return newPlayer;
    }

    public static void Leave(PhotonPlayer otherPlayer)
    {
        players.Remove(otherPlayer);
        ToScene(behaviour => behaviour.OnPhotonPlayerDisconnected(otherPlayer));
    }

    /// <summary>An event reaches this client at the next frame, from the given sender.</summary>
    public static void Deliver(byte eventCode, object content, PhotonPlayer sender)
    {
        Loop.NextFrame(() => PhotonNetwork.OnEventCall?.Invoke(eventCode, content, sender.ID));
    }

    /// <summary>The scene that is there now hears of it at the next frame.</summary>
    internal static void ToScene(System.Action<Photon.PunBehaviour> callback)
    {
        var listeners = Loop.Live<Photon.PunBehaviour>();
        Loop.NextFrame(() =>
        {
            foreach (var behaviour in listeners)
            {
                callback(behaviour);
            }
        });
    }
}
