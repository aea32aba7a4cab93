/*
 * Drives the single-player game against the computer through the table's buttons and the frame
 * loop, then checks the seats, the money, the room properties and the actions the web service
 * recorded. Each test begins with Sit, which opens a fresh table through Table.Open and waits
 * until the first turn. Open clears the service's accounts and actions and reseeds Random before
 * each test, so the deal repeats from run to run.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Table;

/// <summary>Playing alone against the computer player, through the table's buttons.</summary>
public class ComputerGameTests
{
    /// <summary>
    /// The computer's seat, whose userId is bot-1, the account Table.Open opens beside the local
    /// one.
    /// </summary>
    static User_Panel ai { get { return manager.aI_Player.ai_Panel; } }

    /// <summary>Alone at the table, up to the first turn, the local player's as dealer.</summary>
    static void Sit()
    {
        Open();
        // Twenty-one seconds of the loop cover the countdown and the deal, so each test starts
        // with the local player to act.
        Loop.Tick(21);
    }

    [Fact]
    public void SittingAloneSeatsTheComputerAndStartsARound()
    {
        Sit();
        Assert.True(manager.aI_Player.aiPlayerMode);
        Assert.Equal(1, PhotonNetwork.room.CustomProperties["AIMode"]);
        Assert.Equal(new[] { Program.userId, "bot-1" }, manager.roomUsers.Select(user => user.userId));
        Assert.Equal("Computer", ai.userNameTxt.text);
        // Each seat paid the 50 boot out of 10000, which makes a pot of 100.
        Assert.Equal((100, 9950, 9950), (table.totalTableMoney, me.totalMoney, ai.totalMoney));
        // The boots also reach the web service; Posted sums the amounts recorded for one user and
        // action type.
        Assert.Equal((50, 50), (Posted(Program.loginId, "boot"), Posted("bot-1", "boot")));
        // The local player gets four cards, one of them to discard when seeing, and the computer
        // gets three.
        Assert.Equal((4, 3), (me.userCardNo.Count, ai.userCardNo.Count));
        Assert.Equal(me, manager.currentUsers[PlayerCore.playerTurn]);
        manager.throwCard_Panel.Open();
        Assert.Equal(me.userCardNo.Select(card => manager.cardTextures[card]), manager.throwCard_Panel.cardImage.Select(image => image.texture));
    }

    [Fact]
    public void TheComputerBlindsTwiceThenShows()
    {
        Sit();
        for (int move = 1; move <= 3; move++)
        {
            // On each pass a blind chaal hands the turn to the computer, which answers within a
            // second and counts its moves.
            table.BlindClick();
            Assert.Equal(ai, manager.currentUsers[PlayerCore.playerTurn]);
            Loop.Tick(1);
            Assert.Equal(move, manager.aI_Player.counter);
        }
        // That is three blind chaals of 50 from the local player, two from the computer and then
        // the computer's show of 50; a turn of -1 leaves no one to act.
        Assert.Equal((150, 100, 50), (Posted(Program.loginId, "blind"), Posted("bot-1", "blind"), Posted("bot-1", "show")));
        Assert.Equal(-1, PlayerCore.playerTurn);
        Loop.Tick(2);
        Assert.Contains("has win the game !", table.winText.text);
    }

    [Fact]
    public void RaiseDoublesTheStakesOnTheNextChaal()
    {
        Sit();
        // Raising doubles both seats' stake to 100 and disables a further raise, while lowering
        // stays possible.
        table.PlusBootClick();
        Assert.Equal((100, 100, false, true), (me.bootAmount, ai.bootAmount, table.plusButton.interactable, table.minusButton.interactable));
        table.MinusBootClick();
        Assert.Equal((50, 50, 50), (me.bootAmount, ai.bootAmount, table.bootAmount));
        table.PlusBootClick();
        table.BlindClick();
        Loop.Tick(1);
        // After the raised chaal and the computer's answer, each seat has paid the 50 boot plus
        // 100: 10000 - 150 = 9850.
        Assert.Equal((100, 9850, 9850), (table.bootAmount, me.totalMoney, ai.totalMoney));
        Assert.False(table.plusButton.interactable);
    }

    [Fact]
    public void SeeingCardsDiscardsOneAndShowsTheFaces()
    {
        Sit();
        Assert.True(me.seenCardsObj.activeSelf);
        manager.throwCard_Panel.Open();
        Texture kept = manager.throwCard_Panel.cardImage[1].texture;
        // Discarding card 0 shifts the rest down, so the texture that was second becomes the first
        // of the three shown.
        manager.throwCard_Panel.ThrowCard(0);
        // Seeing doubles the stake from 50 to 100.
        Assert.Equal((3, 3, true, 100), (me.userCardNo.Count, manager.aI_Player.card_User_List.Count, me.isSeenCards, me.bootAmount));
        Assert.Equal(kept, me.threeCards[0].texture);
        Assert.False(me.seenCardsObj.activeSelf);
        // The blind button turns into Chaal at the seen stake, and the turn stays with the local
        // player.
        Assert.Equal(("Chaal", "100"), (table.blindImage.texture.name, table.bootMoneyText.text));
        Assert.Equal(me, manager.currentUsers[PlayerCore.playerTurn]);
    }

    [Fact]
    public void ASeenShowPaysTheBetterHandAndStartsTheNextRound()
    {
        Sit();
        manager.throwCard_Panel.Open();
        manager.throwCard_Panel.ThrowCard(3);
        // Three 2s (cards 2, 15 and 28) face Ace, King and Queen of one suit (1, 13 and 25 give
        // values 1, 13 and 12), and the three of a kind wins.
        Deal(me, 2, 15, 28);
        Deal(ai, 1, 13, 25);
        Assert.Equal("Show", table.showImage.texture.name);
        table.ShowClick();
        Loop.Tick(2);
        Assert.True(me.winner.GetComponent<UnityEngine.UI.RawImage>().enabled);
        // The seat is credited 180 out of a 200 pot made of two 50 boots and the 100 show, while
        // the service records a win of the full 200.
        Assert.Equal(10000 - 50 - 100 + 180, me.totalMoney);
        Assert.Equal((100, 200), (Posted(Program.loginId, "show"), Posted(Program.loginId, "win")));
        // The account moves by what was posted: -50 boot, -100 show and +200 win.
        Assert.Equal(Program.balance - 50 - 100 + 200, WebService.balances[Program.loginId]);
        Loop.Tick(6);
        Assert.Equal("New Round will begin in 10 Seconds !", table.winText.text);
        Assert.Equal(User_Panel.statusClicked.NotReady, me.status);
    }

    [Fact]
    public void ABlindShowDiscardsThenShows()
    {
        Sit();
        // The local player, still blind, holds one suit against three Aces (14, 27 and 40).
        Deal(me, 2, 5, 9, 11);
        Deal(ai, 14, 27, 40);
        table.ShowClick();
        // A blind show first opens the discard panel, and the show is made only once a card is
        // thrown.
        Assert.Equal("Open", manager.throwCard_Panel.GetComponent<Animation>().lastClip);
        manager.throwCard_Panel.ThrowCard(3);
        Assert.True(me.isShowClicked);
        Loop.Tick(2);
        Assert.Equal("Computer has win the game !", table.winText.text);
        // The pot of two boots plus the 100 show goes to the computer.
        Assert.Equal(200, Posted("bot-1", "win"));
    }

    [Fact]
    public void PackingHandsTheComputerThePot()
    {
        Sit();
        table.PackPhotonClick();
        Assert.Equal(User_Panel.statusClicked.Packed, me.status);
        Assert.Equal("Computer has win the game !", table.winText.text);
        // The computer gets 90 of the 100 pot, which is 40 more than its boot.
        Assert.Equal(10000 - 50 + 90, ai.totalMoney);
    }

    [Fact]
    public void AWinTheServerMissedIsSentAgain()
    {
        Sit();
        // While the service is down every request gets 503 and nothing is recorded, so no win is
        // counted yet.
        WebService.down = true;
        table.PackPhotonClick();
        Loop.Tick(3);
        Assert.Equal(0, Posted("bot-1", "win"));
        WebService.down = false;
        // Once the service answers again, the win of the 100 pot is posted within two seconds.
        Loop.Tick(2);
        Assert.Equal(100, Posted("bot-1", "win"));
    }

    [Fact]
    public void ANewcomerTakesTheComputersPlaceAfterTheRound()
    {
        Sit();
        // A remote player joins mid-round and the seating takes them, but the round goes on with
        // the computer.
        Join("r1");
        Loop.Frame();
        Assert.Equal(Program.userId + ",r1,,,", PhotonNetwork.room.CustomProperties["SeatingArrangement"]);
        Assert.Equal(2, manager.roomUsers.Count);
        Assert.Contains(ai, manager.roomUsers);
        table.PackPhotonClick();
        Loop.Tick(6);
        // After the round the computer leaves, AIMode goes back to 0 and the newcomer takes the
        // first panel.
        Assert.False(manager.aI_Player.aiPlayerMode);
        Assert.Equal(0, PhotonNetwork.room.CustomProperties["AIMode"]);
        Assert.Equal(new[] { Program.userId, "r1" }, manager.roomUsers.Select(user => user.userId));
        Assert.Equal("R1", manager.user_Panels[0].userName);
        Loop.Tick(6);
        // Six seconds later the master sends event 6 with the Start mode for a new round.
        Assert.Equal(6, Sent(6).code);
        Assert.Equal(Table_Panel.gameMode.Start, table.currentMode);
    }
}
