/*
 * Drives the table scene's button handlers and reads the resulting panel state back through
 * manager, with each test first building the scene through Open. Where a handler acts after a
 * delay, the test advances simulated time with Loop.Tick or Loop.Frame between the call and its
 * assertion, so it sees the state both before and after. One test reopens the scene with different
 * arguments partway through.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Table;

/// <summary>The table's buttons and panels, through Table_Panel's handlers on the built scene.</summary>
public class TablePanelsTests
{
    [Fact]
    public void TableInfoShowsTheTableRules()
    {
        Open();
        table.TableInfoClick();
        TableInfo_Panel info = manager.tableInfo_Panel;
        Assert.True(info.gameObject.activeSelf);
        // Both sides are arrays in the same order, so one Equal compares all five texts and a
        // mismatch shows every field together.
        Assert.Equal(new[] { "₹ 50", "2", "₹ 200", "₹ 4,250", "Winner has to pay 10% Commision !" },
            new[] { info.bootValueText.text, info.maxBlindText.text, info.chaalLimitText.text, info.potLimitText.text, info.commissionText.text });
    }

    [Fact]
    public void GameInfoOpensAndScrollsASecondLater()
    {
        Open();
        table.GameInfoClick();
        Assert.True(manager.gameInfo_Panel.gameObject.activeSelf);
        // Scrolling is still off right after opening and turns on only after one simulated second.
        Assert.False(manager.gameInfo_Panel.scrollRect.enabled);
        Loop.Tick(1);
        Assert.True(manager.gameInfo_Panel.scrollRect.enabled);
    }

    [Fact]
    public void SettingsOpen()
    {
        Open();
        table.SettingClick();
        Assert.True(manager.setting_Panel.gameObject.activeSelf);
    }

    [Fact]
    public void BackOffersSwitchTableOnlyInAVisibleOnlineRoom()
    {
        Open();
        table.BackClick();
        Assert.True(manager.backTable_Panel.gameObject.activeSelf);
        Assert.False(manager.backTable_Panel.switchTableBT.interactable);
        // Reopening with room r1 gives a room whose IsVisible can be cleared below, and clearing
        // it turns the switch button back off.
        Open(",r1,,,", true, "r1");
        table.BackClick();
        Assert.True(manager.backTable_Panel.switchTableBT.interactable);
        PhotonNetwork.room.IsVisible = false;
        table.BackClick();
        Assert.False(manager.backTable_Panel.switchTableBT.interactable);
    }

    [Fact]
    public void CameraShowsTheScreenshotASecondLater()
    {
        Open();
        table.CameraClick();
        // The screenshot panel stays hidden until the delay passes, and the captured texture is
        // then 1280 by 720.
        Assert.False(manager.screenShot_Panel.gameObject.activeSelf);
        Loop.Tick(1);
        Assert.True(manager.screenShot_Panel.gameObject.activeSelf);
        Assert.Equal((1280, 720), (manager.screenShot_Panel.screenshot.texture.width, manager.screenShot_Panel.screenshot.texture.height));
    }

    [Fact]
    public void InviteSharesTheTableId()
    {
        Open();
        table.InviteFriendsClick();
        Assert.Contains("Invite Room Name : " + Program.tableId, SPShareUtility.lastMessage);
    }

    [Fact]
    public void MessagePanelButtons()
    {
        Open();
        UtilityMessagePanel message = manager.messagePanel;
        message.OpenAlert("Connection", "Lost the room");
        Assert.True(message.gameObject.activeSelf);
        Assert.Equal(("Connection", "Lost the room"), (message.titleText.text, message.messageText.text));
        message.CloseClick();
        Assert.False(message.gameObject.activeSelf);
        // After closing, the same panel's exit, leave and home handlers are checked in turn, and
        // each one reads a different global effect: the quit flag, room membership, the loaded
        // scene and the LeaveRoom pref.
        message.ExitClick();
        Assert.True(Loop.quit);
        message.LeaveRoomClick();
        Assert.False(PhotonNetwork.inRoom);
        message.HomeClick();
        Assert.Equal("Login", SceneManager.loadedScene);
        Assert.Equal(1, PlayerPrefs.GetInt("LeaveRoom"));
    }

    [Fact]
    public void LoadingDotsCycle()
    {
        Open();
        manager.smallLoading_Panel.Open();
        var texts = new string[5];
        for (int i = 0; i < texts.Length; i++)
        {
            // The first tick is 0.1 seconds shorter, so the five samples fall at the times listed
            // in the comment below.
            Loop.Tick(0.4f - (i == 0 ? 0.1f : 0f));
            texts[i] = manager.smallLoading_Panel.loadingText.text;
        }
        // at 0.4, 0.8, 1.2, 1.6 and 2.0 seconds: 1.2, 2.4, 3.6, 4.8 % 4 and 6 % 4 dots
        Assert.Equal(new[] { "Connecting .", "Connecting ..", "Connecting ...", "Connecting ", "Connecting .." }, texts);
    }

    [Fact]
    public void GetMoneyRefreshesTheBalance()
    {
        TableScene scene = Open();
        WebService.balances[Program.loginId] = 7500;
        manager.GetMoney();
        // Loop.Frame lets the balance request finish before the total is read.
        Loop.Frame();
        Assert.Equal(7500, scene.userProfile.totalMoney);
        // With an ID that has no balance entry, the total keeps its previous 7500.
        scene.userProfile.loginUserID = "unknown";
        manager.GetMoney();
        Loop.Frame();
        Assert.Equal(7500, scene.userProfile.totalMoney);
    }
}
