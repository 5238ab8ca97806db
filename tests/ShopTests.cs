// The shop, currency, billing, sale packs, offer wall and video ads, reached from the gym.
// The store stand-in lists the game's packs; only a test's own call lets a purchase be paid.
using System.Linq;
using LanbeTia.Unity.Mmaf;
using Prime31;
using UnityEngine.UI;
using Xunit;

namespace Mmaf.Tests
{
    public class ShopTests
    {
        // 1250 soft and no hard currency; today's sponsor reward is claimed.
        private const string Save = "{\"user\":{\"id\":\"shop-user\",\"username\":\"Shopper\",\"active\":\"f1\",\"tutorial\":{\"persistence\":10,\"complete\":true},"
                                  + "\"sponsors\":{\"i\":\"sp1\",\"c\":{\"sp1\":1}}FIRST},"
                                  + "\"fighters\":[{\"f1\":{\"state\":{\"id\":\"f1\",\"u\":\"shop-user\",\"loc\":\"loc1\",\"di\":[2]},\"team\":{\"id\":\"tm1\"}}}]}";

        static ShopTests()
        {
            GoogleIAB.TestListProduct(new GoogleSkuInfo { productId = "cp1", title = "Buckz", price = "0.99", priceCurrencyCode = "GBP", priceAmountMicros = 990000 });
            GoogleIAB.TestListProduct(new GoogleSkuInfo { productId = "cp2", title = "Sale", price = "1.99", priceCurrencyCode = "GBP", priceAmountMicros = 1990000 });
        }

        /// <summary>Starts with the save (restart: the one the last run kept) and opens the shop's department.</summary>
        private static ShopHud ToShop(bool restart = false, string id = "dep1")
        {
            // With restart set, null goes to HubPath.ToGym, which starts without wiping
            // PlayerPrefs, so the last run's save and any seeded campaigns survive; otherwise the
            // FIRST marker is removed to leave a plain user object.
            ShopHud shop = HubPath.ToHotspot<ShopHud>(HubPath.ToGym(restart ? null : Save.Replace("FIRST", "")));
            // Closes the dialog that is open on arrival, so the department tiles take taps.
            HubPath.CloseDialog();
            // The true argument includes inactive tiles; First throws if no tile has the
            // department id.
            TabTile department = shop.GetComponentsInChildren<TabTile>(true).First(t => t.Item != null && t.Item.Id == id);
            department.OnTapEnd(HubPath.Tap(department));
            return shop;
        }

        private static ShopProductTile Tile(ShopHud shop, string product)
        {
            ShopProductTile tile = null;
            // The tile is assigned inside the predicate because the product tiles fill in over
            // frames; the loop stops on the first frame that shows it, or fails after the default
            // 30 seconds with the product's id.
            Assert.True(TestGame.RunUntil(() => (tile = shop.GetComponentsInChildren<ShopProductTile>(true).FirstOrDefault(t => t.Item != null && t.Item.Id == product)) != null), product + " is not shown");
            return tile;
        }

        private static void Buy(ShopHud shop, string product)
        {
            ShopProductTile tile = Tile(shop, product);
            // Tapping the tile selects it into the info panel, whose buy button then makes the
            // purchase.
            tile.OnTapEnd(HubPath.Tap(tile));
            BuyableInfoPanel info = shop.GetComponentInChildren<BuyableInfoPanel>();
            info.OnBtnBuy(HubPath.Tap(info));
        }

        private static void TapPack(CurrencyDialog dialog, string id)
        {
            CurrencyTile pack = null;
            Assert.True(TestGame.RunUntil(() => (pack = dialog.GetComponentsInChildren<CurrencyTile>(true).FirstOrDefault(t => t.Item != null && t.Item.Id == id)) != null), id + " is not shown");
            pack.OnTapEnd(HubPath.Tap(pack));
            // Half a second of game time lets the store flow behind the pack finish before the
            // caller checks the balances.
            TestGame.Wait(0.5);
        }

        [Fact]
        public void BuyingAnItemSpendsItsPriceAndGivesTheItem()
        {
            ShopHud shop = ToShop();

            Buy(shop, "brp5");

            // The save starts at 1250 soft, so 950 left means brp5 cost 300 at full price.
            Assert.Equal(950, GameState.User.Soft.Current);
            Assert.True(GameState.Fighter.Equipment.Has("eqp5"));
            Assert.Null(Dialogger.Instance.ActiveDialog);
            var bar = shop.GetComponentInChildren<TopBar>();
            Taps.Tap(Taps.Button(bar, "Bar/BtnBack"), bar.OnBtnBack);
            TestGame.Screen<GymHud>();
            Assert.Equal("eqp5", GameState.Fighter.Customisation.GetCurrentItem(EquipmentLayer.Hands).Id);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void ARunningDiscountTheGameKeptTakesItsShareOffThePriceAndAnEndedOneNothing()
        {
            // The store's discounts as the game keeps them: half off sub-department sd1 (which
            // holds brp5) running till tomorrow, and a fifth off it that ended yesterday.
            TestGame.Start(save: Save.Replace("FIRST", ""));
            // The end dates are written with DateTime's default culture formatting, one day ahead
            // and one day behind the clock at test time.
            UnityEngine.PlayerPrefs.SetString("campaigns", "[{\"type\":5,\"value\":\"sd1\",\"end\":\"" + System.DateTime.Now.AddDays(1) + "\",\"percent\":0.5},"
                                                         + "{\"type\":5,\"value\":\"sd1\",\"end\":\"" + System.DateTime.Now.AddDays(-1) + "\",\"percent\":0.2}]");
            // Flushed before the restart, so the newly started game reads the campaigns from
            // PlayerPrefs.
            UnityEngine.PlayerPrefs.Save();
            ShopHud shop = ToShop(restart: true);

            Buy(shop, "brp5");

            // 1250 - 1100 = 150, which is half of 300: only the running 0.5 discount applied, and
            // the ended 0.2 one took nothing off.
            Assert.Equal(1100, GameState.User.Soft.Current);
            Assert.True(GameState.Fighter.Equipment.Has("eqp5"));
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void ShortOfFundsThePlayerIsSentToBuyCurrencyWhichComesOnlyOncePaidAndBuysABundleAtItsPriceWhichTheNextStartFindsOwned()
        {
            ShopHud shop = ToShop();

            // brp6 costs more than the 1250 soft held, so nothing is given and a confirm dialog
            // opens instead.
            Buy(shop, "brp6");
            Assert.False(GameState.Fighter.Equipment.Has("eqp6"));
            var poor = Assert.IsType<DialogConfirm>(Dialogger.Instance.ActiveDialog);
            poor.OnBtnPrimary(HubPath.Tap(poor));
            // Taking the confirm first offers the sale pack; once it is closed, the currency
            // dialog beneath it is active.
            Assert.True(TestGame.RunUntil(() => Dialogger.Instance.ActiveDialog is SalePackDialog), "the sale pack was not offered");
            HubPath.CloseDialog();
            var currency = Assert.IsType<CurrencyDialog>(Dialogger.Instance.ActiveDialog);

            TapPack(currency, "cp1");
            Assert.Equal(0, GameState.User.Hard.Current);

            // Lets the next cp1 purchase succeed, which pays out 10 hard.
            GoogleIAB.TestSetPurchase("cp1", "GPA.1234-5678-9012-34567", "signature");
            TapPack(currency, "cp1");
            Assert.Equal(10, GameState.User.Hard.Current);
            Assert.True(GameState.User.FirstTime.Has(FirstTime.IapBought));

            // Back in the shop, the bundle brb1 costs its 10 hard.
            HubPath.CloseDialog();
            Buy(shop, "brb1");
            // The 10 hard just bought is spent entirely, 10 - 10 = 0.
            Assert.Equal(0, GameState.User.Hard.Current);
            Assert.Null(Dialogger.Instance.ActiveDialog);
            TestGame.Wait(1);
            Assert.Equal("", TestGame.Exceptions);

            // After a restart the bundle's variation is owned, not missing, and the shop's owned
            // department shows it owned.
            shop = ToShop(restart: true, id: "dep3");
            Assert.True(GameState.Fighter.Equipment.Has("eqbp1"));
            Assert.False(GameState.Fighter.Equipment.SerialiseState().Contains("m"));
            // ImgOwned is active only on tiles the shop marks as owned.
            Assert.True(Tile(shop, "brb1").transform.FindComponent<Image>("ImgOwned").gameObject.activeSelf);
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void ASalePackIsGivenOnlyWhenPaidAndThenNoLongerOffered()
        {
            GymHud gym = HubPath.ToGym(Save.Replace("FIRST", ""));
            SalePackTile tile = gym.GetComponentInChildren<SalePackTile>();
            Assert.Equal("cp2", tile.Item.Id);
            tile.OnTapEnd(HubPath.Tap(tile));
            var sale = Assert.IsType<SalePackDialog>(Dialogger.Instance.ActiveDialog);

            // Unpaid, the purchase gives nothing and the sale dialog stays open.
            sale.OnBtnPrimary(HubPath.Tap(sale));
            TestGame.Wait(0.5);
            Assert.Same(sale, Dialogger.Instance.ActiveDialog);
            Assert.Equal(0, GameState.User.Hard.Current);

            GoogleIAB.TestSetPurchase("cp2", "GPA.2234-5678-9012-34567", "signature");
            sale.OnBtnPrimary(HubPath.Tap(sale));
            TestGame.Wait(1);

            // The paid cp2 gives 20 hard and 500 soft (1750 - 1250).
            Assert.Equal(20, GameState.User.Hard.Current);
            Assert.Equal(1750, GameState.User.Soft.Current);
            // Once bought, cp2 is no longer among the offered sale packs.
            Assert.Empty(Data.Instance.Stock.GetSalePacks(true));
            Assert.Equal("", TestGame.Exceptions);
        }

        [Fact]
        public void FreeCurrencyFindsNoVideoAndNoOfferWall()
        {
            // Asked for a review once, the player is offered the free hard currency pack.
            GymHud gym = HubPath.ToGym(Save.Replace("FIRST", ",\"first\":{\"review\":true}"));
            TopBar bar = gym.GetComponentInChildren<TopBar>();
            bar.OnBtnEnergy(HubPath.Tap(bar));
            var currency = Assert.IsType<CurrencyDialog>(Dialogger.Instance.ActiveDialog);

            EnergyPanel energy = currency.GetComponentInChildren<EnergyPanel>();
            // With no video available, another dialog replaces the currency dialog and energy
            // stays at 10.
            energy.OnBtnFreeEnergy(HubPath.Tap(energy));
            Assert.NotSame(currency, Dialogger.Instance.ActiveDialog);
            HubPath.CloseDialog();
            Assert.Equal(10, GameState.Fighter.Energy.Current);

            TabTile hard = currency.GetComponentsInChildren<TabTile>(true).First(t => t.Item != null && t.Item.Id == "hard");
            hard.OnTapEnd(HubPath.Tap(hard));
            // cp3 is the free hard pack; with no offer wall, a dialog opens instead and no hard
            // currency is given, as the later check of 0 shows.
            TapPack(currency, "cp3");
            Assert.NotSame(currency, Dialogger.Instance.ActiveDialog);
            HubPath.CloseDialog();

            // The Real tab leads with the sale bundle that is not bought yet.
            TabTile real = currency.GetComponentsInChildren<TabTile>(true).First(t => t.Item != null && t.Item.Id == "real");
            real.OnTapEnd(HubPath.Tap(real));
            // Polled because the tab's tiles fill in over frames after the tap.
            Assert.True(TestGame.RunUntil(() => currency.GetComponentsInChildren<CurrencyTile>(true).Any(t => t.Item != null && t.Item.Id == "cp2")), "cp2 is not shown");

            Assert.Equal(0, GameState.User.Hard.Current);
            Assert.Equal("", TestGame.Exceptions);
        }
    }
}
