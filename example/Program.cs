/*
 * Drives the table from the console. Main opens the web-service accounts for the player and
 * "bot-1", creates the room with a boot of 50, and joins player-101 as "You". It then builds the
 * scene and fills the profile before reading commands. Each input line is split into words and
 * handed to Press, which maps the first word to one button or panel call. Press returns the text
 * to print, usually Table's rendering of the seats, the turn bar and any open popup. Table closes
 * each popup it prints, so the next printout no longer shows that popup unless it is opened again.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// The start: opens the web service's accounts, logs the player in as the login scene would,
/// creates the room with the local player and builds the table; then reads the buttons that the
/// player presses, a line each, and prints the table after each.
/// </summary>
public static class Program
{
    /// <summary>
    /// loginId and balance open the web-service account, userId is the room's player id, and
    /// tableId names the room. Login copies loginId, tableId and balance into the profile, so all
    /// three agree.
    /// </summary>
    public const string loginId = "101", userId = "player-101", tableId = "Table-101";
    public const int balance = 10000;
    const string help = "commands: wait N, blind, show, pack, plus, minus, see, throw N, details N, info, gameinfo, settings, back, camera, invite, home, leave, exit";

    /// <summary>A player's properties, as the lobby sets them.</summary>
    public static Hashtable PlayerProperties(string userLoginId, int totalMoney)
    {
        // Only the login id and the money vary per player; every counter starts at zero and the
        // social fields start empty. TurnManager sets TimeOut to 1 on the local player when its
        // timer runs out.
        return new Hashtable { { "userLoginId", userLoginId }, { "fbID", "" }, { "profileURL", "" }, { "StandUp", 0 }, { "TimeOut", 0 }, { "WinlostMoney", 0 }, { "TotalMoney", totalMoney } };
    }

    /// <summary>The login scene's part: the player's profile.</summary>
    public static void Login(TableScene scene)
    {
        scene.userProfile.loginUserID = loginId;
        scene.userProfile.tableId = tableId;
        scene.userProfile.totalMoney = balance;
        scene.userProfile.appCommission = "10";
    }

    public static void Main()
    {
        // Both accounts start with the same 10000. "bot-1" matches the user_Id that
        // TableScene.Build gives AI_Player, which SendTableApi sends.
        WebService.OpenAccount(loginId, balance);
        WebService.OpenAccount("bot-1", balance);
        // AIMode starts at 0. PlayerCore.Start sets it to 1 when the local player is alone, and a
        // later change back to 0 makes the master seat waiting players and start a round.
        RoomServer.CreateRoom(tableId, new Hashtable { { "TableBoot", 50 }, { "SeatingArrangement", ",,,," }, { "CrownWin", "" }, { "AIMode", 0 } });
        // Runs after CreateRoom, so the room and its properties are already in place when the
        // player joins.
        RoomServer.Join(userId, "You", PlayerProperties(loginId, balance), true);
        // Login writes to the UserProfile component that Build created and returned in
        // scene.userProfile.
        Login(TableScene.Build());
        Loop.Frame();
        Console.WriteLine(help);
        Console.WriteLine(Table());
        string line;
        // The assignment to line is tested last, so no input is read once the game has quit, the
        // player has left the room or a scene has loaded. A null from ReadLine means the input has
        // ended.
        while (!Loop.quit && PhotonNetwork.inRoom && SceneManager.loadedScene == null && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                // RemoveEmptyEntries drops repeated spaces. A blank line gives an empty array,
                // whose FirstOrDefault is null, so Press falls through to the help text.
                Console.WriteLine(Press(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries)));
            }
            catch (Exception e)
            {
                // Any exception from a command, such as int.Parse on a non-number or "details 9"
                // indexing past the five seats, is printed, and the loop goes on to the next line.
                Console.WriteLine("error: " + e);
            }
        }
        // Reports the first condition that ended the loop, in the same order as the loop test.
        // When the input simply ended, an empty line is printed.
        Console.WriteLine(Loop.quit ? "The game has quit." : !PhotonNetwork.inRoom ? "You left the room." : SceneManager.loadedScene != null ? "Loaded the " + SceneManager.loadedScene + " scene." : "");
    }

    /// <summary>Presses a button, as the player would; the action bar's buttons only on the player's turn.</summary>
    static string Press(string[] words)
    {
        CardManager manager = CardManager.instance;
        Table_Panel table = manager.table_Panel;
        // The action bar counts as open when its last clip is TurnOpen. TurnManager.BeginTurn
        // plays that clip for the local player's turn, and PlayerCore.MakeTurn plays TurnClose.
        bool turn = table.userTurnAnimation.lastClip == "TurnOpen";
        // A missing second word gives 0, so "throw" alone throws card 0, "details" alone opens
        // seat 0 and "wait" alone passes 0.
        int number = words.Length > 1 ? int.Parse(words[1]) : 0;
        // When a guarded case's when clause is false, matching continues down to the bare list
        // near the end, which answers that the button is not there. Commands without a guard
        // always act.
        switch (words.FirstOrDefault())
        {
            case "wait":
                Loop.Tick(number);
                break;
            case "blind" when turn && table.chaalButton.interactable:
                table.BlindClick();
                break;
            case "show" when turn && table.showButton.interactable:
                table.ShowClick();
                break;
            case "pack" when turn:
                table.PackPhotonClick();
                break;
            case "plus" when turn && table.plusButton.interactable:
                table.PlusBootClick();
                break;
            case "minus" when turn && table.minusButton.interactable:
                table.MinusBootClick();
                break;
            // Seat 4 is the panel Build gives to ThrowCard_Panel. Its seen-cards mark must be
            // showing before the discard panel can open.
            case "see" when manager.user_Panels[4].seenCardsObj.activeSelf:
                manager.throwCard_Panel.Open();
                break;
            case "throw" when manager.throwCard_Panel.GetComponent<Animation>().lastClip == "Open":
                manager.throwCard_Panel.ThrowCard(number);
                break;
            case "details" when manager.user_Panels[number].gameObject.activeSelf:
                manager.user_Panels[number].ProfileClick();
                break;
            case "info":
                table.TableInfoClick();
                break;
            case "gameinfo":
                table.GameInfoClick();
                break;
            case "settings":
                table.SettingClick();
                break;
            case "back":
                table.BackClick();
                break;
            case "camera":
                table.CameraClick();
                break;
            case "invite":
                table.InviteFriendsClick();
                // Returns early so that the title and message SPShareUtility last recorded are
                // appended after the table.
                return Table() + "\nShared: " + SPShareUtility.lastTitle + ": " + SPShareUtility.lastMessage;
            case "home":
                // home, leave and exit print nothing themselves. The loop test that follows then
                // reports any quit, room exit or scene load.
                manager.messagePanel.HomeClick();
                return "";
            case "leave":
                manager.messagePanel.LeaveRoomClick();
                return "";
            case "exit":
                manager.messagePanel.ExitClick();
                return "";
            case "blind": case "show": case "pack": case "plus": case "minus": case "see": case "throw": case "details":
                return "That button is not there now.";
            default:
                return help;
        }
        // Every command that reached a break prints the table afterwards.
        return Table();
    }

    /// <summary>The table as the player sees it, then what each opened panel shows (it is then closed).</summary>
    public static string Table()
    {
        CardManager manager = CardManager.instance;
        Table_Panel table = manager.table_Panel;
        var text = new StringBuilder();
        // The message and the pot appear only while their objects are active; otherwise they print
        // as blank and "-".
        text.AppendLine(string.Format("[{0:0.0}s] {1}  pot: {2}  boot: {3}", Time.time, table.tableMsgObj.activeSelf ? table.winText.text : "",
            table.tableMoneyObj.activeSelf ? table.totalTableMoneyTxt.text : "-", table.bootAmount));
        for (int i = 0; i < manager.user_Panels.Length; i++)
        {
            User_Panel seat = manager.user_Panels[i];
            if (!seat.gameObject.activeSelf)
            {
                continue;
            }
            // Only enabled card images are listed, by texture name. A card still showing the back
            // prints as "##", and a disabled card does not print at all.
            string cards = string.Join(" ", seat.threeCards.Where(card => card.enabled).Select(card => card.texture.name));
            string marks = (seat.dObj.activeSelf ? " dealer" : "") + (seat.crownWinner.enabled ? " crown" : "") + (seat.winner.GetComponent<RawImage>().enabled ? " WINNER" : "")
                + (seat == PlayerCore.instance.turnManager.turnUser ? string.Format(" TURN ({0:0}s)", PlayerCore.instance.turnManager.timeLeft) : "");
            // The padded widths keep the columns aligned for names up to 10 characters and money
            // texts up to 8; longer values push the later columns right.
            text.AppendLine(string.Format("  seat {0}: {1,-10} ₹ {2,-8} stake {3,-5} {4,-9} {5}{6}", i, seat.userName, seat.moneyText.text, seat.bootAmount, seat.status, cards, marks));
        }
        if (table.userTurnAnimation.lastClip == "TurnOpen")
        {
            // Mirrors the bar's buttons: the blind or chaal texture name and the stake, show or
            // side show only when enabled, then plus or else minus. Pack is always listed, because
            // its case in Press has no guard beyond the turn.
            text.AppendLine(string.Format("  your turn: {0} {1}{2}{3}  pack", table.blindImage.texture.name, table.bootMoneyText.text,
                table.showButton.interactable ? "  " + table.showImage.texture.name.ToLower() : "", table.plusButton.interactable ? "  plus" : table.minusButton.interactable ? "  minus" : ""));
        }
        if (manager.throwCard_Panel.GetComponent<Animation>().lastClip == "Open")
        {
            // Each choice is paired with the index that "throw N" expects, from 0 to 3.
            text.AppendLine("  discard one: " + string.Join("  ", manager.throwCard_Panel.cardImage.Select((card, i) => "throw " + i + " = " + card.texture.name)));
        }
        // Each Popup call prints its line only if that panel is active, then closes the panel.
        Popup(text, manager.tableInfo_Panel, "Table info: boot {0}, blinds {1}, chaal limit {2}, pot limit {3}. {4}", manager.tableInfo_Panel.bootValueText.text, manager.tableInfo_Panel.maxBlindText.text,
            manager.tableInfo_Panel.chaalLimitText.text, manager.tableInfo_Panel.potLimitText.text, manager.tableInfo_Panel.commissionText.text);
        Popup(text, manager.userDetails_Panel, "Details: {0}, {1}, {2}, {3}", manager.userDetails_Panel.userNameText.text, manager.userDetails_Panel.totalMoneyText.text,
            manager.userDetails_Panel.lostMoneyText.text, manager.userDetails_Panel.handsWonText.text);
        Popup(text, manager.gameInfo_Panel, "Game info (scrolling {0})", manager.gameInfo_Panel.scrollRect.enabled ? "on" : "off");
        Popup(text, manager.setting_Panel, "Settings");
        Popup(text, manager.backTable_Panel, "Back: switch table {0}", manager.backTable_Panel.switchTableBT.interactable ? "on" : "off");
        // The ?. operators give null when the screenshot has no texture, and string.Format prints
        // null as empty.
        Popup(text, manager.screenShot_Panel, "Screenshot: {0} x {1}", manager.screenShot_Panel.screenshot.texture?.width, manager.screenShot_Panel.screenshot.texture?.height);
        return text.ToString().TrimEnd();
    }

    /// <summary>
    /// The values are evaluated by the caller before this check, so they must be readable even
    /// while the panel is hidden.
    /// </summary>
    static void Popup(StringBuilder text, MonoBehaviour panel, string format, params object[] values)
    {
        if (panel.gameObject.activeSelf)
        {
            text.AppendLine("  " + string.Format(format, values));
            // Closing here is what keeps a popup from being printed again after the next command.
            panel.Close();
        }
    }
}
