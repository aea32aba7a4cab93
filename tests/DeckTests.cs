/*
 * Deals sixty rounds, with Random seeded by Table.Open, and checks that every one of the 52 cards
 * is dealt at least once.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Table;

public class DeckTests
{
    [Fact]
    public void RoundsDealEveryCardOfTheDeck()
    {
        Round("r1");
        var dealt = new HashSet<int>();
        for (int round = 0; round < 60; round++)
        {
            foreach (User_Panel user in manager.currentUsers)
            {
                dealt.UnionWith(user.userCardNo);
                // Clearing each hand lets StartGame deal fresh cards to it.
                user.userCardNo.Clear();
                user.userPoints.Clear();
            }
            manager.StartCoroutine("StartGame");
            Loop.Tick(5);
        }
        Assert.Equal(52, dealt.Count);
    }
}
