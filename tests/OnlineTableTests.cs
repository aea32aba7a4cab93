using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Table;

/// <summary>The online table, the room stand-in playing the remote players' clients.</summary>
public class OnlineTableTests
{
    [Fact]
    public void TheMasterStartsARound()
    {
        Round("r1");
        User_Panel r1 = Seat("r1");
        // Event 6 carries the countdown and the game mode, and the master sends Start.
        Assert.Equal(Table_Panel.gameMode.Start, (Table_Panel.gameMode)Sent(6).content[1]);
        Assert.Equal((User_Panel.statusClicked.IsBlind, User_Panel.statusClicked.IsBlind), (me.status, r1.status));
        // Event 0 carries one card array per player, in the order the players sit in the round.
        Assert.Equal(new[] { me.userCardNo, r1.userCardNo }, Sent(0).content.Select(cards => ((int[])cards).ToList()));
        Assert.Equal((4, 4, 100), (me.userCardNo.Count, r1.userCardNo.Count, table.totalTableMoney));
        // The dealer marker shows at the local seat, which also takes the first turn.
        Assert.True(me.dObj.activeSelf);
        Assert.False(r1.dObj.activeSelf);
        Assert.Equal(Index(me), PlayerCore.playerTurn);
        Assert.Equal("TurnOpen", table.userTurnAnimation.lastClip);
    }

    [Fact]
    public void AClientTakesTheMastersCountdownAndCards()
    {
        Open("r1,,,,", false, "r1");
        Assert.False(PhotonNetwork.isMasterClient);
        // As a client, the local player waits for the master's event 6 with a 10-second countdown
        // before starting a round.
        Send(6, "r1", 10f, Table_Panel.gameMode.Start, 1);
        Assert.True(table.newRound);
        Loop.Tick(12);
        // When the countdown ends, the client reports IsReady through event 7.
        Assert.Equal(User_Panel.statusClicked.IsReady, (User_Panel.statusClicked)Sent(7).content[1]);
        Send(7, "r1", "r1", User_Panel.statusClicked.IsReady);
        // The arrays follow the round's order, with r1 first here: r1's cards 1 to 4 give points 1
        // to 4, the local player receives 14 to 17, and event 1 then sets the turn to index 0.
        Send(0, "r1", new[] { 1, 2, 3, 4 }, new[] { 14, 15, 16, 17 });
        Send(1, "r1", 0);
        Loop.Tick(4);
        Assert.Equal(new[] { 14, 15, 16, 17 }, me.userCardNo);
        Assert.Equal(new[] { 1, 2, 3, 4 }, Seat("r1").userPoints);
        Assert.Equal((100, 0), (table.totalTableMoney, PlayerCore.playerTurn));
    }

    [Fact]
    public void ChaalPassesTheTurnAndARaiseDoublesTheStakes()
    {
        Round("r1");
        User_Panel r1 = Seat("r1");
        table.PlusBootClick();
        table.BlindClick();
        Loop.Frame();
        // The raised blind chaal costs 100, and the turn passes to r1 at index 1.
        Assert.Equal((1, 9850, 100), (PlayerCore.playerTurn, me.totalMoney, table.bootAmount));
        // r1's chaal with a second value of 1 raises again: the stake doubles to 200, and r1 pays
        // it on top of the 50 boot, 5000 - 250 = 4750.
        Send(2, "r1", 1, 1);
        Assert.Equal((200, 200, 4750), (table.bootAmount, me.bootAmount, r1.totalMoney));
        Assert.Equal(0, PlayerCore.playerTurn);
        // The service records the local player's raised chaal as a blind of 100.
        Assert.Equal(100, Posted(Program.loginId, "blind"));
    }

    [Fact]
    public void SeeingCardsIsSentToTheOthers()
    {
        Round("r1");
        manager.throwCard_Panel.Open();
        manager.throwCard_Panel.ThrowCard(3);
        // Event 5 carries the local seat index 0 and the discarded index 3; its third value is 0
        // here and 1 in the blind show below.
        Assert.Equal(new object[] { 0, 3, 0 }, Sent(5).content);
        Assert.Equal(ReceiverGroup.Others, RoomServer.sent.Last(e => e.code == 5).receivers);
        Assert.Equal((3, 100, User_Panel.statusClicked.ShowGame), (me.userCardNo.Count, me.bootAmount, me.status));
        // The same event from r1 gives r1 three cards, the seen state and the doubled stake.
        Send(5, "r1", 1, 0, 0);
        Assert.Equal((3, true, 100), (Seat("r1").userCardNo.Count, Seat("r1").isSeenCards, Seat("r1").bootAmount));
    }

    [Fact]
    public void ASeenShowGoesToTheBetterClass()
    {
        Round("r1");
        manager.throwCard_Panel.Open();
        manager.throwCard_Panel.ThrowCard(3);
        // A pair of 5s (5 and 18, with 9) faces Ace, King and Jack across suits, and the pair
        // ranks higher.
        Deal(me, 5, 18, 9);
        Deal(Seat("r1"), 1, 13, 24);
        table.ShowClick();
        Loop.Frame();
        Assert.Equal(new object[] { 0, 0 }, Sent(3).content);
        Loop.Tick(2);
        Assert.Equal("You has win the game !", table.winText.text);
        Assert.Equal(10000 - 50 - 100 + 180, me.totalMoney);
    }

    [Fact]
    public void ABlindShowOnEqualClassGoesToTheHigherCards()
    {
        Round("r1");
        // After card 14 is thrown, the local pair of 9s with a 2 (35, 48 and 2) meets r1's pair of
        // 5s with an Ace (5, 18 and 1); both are pairs, so the higher pair wins.
        Deal(me, 35, 48, 2, 14);
        Deal(Seat("r1"), 5, 18, 1, 27);
        table.ShowClick();
        manager.throwCard_Panel.ThrowCard(3);
        Assert.Equal(new object[] { 0, 3, 1 }, Sent(5).content);
        Loop.Tick(2);
        // The winner's points list the pair before the third card.
        Assert.Equal(new[] { 9, 9, 2 }, me.userPoints);
        Assert.Equal("You has win the game !", table.winText.text);
    }

    [Fact]
    public void AShowAmongThreeEqualClassesGoesToTheHighestCard()
    {
        Round("r1", "r2");
        // None of the three hands holds a pair, a run or one suit: the local player has King high
        // once 40 is thrown, r1 has Ace high (1, 18 and 29) and r2 has Queen high, and the Ace
        // counts highest.
        Deal(me, 13, 22, 30, 40);
        Deal(Seat("r1"), 1, 18, 29);
        Deal(Seat("r2"), 12, 21, 28);
        table.ShowClick();
        manager.throwCard_Panel.ThrowCard(3);
        Loop.Tick(2);
        Assert.Equal("R1 has win the game !", table.winText.text);
    }

    [Fact]
    public void TwoEqualBestHandsAmongThreeShareThePot()
    {
        Round("r1", "r2");
        // r1 (13, 22 and 30) and r2 (26, 35 and 43) both hold King, 9 and 4, which beats the local
        // Queen, 8 and 2 once card 40 is thrown.
        Deal(me, 12, 21, 28, 40);
        Deal(Seat("r1"), 13, 22, 30);
        Deal(Seat("r2"), 26, 35, 43);
        table.ShowClick();
        manager.throwCard_Panel.ThrowCard(3);
        Loop.Tick(4);
        Assert.Equal("Game is Draw", table.winText.text);
        // The pot of three 50 boots and the 100 show is 250; 90% of it is 225, and each tied
        // player gets half of that, truncated to 112.
        Assert.Equal((5000 - 50 + 112, 5000 - 50 + 112), (Seat("r1").totalMoney, Seat("r2").totalMoney));
    }

    [Fact]
    public void AShowAfterATiedSideShowEndsTheRound()
    {
        Round("r1", "r2");
        manager.throwCard_Panel.Open();
        manager.throwCard_Panel.ThrowCard(3);
        // The local run of 5, 6 and 7 across suits ties r2's 5, 6 and 7 (18, 6 and 46), while r1
        // holds 2, 9 and 4.
        Deal(me, 5, 19, 33);
        Deal(Seat("r1"), 2, 22, 30);
        Deal(Seat("r2"), 18, 6, 46);
        table.ShowClick();
        Loop.Frame();
        Loop.Frame();
        // With three players the show is a side show against r2; on the tie the local player, who
        // asked for it, is packed, and the turn goes to r1.
        Assert.Equal((User_Panel.statusClicked.Packed, 1), (me.status, PlayerCore.playerTurn));
        Send(2, "r1", 1, 0);
        Send(3, "r2", 2, 0);
        Loop.Tick(2);
        // r1 chaals, and then r2's show beats r1's high cards and wins the round.
        Assert.Equal("R2 has win the game !", table.winText.text);
    }

    [Fact]
    public void APlayerSeatedDuringTheCountdownSitsOutThatRound()
    {
        Open(",r1,,,", true, "r1");
        Loop.Tick(12);
        // r2 joins after the countdown has begun, so only r1 is readied and r2 sits out.
        Join("r2");
        Loop.Tick(6);
        Send(7, "r1", "r1", User_Panel.statusClicked.IsReady);
        Loop.Tick(4.5f);
        Assert.Equal(new[] { me, Seat("r1") }, manager.currentUsers);
        table.PackPhotonClick();
        Assert.Equal("R1 has win the game !", table.winText.text);
    }

    [Fact]
    public void AClientSeatedInMidRoundWaitsForTheNextRound()
    {
        Open("r1,r2,,,", false, "r1", "r2");
        // A chaal that arrives before any round has reached this client leaves it with no players
        // in play.
        Send(2, "r1", 0, 0);
        Assert.Empty(manager.currentUsers);
        // Only the next event 6 starts a round for this client.
        Send(6, "r1", 10f, Table_Panel.gameMode.Start, 2);
        Assert.True(table.newRound);
    }

    [Fact]
    public void ASideShowPacksTheWeakerHandAndTheTurnMovesOn()
    {
        Round("r1", "r2");
        manager.throwCard_Panel.Open();
        manager.throwCard_Panel.ThrowCard(3);
        Deal(me, 5, 18, 9);
        Deal(Seat("r2"), 1, 16, 30);
        // With three players the button reads Side Show; the local pair of 5s meets r2's Ace, 3
        // and 4 across suits.
        Assert.Equal("Side Show", table.showImage.texture.name);
        table.ShowClick();
        Loop.Frame();
        Loop.Frame();
        // The result goes out as event 8 with r2's seat index 2. r2 is packed, the turn goes to
        // r1, the round keeps running and the side show is posted at the seen stake of 100.
        Assert.Equal(new object[] { 2, 0 }, Sent(8).content);
        Assert.Equal(User_Panel.statusClicked.Packed, Seat("r2").status);
        Assert.Equal((1, 100), (PlayerCore.playerTurn, Posted(Program.loginId, "sideshow")));
        Assert.Equal(Table_Panel.gameMode.Running, table.currentMode);
    }

    [Fact]
    public void PackingBetweenTwoHandsTheOtherThePot()
    {
        Round("r1");
        table.PackPhotonClick();
        // The pack goes out as event 8 with the local seat index 0.
        Assert.Equal(new object[] { 0, 0 }, Sent(8).content);
        Assert.Equal("R1 has win the game !", table.winText.text);
        // r1 receives 90 of the 100 pot, while the service records a win of 100 for r1's login.
        Assert.Equal(5000 - 50 + 90, Seat("r1").totalMoney);
        Assert.Equal(100, Posted("login-r1", "win"));
    }

    [Fact]
    public void WhenTheOtherPlayerLeavesTheLastOneWins()
    {
        Round("r1");
        User_Panel r1 = Seat("r1");
        // When r1 leaves the room, its place in the seating property is freed and its panel
        // hidden; the last player left wins 90 of the 100 pot.
        RoomServer.Leave(Remote("r1"));
        Loop.Frame();
        Assert.Equal(Program.userId + ",,,,", PhotonNetwork.room.CustomProperties["SeatingArrangement"]);
        Assert.False(r1.gameObject.activeSelf);
        Assert.Equal(new[] { me }, manager.roomUsers);
        Assert.Equal(10000 - 50 + 90, me.totalMoney);
    }

    [Fact]
    public void TheTurnStaysWithItsPlayerWhenOthersLeave()
    {
        // r1 and r3 sit from the start, and r2 joins during the countdown and sits out, so the
        // round holds the local player, r1 and r3.
        Open(",,r1,r3,", true, "r1", "r3");
        Loop.Tick(12);
        Join("r2");
        Loop.Tick(6);
        Send(7, "r1", "r1", User_Panel.statusClicked.IsReady);
        Send(7, "r3", "r3", User_Panel.statusClicked.IsReady);
        Loop.Tick(5.5f);
        table.BlindClick();
        Loop.Frame();
        Send(2, "r1", 1, 0);
        RoomServer.Leave(Remote("r2"));
        Loop.Frame();
        // After the local blind and r1's chaal the turn is on r3, and it stays there when r2, who
        // is not playing, leaves and again when r1 leaves.
        Assert.Equal(Seat("r3"), manager.currentUsers[PlayerCore.playerTurn]);
        RoomServer.Leave(Remote("r1"));
        Loop.Frame();
        Assert.Equal(Seat("r3"), manager.currentUsers[PlayerCore.playerTurn]);
    }

    [Fact]
    public void TheCrownGoesToTheTopWinnerAlone()
    {
        Round("r1");
        // r1's won-lost property is set to 40 before the round ends.
        Remote("r1").CustomProperties["WinlostMoney"] = 40;
        table.PackPhotonClick();
        Loop.Tick(2);
        Assert.Equal("r1", PhotonNetwork.room.CustomProperties["CrownWin"]);
        Assert.True(Seat("r1").crownWinner.enabled);
        Assert.False(me.crownWinner.enabled);
    }

    [Fact]
    public void ATurnThatRunsOutPacksTheLocalPlayer()
    {
        Round("r1");
        Loop.Tick(9);
        // Nine seconds into the turn the local player is still blind; at ten the turn runs out,
        // TimeOut is set to 1 and the player is packed.
        Assert.Equal(User_Panel.statusClicked.IsBlind, me.status);
        Loop.Tick(1);
        Assert.Equal(1, PhotonNetwork.player.CustomProperties["TimeOut"]);
        Assert.Equal(User_Panel.statusClicked.Packed, me.status);
        Assert.Equal("R1 has win the game !", table.winText.text);
    }

    [Fact]
    public void TheRoundIdReachesTheOthers()
    {
        Open(",r1,,,", true, "r1");
        Loop.Tick(7);
        // The id is the unique code from the service, which begins with R, and event 12 sends it
        // to the others.
        Assert.StartsWith("R", manager.round_Id);
        Assert.Equal(new object[] { manager.round_Id }, Sent(12).content);
    }
}
