/*
 * Exercises the shop panel from start-up to purchase. The shared `OpenShop` helper boots from
 * Splash to Title, fetches the start data and opens the panel, and each test then clicks items and
 * checks the saved jewel count, the owned item ids and the messages shown. Purchase outcome hangs
 * on the static `AndroidInAppPurchaseManager.Paid` flag: with it unset a purchase shows the
 * payment error, with it set the purchase goes through. The restore tests act on what the store
 * account already holds, which one test seeds through the helper's callback before anything loads.
 */
using System.Linq;
using LanmeTia;
using LanmeTia.Billing;
using LanmeTia.Networking;
using NovelData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static Tests.Game;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>Starts up to the title (bonus taken), gets api_start and opens the shop as a title button does.</summary>
        static Game OpenShop(System.Action beforeStart = null)
        {
            var game = new Game();
            // The callback runs after the Game exists but before the bonus and the Splash load, so
            // anything it puts in the store is there before start-up.
            if (beforeStart != null) beforeStart();
            // With the daily bonus already taken, Splash goes on to Title without the roulette
            // panel, as the first-run start-up test shows.
            SaveManager.Instance.GainDailyBonusInLife(10);
            game.Load("Splash");
            // The billing item list is awaited too, because the shop builds its product lists from
            // it.
            Assert.True(game.Until(() => Engine.LoadedSceneName == "Title" && LanmeTiaBilling.Instance.AvailableItems != null));
            NovelAPI.SendStart("en", null, null);
            Assert.True(game.Until(() => NovelAPI.CachedDataStart != null));
            // The panel is opened through a throwaway object carrying the dialog shower, the same
            // way a title button would open it; the two frames let it fill its lists.
            new GameObject("New Game Object").AddComponent<TaltalioDialogShower>().ShowDialog(Resources.Load<GameObject>("Shop/ShopPanel"));
            game.Frames(2);
            return game;
        }

        [Fact]
        public void ShopListsTheProductsBillingHas()
        {
            using (var game = OpenShop())
            {
                // Names are read from each passport's CharacterName text in child order, so the
                // expected array below is order-sensitive.
                var passports = game.Find("CharaPassports").GetComponentsInChildren<TaltalioPassport>().Select(p => p.transform.Find("CharacterName").GetComponent<Text>().text);
                Assert.Equal(new[] { "Cain", "Yuie", "Tomoyuki" }, passports);
                Assert.NotNull(game.Find("PassportButton"));
                // Jewel amounts are compared as the label strings, not as numbers.
                var jewels = game.Find("ShopItems").GetComponentsInChildren<TaltalioJewelItem>().Select(j => j.transform.Find("Amount").GetComponent<Text>().text);
                Assert.Equal(new[] { "10", "50" }, jewels);
                // The offer wall must open exactly once per click.
                game.Click("TapjoyButton");
                Assert.Equal(1, AdInit.Instance.OfferWallShows);
            }
        }

        [Fact]
        public void UnpaidPurchaseShowsTheErrorAndGrantsNothing()
        {
            using (var game = OpenShop())
            {
                var life = SaveManager.Instance.CurrentLife;
                // Items are clicked by their visible text, so "50" is the 50-jewel item.
                game.Click("50");
                Assert.True(game.Until(() => Shows("Payment was not made.")));
                game.Click("Cain");
                game.Frames(2);
                // One error text per failed purchase: the jewel's error is still on screen when
                // the passport's appears.
                Assert.Equal(2, Object.FindObjectsOfType<Text>().Count(t => t.text == "Payment was not made."));
                Assert.Equal(life, SaveManager.Instance.CurrentLife);
                Assert.Empty(SaveManager.Instance.nonConsumableItems);
            }
        }

        [Fact]
        public void PaidPurchaseGrantsJewelsAndPassportAndAnOwnedPassportIsRefused()
        {
            using (var game = OpenShop())
            {
                AndroidInAppPurchaseManager.Paid = true;
                var life = SaveManager.Instance.CurrentLife;
                game.Click("50");
                Assert.True(game.Until(() => SaveManager.Instance.CurrentLife == life + 50 && Shows("Thank you for your purchase.")));
                // Jewels are consumed, so after the grant the store holds no purchase for them.
                Assert.Empty(LanmeTiaBilling.Instance.GetPurchasedItems()); // consumed
                game.Click("Cain");
                Assert.True(game.Until(() => SaveManager.Instance.nonConsumableItems.Contains("passport0")));
                // A second click on the owned passport is refused, and the store still holds only
                // the one passport bought by the first click.
                game.Click("Cain");
                Assert.True(game.Until(() => Shows("You have already bought this.")));
                Assert.Single(LanmeTiaBilling.Instance.GetPurchasedItems());
            }
        }

        [Fact]
        public void RestoreWithNothingBoughtSaysSo()
        {
            using (var game = OpenShop())
            {
                game.Click("Restore purchases");
                Assert.True(game.Until(() => Shows(LULocalization.Get("no_restore"))));
            }
        }

        [Fact]
        public void RestoreGrantsWhatTheStoreAccountHolds()
        {
            // The store account holds a passport bought before this install.
            using (var game = OpenShop(() =>
            {
                // Buying with Paid set records the item on the store account, and resetting the
                // flag right after means nothing in the test itself is paid for.
                AndroidInAppPurchaseManager.Paid = true;
                AndroidInAppPurchaseManager.instance.purchase("passport_all");
                AndroidInAppPurchaseManager.Paid = false;
            }))
            {
                game.Click("Restore purchases");
                Assert.True(game.Until(() => Shows(LULocalization.Get("restore_done")) && Shows("Passport: All characters")));
                // The store id "passport_all" is granted as the saved item "passport100".
                Assert.Contains("passport100", SaveManager.Instance.nonConsumableItems);
            }
        }
    }
}
