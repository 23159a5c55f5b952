using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

// The shop, the rewards, the inventory and the wool: from the start's taps and through the game's
// own classes, against a server stand-in of each test's own.
public class ShopTests : OwnServerTests
{
    private static GameServer Begin(string name)
    {
        GameServer server = new GameServer();
        Environment.SetEnvironmentVariable(Program.DirectorySetting, server.DirectoryUrl);
        Program.Begin(GameRun.NewFolder("shop-tests", name));
        return server;
    }

    // The front end is up, logged in and synced.
    private static void BootToMenus()
    {
        Program.Step("seconds:5");
        RunUntil(() => OnlineAccountMan.IsLoggedIn() && !ServerMan.instance.IsSyncingServerData() && !MenuScene.IsAPopupActive());
    }

    // Frames until the condition holds, for at most ten seconds of wall clock: the server's
    // replies take real time.
    private static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Program.RunFrames(1);
            Thread.Sleep(10);
        }
    }

    private static bool RequestsDone()
    {
        return ServerMan.instance.IsRequestQueueEmpty() && BestHTTP.HTTPManager.NumActiveRequests == 0;
    }

    private static string PopupBody()
    {
        GameObject body = GameObject.Find("GenericPopup(Clone)/Body");
        return body != null ? body.GetComponent<UILabel>().text : null;
    }

    // The shown label of that name under the open menu.
    private static string Shown(string label)
    {
        GameObject go = GameObject.Find(label + "(Clone)");
        return go != null ? go.GetComponent<UILabel>().text : null;
    }

    [Fact]
    public void TheShopListsTheStoresWoolAndAPurchaseGrantsNothingUnlessTheServerTakesIt()
    {
        using (Begin("shop"))
        {
            BootToMenus();
            Program.Step("tap:OptionsButton");
            Assert.False(GameObject.Find("OtherGamesButton").GetComponent<UIButton>().isEnabled);

            Program.Step("tap:ShopButton");
            Program.Step("frames:2");
            Transform grid = GameObject.Find("ShopScreen(Clone)/ScrollPanel/Grid").transform;
            Assert.Equal(new[] { "BagOfWool(Clone)", "SackOfWool(Clone)", "BaleOfWool(Clone)" },
                         new[] { grid.GetChild(0).name, grid.GetChild(1).name, grid.GetChild(2).name });
            Assert.Equal("fm_bagowool1", Shown("Title"));
            Assert.Equal("£0.99", Shown("Price"));
            Assert.Equal(1.5f, grid.GetChild(0).localScale.x);
            Assert.Equal(1f, grid.GetChild(1).localScale.x);

            // The store declines the payment: the purchase-failed popup, no wool.
            Program.Step("tap:BagOfWool(Clone)");
            RunUntil(() => PopupBody() != null);
            Assert.Equal("FE.Popup.PurchaseFailed.PurchaseError", PopupBody());
            Assert.Null(GameObject.Find("ConnectingToServerPopUp(Clone)"));
            Assert.Equal(0, VirtualCurrencyMan.Instance.GetBalance());
            Program.Step("tap:OkayButton");

            // Paid (the test's own say): the purchase is consumed and its token sent to the
            // server, which refuses the receipt as a bad request.
            GoogleIAB.AnswerPaidForTests(true);
            try
            {
                Program.Step("tap:BagOfWool(Clone)");
                RunUntil(() => PopupBody() != null);
            }
            finally
            {
                GoogleIAB.AnswerPaidForTests(false);
            }
            Assert.Equal(OnlineDefs.RequestStatus.BadRequest, IAPMan.Instance.GetPurchaseResultCode());
            Assert.Equal("FE.Popup.PurchaseFailed.BadRequest", PopupBody());
            RunUntil(RequestsDone);
            ServerMan.instance.GetBalance(null);
            RunUntil(RequestsDone);
            Assert.Equal(0, VirtualCurrencyMan.Instance.GetBalance());

            // Paid for, but the game closed before it consumed the purchase: the next start's
            // store query finds it, consumes it and sends it to the server.
            GoogleIAB.AnswerPaidForTests(true);
            bool started = IAPMan.Instance.PurchaseProduct("fm_sackowool1");
            GoogleIAB.AnswerPaidForTests(false);
            Assert.True(started);
            Program.Begin(Path.Combine(GameRun.Data, "shop-tests", "shop"));
            RunUntil(() => IAPMan.Instance.GetPurchaseResultCode() != 0);
            Assert.Equal(OnlineDefs.RequestStatus.BadRequest, IAPMan.Instance.GetPurchaseResultCode());
        }
    }

    [Fact]
    public void AFailedStoreQueryIsAskedAgain30sLaterAndWithTheStoreGoneTheShopButtonSaysSo()
    {
        using (Begin("store"))
        {
            // A start with the store up puts its wool in the shop's list.
            BootToMenus();
            RunUntil(() => IAPMan.Instance.IsProductValid("fm_bagowool1"));
        }
        GoogleIAB.State = "down";
        try
        {
            using (Begin("store-down"))
            {
                BootToMenus();
                Assert.False(IAPMan.Instance.IsProductValid("fm_bagowool1"));
                // The list kept from the first start shows, its prices still to come.
                Program.Step("tap:ShopButton");
                Program.Step("frames:2");
                Assert.Equal("", Shown("Price"));
                GoogleIAB.State = "up";
                Program.Step("seconds:30");
                Assert.True(IAPMan.Instance.IsProductValid("fm_bagowool1"));
                Assert.Equal("£0.99", Shown("Price"));
                Program.Step("tap:PlayButton");

                GoogleIAB.State = "none";
                Program.Step("frames:2");
                Program.Step("tap:ShopButton");
                Assert.Equal("FE.Android.IAPDisabled", PopupBody());
                Assert.Null(GameObject.Find("ShopScreen(Clone)"));
            }
        }
        finally
        {
            GoogleIAB.State = "up";
        }
    }

    [Fact]
    public void APanelShortOfWoolSpendsNothingAndOffersTheShopWithTheWoolLastShown()
    {
        using (Begin("panels"))
        {
            BootToMenus();
            EventMan.OnRatedTheApp();
            Program.Step("tap:ShopButton");
            RunUntil(() => RequestsDone() && GameObject.Find("ShopScreen(Clone)/Wool/Amount").GetComponent<UILabel>().text == "300");
            MenuScene scene = MenuScene.Instance;

            // Unlocking the first boss takes 200 of the 300 and unlocks it, not a hint used; the
            // panel closes.
            Assert.False(PlayerProgressMan.Instance.GetLevelData(9).HasLevelBeenUnlocked());
            int first = scene.CreateGenericPopup("", "", GenericPopupScript.PopupStyle.Okay);
            UnlockLevelPanel unlock = scene.GetPopupObject(first).AddComponent<UnlockLevelPanel>();
            unlock.SetLevel(9);
            unlock.OnAccept();
            Assert.Equal(100, VirtualCurrencyMan.Instance.GetBalance());
            Assert.True(PlayerProgressMan.Instance.GetLevelData(9).HasLevelBeenUnlocked());
            Assert.Equal(0, SaveData.GetInt("kTotalHintsUsed"));
            Assert.Null(scene.GetPopupObject(first));

            // Again, short of wool: nothing spent, the prompt to buy more, showing the wool last
            // shown, which holds still behind it.
            int second = scene.CreateGenericPopup("", "", GenericPopupScript.PopupStyle.Okay);
            unlock = scene.GetPopupObject(second).AddComponent<UnlockLevelPanel>();
            unlock.SetLevel(3);
            unlock.OnAccept();
            Program.Step("seconds:3");
            Assert.Equal(100, VirtualCurrencyMan.Instance.GetBalance());
            Assert.Null(scene.GetPopupObject(second));
            Assert.Equal("300", GameObject.Find("NotEnoughWoolPanel(Clone)/Wool/Amount").GetComponent<UILabel>().text);
            Assert.Equal("300", GameObject.Find("ShopScreen(Clone)/Wool/Amount").GetComponent<UILabel>().text);

            // A hint with no level given is not bought, whatever the wool.
            BuyHintsPanel hints = scene.GetPopupObject(scene.CreateGenericPopup("", "", GenericPopupScript.PopupStyle.Okay)).AddComponent<BuyHintsPanel>();
            hints.OnAccept();
            Assert.Equal(100, VirtualCurrencyMan.Instance.GetBalance());
            Assert.Equal(0, SaveData.GetInt("HintsActive"));

            // Once the hint's panel has gone, the prompt's way to the shop closes it; the wool then
            // rolls down to the balance.
            Program.Step("frames:1");
            Program.Step("tap:BuyWoolButton");
            Program.Step("seconds:5");
            Assert.False(MenuScene.IsAPopupActive());
            Assert.Equal("100", GameObject.Find("ShopScreen(Clone)/Wool/Amount").GetComponent<UILabel>().text);

            // The panels as the start's open: gives them their level: the unlock is short of wool,
            // and a hint for level 0 takes the last 100 and starts the level's scene.
            Program.Step("open:Popups/UnlockLevelPanel:3");
            Program.Step("tap:AcceptButton");
            Assert.NotNull(GameObject.Find("NotEnoughWoolPanel(Clone)"));
            Program.Step("tap:CloseButton");
            Program.Step("open:Popups/BuyHintsPanel:0");
            Program.Step("tap:AcceptButton");
            Program.Step("frames:1");
            Assert.Equal(0, VirtualCurrencyMan.Instance.GetBalance());
            Assert.Equal("Level01", Application.loadedLevelName);
        }
    }

    [Fact]
    public void TheRewardsWaitForQueuedRequestsThenSellStylesForTheWoolHeldAndKeepThePick()
    {
        using (GameServer server = Begin("rewards"))
        {
            BootToMenus();
            // Rated while the server is down: 300 wool at once, the reward request queued.
            RunUntil(RequestsDone);
            server.Down = true;
            FrontendMan.Instance.OnClickedRateApp();
            Stopwatch clock = Stopwatch.StartNew();
            RunUntil(() => clock.ElapsedMilliseconds > 1000);
            Assert.Equal(300, VirtualCurrencyMan.Instance.GetBalance());
            Assert.Equal(1, ServerMan.instance.GetNumRequestsInQueue(OnlineDefs.RequestType.Rewards));
            server.Down = false;
            Program.Step("tap:RewardsButton");
            Program.Step("frames:1");
            Assert.NotNull(GameObject.Find("ConnectingToServerPopUp(Clone)"));
            RunUntil(() => GameObject.Find("ConnectingToServerPopUp(Clone)") == null);
            Assert.True(ServerMan.instance.IsRequestQueueEmpty());
            Assert.Equal(18, GameObject.Find("RewardsScreen(Clone)/ScrollPanel/Grid").transform.childCount);
            Assert.Equal("FEText.SheepStyleDefaultName", Shown("Title"));

            // The second style, 250: bought, then picked.
            Program.Step("swipe:SheepStylePrefab(Clone):-300,0");
            Program.Step("frames:2");
            Assert.Equal("250", Shown("Price"));
            Program.Step("swipe:SheepStylePrefab(Clone):300,0");
            Program.Step("frames:2");
            Assert.Null(Shown("Price"));
            Program.Step("swipe:SheepStylePrefab(Clone):-300,0");
            Program.Step("frames:2");
            Program.Step("tap:SheepStylePrefab(Clone)");
            Program.Step("tap:YesButton");
            RunUntil(() => ShopData.GetShopItem("sheepstyleblacksheep").HasBeenBought() && RequestsDone());
            Assert.Equal(50, VirtualCurrencyMan.Instance.GetBalance());
            Program.Step("tap:SheepStylePrefab(Clone)");

            // The third, 500, is more than the wool held: the server says so, nothing changes.
            Program.Step("swipe:SheepStylePrefab(Clone):-300,0");
            Program.Step("frames:2");
            Program.Step("tap:SheepStylePrefab(Clone)");
            Program.Step("tap:YesButton");
            RunUntil(() => PopupBody() != null);
            Assert.Equal("FE.Popup.PurchaseFailed.INSUFFICIENT_FUNDS", PopupBody());
            Assert.False(ShopData.GetShopItem("sheepstyleblackwhite").HasBeenBought());
            Assert.Equal(50, VirtualCurrencyMan.Instance.GetBalance());

            // Closed, the pick is kept here and on the server: a new install gets it back.
            Program.Step("tap:OkayButton");
            Program.Step("tap:PlayButton");
            Assert.Equal("CH_Sheep_003", SaveData.GetString("ActiveSheepTexture"));
            RunUntil(RequestsDone);
            Program.Begin(GameRun.NewFolder("shop-tests", "rewards-again"));
            RunUntil(() => OnlineAccountMan.IsLoggedIn() && RequestsDone() && SaveData.GetString("ActiveSheepTexture") == "CH_Sheep_003");
            Assert.Equal("CH_Sheep_003", SaveData.GetString("ActiveSheepTexture"));
        }
    }

    [Fact]
    public void TheInventoryFromTheServerBecomesCountsAndUnlocksAndDropsStylesNoLongerHeld()
    {
        using (Begin("inventory"))
        {
            BootToMenus();
            // Wool won as levels are: 50 a star, 100 a golden fleece; 2000 in all.
            for (int level = 0; level < 8; level++)
                ServerMan.instance.SubmitProgress(level, 1000, true, true, true, true, 10f, 10, false, null);
            RunUntil(RequestsDone);
            foreach (string item in new[] { "skip_level_1", "skip_level_1", "unlock_boss_1", "sheepstyleblacksheep" })
            {
                ServerMan.instance.MakeSoftPurchase(item, 0f, null);
                RunUntil(RequestsDone);
            }
            ShopData.GetShopItem("sheepstylepink").SetBought(true);
            int updates = 0;
            Action counted = () => updates++;
            EventMan.m_InventoryUpdatedEvent += counted;
            try
            {
                ServerMan.instance.GetInventory(null);
                RunUntil(() => updates > 0);
            }
            finally
            {
                EventMan.m_InventoryUpdatedEvent -= counted;
            }

            InventoryMan inventory = InventoryMan.instance;
            Assert.True(inventory.SyncedWithServer);
            Assert.Equal(2, inventory.Skips);
            Assert.Equal(1, inventory.Unlocks);
            Assert.Equal(0, inventory.Hints);
            Assert.Equal(2, inventory.CountItem("skip_level_1"));
            Assert.True(ShopData.GetShopItem("sheepstyleblacksheep").HasBeenBought());
            Assert.False(ShopData.GetShopItem("sheepstylepink").HasBeenBought());

            // Used and added here until the server's next word.
            Assert.True(inventory.ConsumeItem("unlock_boss_1"));
            Assert.False(inventory.ConsumeItem("unlock_boss_1"));
            Assert.Equal(0, inventory.Unlocks);
            inventory.AddItem("normal_hint");
            Assert.Equal(1, inventory.Hints);

            // A style in use that is no longer held goes back to the plain sheep; a held one stays.
            SaveData.SetString("ActiveSheepTexture", "CH_Sheep_003", false);
            EventMan.OnSaveDataUpdated();
            Assert.Equal("CH_Sheep_003", SaveData.GetString("ActiveSheepTexture"));
            SaveData.SetString("ActiveSheepTexture", "CH_Sheep_014", false);
            EventMan.OnSaveDataUpdated();
            Assert.Equal("CH_Sheep_001", SaveData.GetString("ActiveSheepTexture"));
        }
    }

    [Fact]
    public void PriceTiersComeFromTheConfigAndTheBalanceFromTheServersReply()
    {
        using (Begin("balance"))
        {
            Assert.Equal(0, InventoryMan.instance.MaxSkips);
            BootToMenus();
            Assert.Equal(3, InventoryMan.instance.MaxSkips);
            Assert.Equal(2, InventoryMan.instance.MaxBosses);
            Assert.Equal("250", ShopData.GetShopItem("sheepstyleblacksheep").ItemDisplayCost);

            int updates = 0;
            Action counted = () => updates++;
            EventMan.m_BalanceUpdatedEvent += counted;
            try
            {
                EventMan.OnRatedTheApp();
                RunUntil(() => updates > 0 && RequestsDone());
                Assert.Equal(300, VirtualCurrencyMan.Instance.GetBalance());
                // The wool as a number with a fraction, or as text, is cut to whole wool.
                VirtualCurrencyMan.Instance.OnBalanceReceived(JsonMapper.ToObject("{\"currencies\":{\"wool\":12.7}}"));
                Assert.Equal(12, VirtualCurrencyMan.Instance.GetBalance());
                VirtualCurrencyMan.Instance.OnBalanceReceived(JsonMapper.ToObject("{\"currencies\":{\"wool\":\"40.5\"}}"));
                Assert.Equal(40, VirtualCurrencyMan.Instance.GetBalance());
            }
            finally
            {
                EventMan.m_BalanceUpdatedEvent -= counted;
            }
            Assert.True(updates >= 3);
        }
    }
}
