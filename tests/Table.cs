using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the table as the start does (accounts, the room and its players, the scene, the login)
/// and plays the remote players' side through the room stand-in.
/// </summary>
static class Table
{
    public static CardManager manager { get { return CardManager.instance; } }
    public static Table_Panel table { get { return CardManager.instance.table_Panel; } }
    public static User_Panel me { get { return CardManager.instance.user_Panels[4]; } }

    /// <summary>Remote players are in the room before the local player, who is master only when first.</summary>
    public static TableScene Open(string seating = ",,,,", bool master = true, params string[] remotes)
    {
        Loop.Reset();
        WebService.Clear();
        Random.InitState(7);
        WebService.OpenAccount(Program.loginId, Program.balance);
        WebService.OpenAccount("bot-1", Program.balance);
        RoomServer.CreateRoom(Program.tableId, new Hashtable { { "TableBoot", 50 }, { "SeatingArrangement", seating }, { "CrownWin", "" }, { "AIMode", 0 } });
        if (master)
        {
            RoomServer.Join(Program.userId, "You", Program.PlayerProperties(Program.loginId, Program.balance), true);
        }
        foreach (string remote in remotes)
        {
            Join(remote);
        }
        if (!master)
        {
            RoomServer.Join(Program.userId, "You", Program.PlayerProperties(Program.loginId, Program.balance), true);
        }
        TableScene scene = TableScene.Build();
        Program.Login(scene);
        Loop.Frame();
        return scene;
    }

    public static PhotonPlayer Join(string remote)
    {
        return RoomServer.Join(remote, remote.ToUpper(), Program.PlayerProperties("login-" + remote, 5000));
    }

    /// <summary>The master's first online round with remote players seated after the local one, up to the first turn.</summary>
    public static void Round(params string[] remotes)
    {
        Open("," + string.Join(",", remotes) + new string(',', 4 - remotes.Length), true, remotes);
        Loop.Tick(18);
        foreach (string remote in remotes)
        {
            Send(7, remote, remote, User_Panel.statusClicked.IsReady);
        }
        Loop.Tick(3.5f + remotes.Length);
    }

    /// <summary>An event raised by a remote player, received at the next frame.</summary>
    public static void Send(byte code, string from, params object[] content)
    {
        RoomServer.Deliver(code, content, Remote(from));
        Loop.Frame();
    }

    public static PhotonPlayer Remote(string userId)
    {
        return PhotonNetwork.playerList.First(player => player.UserId == userId);
    }

    public static User_Panel Seat(string userId)
    {
        return manager.roomUsers.First(user => user.userId == userId);
    }

    /// <summary>Gives a player these cards (1-52: thirteen values to a suit, the Ace first).</summary>
    public static void Deal(User_Panel user, params int[] cards)
    {
        user.userCardNo = cards.ToList();
        user.userPoints = cards.Select(card => (card - 1) % 13 + 1).ToList();
    }

    public static int Index(User_Panel user)
    {
        return manager.currentUsers.IndexOf(user);
    }

    public static (byte code, object[] content) Sent(byte code)
    {
        var sent = RoomServer.sent.Last(e => e.code == code);
        return (sent.code, (object[])sent.content);
    }

    public static int Posted(string userId, string type)
    {
        return WebService.actions.Where(a => a["user_id"] == userId && a["action_type"] == type).Sum(a => int.Parse(a["amount"]));
    }
}
