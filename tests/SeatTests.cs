/*
 * Checks a seat's hand ranking and high-card ordering on bare seats built with Deal, then money,
 * seating and the details panel on tables opened by Table.Open. CalculatePoints is expected to
 * return a class from 1 to 6 for the first three cards, and HighCard to reorder both the points
 * and the cards.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Table;

/// <summary>A player's seat: the hand's rules, money, joining and the player's details.</summary>
public class SeatTests
{
    /// <summary>
    /// Builds a bare seat outside any table, holding the given cards.
    /// </summary>
    static User_Panel Hand(params int[] cards)
    {
        User_Panel seat = new GameObject("seat").AddComponent<User_Panel>();
        Deal(seat, cards);
        return seat;
    }

    [Fact]
    public void HandClassesRankTheFirstThreeCards()
    {
        // Card values come from (card - 1) % 13 + 1. Cards 1, 14 and 27 are three Aces, class 6;
        // 12, 13 and 1 are Queen, King and Ace of one suit, class 5; a run across suits is class
        // 4; and King, Ace, 2 is not a run, so it falls to class 1.
        Assert.Equal(6, Hand(1, 14, 27).CalculatePoints());
        Assert.Equal(5, Hand(12, 13, 1).CalculatePoints());
        Assert.Equal(4, Hand(1, 15, 29).CalculatePoints());
        Assert.Equal(4, Hand(25, 13, 1).CalculatePoints());
        Assert.Equal(1, Hand(13, 1, 15).CalculatePoints());
        // Cards 2, 5 and 9 share a suit, class 3; 5, 18 and 9 make a pair of 5s, class 2; a fourth
        // card is ignored, so 2, 18, 35 and 48 rank as 2, 5 and 9 across suits, class 1, not as a
        // pair of 9s.
        Assert.Equal(3, Hand(2, 5, 9).CalculatePoints());
        Assert.Equal(2, Hand(5, 18, 9).CalculatePoints());
        Assert.Equal(1, Hand(2, 18, 35, 48).CalculatePoints());
    }

    [Fact]
    public void HighCardOrdersAcesHighAndPairsFirst()
    {
        // The values are 5, 1, 5 and 1; HighCard keeps three cards, the pair of 5s first and then
        // an Ace counted as 14, and drops the last card.
        User_Panel pair = Hand(5, 1, 18, 40);
        pair.HighCard();
        Assert.Equal(new[] { 5, 5, 14 }, pair.userPoints);
        Assert.Equal(new[] { 5, 18, 1 }, pair.userCardNo);
        // Queen, King and Ace across suits sort as 14, 13 and 12 and still rank as a run, class 4.
        User_Panel high = Hand(12, 26, 1);
        high.HighCard();
        Assert.Equal(new[] { 14, 13, 12 }, high.userPoints);
        Assert.Equal(4, high.CalculatePoints());
    }

    [Fact]
    public void MoneyMovesWithThePot()
    {
        Open();
        // A 50 boot out of 10000 leaves 9950, shown with a thousands separator, and puts 50 in the
        // pot.
        me.CollectBootMoney(50);
        Assert.Equal((9950, -50, 9950, "9,950", 50), (me.totalMoney, me.win_lostMoney, me.updatedRoundTotalMoney, me.moneyText.text, table.totalTableMoney));
        Assert.Equal(-50, PhotonNetwork.player.CustomProperties["WinlostMoney"]);
        // FinalTotalMoney adds 200 to the total, so the won-lost figure goes from -50 to 150.
        me.FinalTotalMoney(200);
        Assert.Equal((10150, 150), (me.totalMoney, me.win_lostMoney));
        Assert.Equal(150, PhotonNetwork.player.CustomProperties["WinlostMoney"]);
        // Another seat's boot grows the pot to 150 but leaves the local player's won-lost property
        // at 150.
        manager.aI_Player.ai_Panel.CollectBootMoney(100);
        Assert.Equal((150, 150), ((int)PhotonNetwork.player.CustomProperties["WinlostMoney"], table.totalTableMoney));
    }

    [Fact]
    public void ASeatFillsWhenAPlayerJoins()
    {
        Open(",r1,,,", true, "r1");
        Assert.Equal(("R1", "5,000", "You", "10,000"), (manager.user_Panels[0].userName, manager.user_Panels[0].moneyText.text, me.userName, me.moneyText.text));
        Loop.Tick(7);
        Join("r2");
        Loop.Frame();
        // r2, joining during a round, takes the next free seat and sits Packed.
        Assert.Equal(Program.userId + ",r1,r2,,", PhotonNetwork.room.CustomProperties["SeatingArrangement"]);
        Assert.Equal(new[] { Program.userId, "r1", "r2" }, manager.roomUsers.Select(user => user.userId));
        Assert.True(manager.user_Panels[1].gameObject.activeSelf);
        Assert.Equal(("R2", 5000, User_Panel.statusClicked.Packed), (manager.user_Panels[1].userNameTxt.text, manager.user_Panels[1].totalMoney, manager.user_Panels[1].status));
    }

    [Fact]
    public void DetailsShowTheSeatsPlayer()
    {
        Open();
        Loop.Tick(21);
        table.PackPhotonClick();
        me.ProfileClick();
        UserDetails_Panel details = manager.userDetails_Panel;
        Assert.True(details.gameObject.activeSelf);
        // Having packed, the local player has lost the 50 boot and won none of one hand; the
        // computer, paid 90 of the 100 pot, shows a win of 40.
        Assert.Equal(("You", "₹ 9,950", "LOSS : ₹ 50", "Hands Won : 0/1"), (details.userNameText.text, details.totalMoneyText.text, details.lostMoneyText.text, details.handsWonText.text));
        manager.aI_Player.ai_Panel.ProfileClick();
        Assert.Equal(("Computer", "WIN : ₹ 40", "Hands Won : 1/1"), (details.userNameText.text, details.lostMoneyText.text, details.handsWonText.text));
        Open(",r1,,,", true, "r1");
        // A remote seat's details read the won-lost property of its room player.
        Remote("r1").CustomProperties["WinlostMoney"] = 1500;
        Seat("r1").ProfileClick();
        details = manager.userDetails_Panel;
        Assert.Equal(("R1", "WIN : ₹ 1,500"), (details.userNameText.text, details.lostMoneyText.text));
    }
}
