/*
 * Checks the shop screen and GFInventory against the shop service. OpenShop adds the inventory and
 * TestInventory, which draws the screen. It then waits until the three products and the player's
 * inventory have loaded and draws one more frame. Texts lists the drawn control labels, and Click
 * presses a button by its label. The tests cover gold awards, purchases, item use, quests,
 * refusals, credit orders completed by the page, and the state kept on the server across a
 * restart.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	// The shop scene: the inventory pointed at the shop service, and the shop screen.
	static GFInventory OpenShop(Services.Server server)
	{
		var go = new GameObject("shop");
		var shop = go.AddComponent<GFInventory>();
		shop.path = server.Url + "/shop/";
		go.AddComponent<TestInventory>();
		// Waits up to 5 s for the product list and the inventory to arrive from the service.
		Assert.True(Host.RunUntil(() => shop.products.Count == 3 && shop.inventory != null, 5));
		Host.Frame();
		return shop;
	}

	static string[] Texts() => Host.Controls.Select(c => c.Text).ToArray();

	// Clicks the button, then runs until the service has answered.
	static void Click(string text)
	{
		Host.Click(Host.Controls.Single(c => c.Kind == "Button" && c.Text == text).Rect.center);
		Host.Frame();
		// Half a second gives the service time to answer before the next check.
		Host.RunSeconds(0.5f);
	}

	[Fact]
	public void ShopScreenAwardsBuysAndUsesAgainstTheService()
	{
		using var server = StartServices(Dir);
		GFInventory shop = OpenShop(server);
		Assert.Equal(new[] { "Nitro", "Helmet", "Gold Pack" }, shop.products.Select(p => p.name));
		// The screen starts with no gold, and the first priced item needs 50.
		Assert.Contains("Not enough gold (need 50)", Texts());

		Click("Do something awesome for 100 Gold");
		// The award button is gone once it has been used.
		Assert.DoesNotContain("Do something awesome for 100 Gold", Texts());
		Click("50 GOLD");
		Click("USE");
		Host.RunSeconds(10);
		Click("Quest for 'Nitro'");
		Assert.Contains("GOLD: 50", Texts());
		Assert.Contains("5 in bag", Texts());

		Restart();
		shop = OpenShop(server);
		// After a restart, gold and the bag are loaded again from the server, not kept in memory.
		Assert.Equal(50, shop.gamecoins);
		Assert.Equal(5, shop.GetAmountInInventory(shop.GetProduct(1)));
	}

	[Fact]
	public void ItemsAreRefusedWithoutGoldOrStock()
	{
		using var server = StartServices(Dir);
		GFInventory shop = OpenShop(server);
		shop.AwardGameCoins(100);
		// A purchase that cannot be afforded, or is out of stock, is refused at once with null.
		Assert.Null(shop.BuyItemWithGameCoins(shop.GetProduct(2)));
		Assert.Null(shop.BuyItemWithGameCoins(shop.GetProduct(3)));
		Assert.Null(shop.UseItem(shop.GetProduct(1)));
		GFInventoryCall award = shop.AwardItem(shop.GetProduct(2), 2);
		Assert.True(Host.RunUntil(() => award.completed, 5));
		Assert.False(award.error);
		// Using 3 when only 2 are held is refused, and neither gold nor the bag changes.
		Assert.Null(shop.UseItem(shop.GetProduct(2), 3));
		Assert.Equal(100, shop.gamecoins);
		Assert.Equal(2, shop.GetAmountInInventory(shop.GetProduct(2)));
	}

	[Fact]
	public void QuestsStepThroughItemsSkippingGoldPacks()
	{
		using var server = StartServices(Dir);
		OpenShop(server);
		Click("Quest for 'Nitro'");
		Host.RunSeconds(10);
		Click("Quest for 'Helmet'");
		Host.RunSeconds(10);
		// After Helmet the quest goes back to Nitro, skipping the third product, the Gold Pack.
		Assert.Contains("Quest for 'Nitro'", Texts());
		Assert.Contains("1 in bag", Texts());
	}

	[Fact]
	public void CreditsPurchaseWaitsForThePage()
	{
		using var server = StartServices(Dir);
		GFInventory shop = OpenShop(server);
		Click("5 CREDITS");
		Click("2 CREDITS");
		Assert.Equal(2, Host.ExternalCalls.Count);
		// Each call has the form "PlaceOrder(product,order)", so splitting at the comma yields the
		// product and the order reference.
		string[] gold = Host.ExternalCalls[0].TrimEnd(')').Split(','), helmet = Host.ExternalCalls[1].TrimEnd(')').Split(',');
		Assert.Equal("PlaceOrder(3", gold[0]);
		// No gold is added until the page reports the order.
		Assert.Equal(0, shop.gamecoins);

		shop.gameObject.SendMessage("CreditsPurchaseSuccess", gold[1]);
		shop.gameObject.SendMessage("CreditsPurchaseFail", helmet[1]);
		shop.gameObject.SendMessage("CreditsPurchaseSuccess", helmet[1]);
		Host.Frame();
		// The gold order's success adds 500 gold.
		Assert.Equal(500, shop.gamecoins);
		Assert.Contains("GOLD: 500", Texts());
		// Once the helmet order has failed, a later success for the same order adds nothing.
		Assert.DoesNotContain("1 in bag", Texts());
	}
}
