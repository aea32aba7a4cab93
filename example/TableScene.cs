/*
 * Builds the table scene in code, giving each component its own new GameObject, in a fixed order.
 * Popups start hidden, and five seats each start with three disabled card images showing the back.
 * Every panel is wired into CardManager's fields. Card textures are 1x1 placeholders named by
 * CardName, so their names double as the printed card text. Build must run before anything reads
 * CardManager's fields, and Program.Login then fills the UserProfile it returns.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The table scene, as the engine's scene file would hold it: the game's objects in the scene's
/// order, wired to each other, with popups hidden and each seat's round visuals off. The art is
/// blank placeholder textures named after what they show.
/// </summary>
public class TableScene
{
    /// <summary>
    /// References kept for the caller; Program.Login writes to userProfile.
    /// </summary>
    public UserProfile userProfile;
    public CardManager cardManager;
    public PlayerCore playerCore;

    /// <summary>
    /// Each component gets a new GameObject named after it, so no two components share an object.
    /// </summary>
    static T Add<T>(string name) where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }

    /// <summary>
    /// Deactivated right after creation, so the popup stays hidden until something opens it.
    /// Program's Popup prints only active panels.
    /// </summary>
    static T Hidden<T>(string name) where T : Component, new()
    {
        T panel = Add<T>(name);
        panel.gameObject.SetActive(false);
        return panel;
    }

    static Texture Art(string name)
    {
        // A 1x1 texture whose only meaning is its name, which Program prints.
        return new Texture2D(1, 1) { name = name };
    }

    /// <summary>
    /// Every image starts with the given texture and disabled, so no card shows until the game
    /// enables it.
    /// </summary>
    static RawImage[] Images(int count, Texture texture)
    {
        var images = new RawImage[count];
        for (int i = 0; i < count; i++)
        {
            images[i] = Add<RawImage>("Card" + i);
            images[i].texture = texture;
            images[i].enabled = false;
        }
        return images;
    }

    /// <summary>Card 0 is the back; cards 1-52 are the faces, thirteen values to a suit.</summary>
    public static string CardName(int card)
    {
        // Valid input is 0 to 52. Card 1 gives index 0 and suit 0, so "As". Card 14 gives 13 % 13
        // = 0 and 13 / 13 = 1, so "Ah". Card 52 gives 51 % 13 = 12 and 51 / 13 = 3, so "Kc". Card
        // 53 would index past "shdc" and throw.
        return card == 0 ? "##" : new[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" }[(card - 1) % 13] + "shdc"[(card - 1) / 13];
    }

    public static TableScene Build()
    {
        var scene = new TableScene();
        // Index 0 is the back and index n is CardName(n), so cardTextures[card] gives a card's art
        // directly, as DistributeCards uses it.
        var cardTextures = new Texture[53];
        for (int i = 0; i < cardTextures.Length; i++)
        {
            cardTextures[i] = Art(CardName(i));
        }

        Add<SoundManager>("SoundManager");
        scene.userProfile = Add<UserProfile>("UserProfile");
        ThrowCard_Panel throwCard_Panel = Add<ThrowCard_Panel>("ThrowCard_Panel");
        // Four discard images, matching the four cards DistributeCards deals each player.
        throwCard_Panel.cardImage = Images(4, cardTextures[0]);
        Setting_Panel setting_Panel = Hidden<Setting_Panel>("Setting_Panel");
        BackTable_Panel backTable_Panel = Hidden<BackTable_Panel>("BackTable_Panel");
        UserDetails_Panel userDetails_Panel = Hidden<UserDetails_Panel>("UserDetails_Panel");
        NowWatching_Panel nowWatching_Panel = Hidden<NowWatching_Panel>("NowWatching_Panel");
        GameInfo_Panel gameInfo_Panel = Hidden<GameInfo_Panel>("GameInfo_Panel");
        // The scroll starts disabled, and GameInfo_Panel.EnableScrollRect turns it on; Program
        // prints this as scrolling on or off.
        gameInfo_Panel.scrollRect.enabled = false;
        SmallLoading_Panel smallLoading_Panel = Hidden<SmallLoading_Panel>("SmallLoading_Panel");
        smallLoading_Panel.loadingString = "Connecting";
        TableInfo_Panel tableInfo_Panel = Hidden<TableInfo_Panel>("TableInfo_Panel");
        ScreenShot_Panel screenShot_Panel = Hidden<ScreenShot_Panel>("ScreenShot_Panel");
        UtilityMessagePanel messagePanel = Hidden<UtilityMessagePanel>("MessagePanel");
        UtilityMessagePanel waitformomentPanel = Hidden<UtilityMessagePanel>("WaitForMomentPanel");
        UtilityMessagePanel enoughBalancePanel = Hidden<UtilityMessagePanel>("EnoughBalancePanel");

        var user_Panels = new User_Panel[5];
        for (int i = 0; i < user_Panels.Length; i++)
        {
            User_Panel seat = user_Panels[i] = Add<User_Panel>("User_Panel" + i);
            seat.threeCards = Images(3, cardTextures[0]);
            // The clip names carry the seat index, so each seat refers to its own throw and
            // coin-win clip.
            seat.animationClipNameforThrowCard = "ThrowCard" + i;
            seat.animationClipNameIfWinforTableCoin = "TableCoinWin" + i;
            // All round visuals start off: the seen mark, dObj, the crown, winner and its effects.
            // OpponentStopAnimation also runs here, as EndTurn runs it when a turn ends.
            seat.seenCardsObj.SetActive(false);
            seat.dObj.SetActive(false);
            seat.crownWinner.enabled = false;
            seat.winner.GetComponent<RawImage>().enabled = false;
            seat.winnerEffects.GetComponent<RawImage>().enabled = false;
            seat.OpponentStopAnimation();
        }
        throwCard_Panel.user_Panel = user_Panels[4];

        AI_Player aI_Player = Add<AI_Player>("AI_Player");
        // Matches the second account that Program.Main opens.
        aI_Player.user_Id = "bot-1";
        aI_Player.userName = "Computer";

        scene.playerCore = Add<PlayerCore>("PlayerCore");
        // TurnManager sits on the PlayerCore object and is stored in PlayerCore's turnManager
        // field, which PlayerCore uses for every turn change.
        scene.playerCore.turnManager = scene.playerCore.gameObject.AddComponent<TurnManager>();

        Table_Panel table_Panel = Add<Table_Panel>("Table_Panel");
        table_Panel.showTextures = new[] { Art("Side Show"), Art("Show") };
        table_Panel.blindTextures = new[] { Art("Blind"), Art("Chaal") };
        table_Panel.showImage.texture = table_Panel.showTextures[1];
        // BeginTurn later switches blindImage to blindTextures[1] once the turn's player has seen
        // their cards.
        table_Panel.blindImage.texture = table_Panel.blindTextures[0];

        // CardManager is created after every object it references exists, and all of its fields
        // are set before Build returns.
        CardManager cardManager = scene.cardManager = Add<CardManager>("CardManager");
        cardManager.cardTextures = cardTextures;
        cardManager.user_Panels = user_Panels;
        cardManager.table_Panel = table_Panel;
        cardManager.throwCard_Panel = throwCard_Panel;
        cardManager.setting_Panel = setting_Panel;
        cardManager.backTable_Panel = backTable_Panel;
        cardManager.userDetails_Panel = userDetails_Panel;
        cardManager.nowWatching_Panel = nowWatching_Panel;
        cardManager.gameInfo_Panel = gameInfo_Panel;
        cardManager.smallLoading_Panel = smallLoading_Panel;
        cardManager.tableInfo_Panel = tableInfo_Panel;
        cardManager.screenShot_Panel = screenShot_Panel;
        cardManager.messagePanel = messagePanel;
        cardManager.waitformomentPanel = waitformomentPanel;
        cardManager.enoughBalancePanel = enoughBalancePanel;
        cardManager.aI_Player = aI_Player;
        return scene;
    }
}
