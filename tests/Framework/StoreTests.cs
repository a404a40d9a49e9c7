/*
 * Tests the store manager's login, purchase answers and saved state. Each OnItemPurchased answer
 * is logged as "name count". An unpaid purchase is answered with 0 after a frame. A purchase
 * before login, during another request or with a count of 2 is answered with -1 at once.
 * FlushState writes the state that Init reads back after a Restart.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	readonly List<string> answers = new List<string>();

	public StoreTests()
	{
		ConfigData.Load("config");
		StoreMgr.Init();
		StoreMgr.OnItemPurchased += (name, count) => answers.Add(name + " " + count);
	}

	[Fact]
	public void PurchaseIsAnsweredUnpaid()
	{
		StoreMgr.Login();
		// Login marks the store busy until a frame delivers the answer.
		Assert.True(StoreMgr.IsBusy);
		Host.Frame();
		Assert.True(StoreMgr.IsLoggedIn);
		Assert.False(StoreMgr.IsBusy);

		StoreMgr.Purchase("remove_ads");
		Host.Frame();
		Assert.Equal(new[] { "remove_ads 0" }, answers);
		Assert.False(StoreMgr.IsPurchased("remove_ads"));
		Assert.False(StoreMgr.IsBusy);
	}

	[Fact]
	public void PurchaseWithoutLoginOrWhileBusyGivesMinusOne()
	{
		StoreMgr.Purchase("remove_ads");
		Host.Reachability = NetworkReachability.NotReachable;
		// Offline, Login does nothing, and the store does not even become busy.
		StoreMgr.Login();
		Assert.False(StoreMgr.IsBusy);
		Host.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		StoreMgr.Login();
		Host.Frame();
		StoreMgr.Purchase("remove_ads");
		// The first purchase is still in flight, so this one is refused at once. That is why
		// "gold_pack -1" is logged before "remove_ads 0".
		StoreMgr.Purchase("gold_pack");
		Host.Frame();
		Assert.Equal(new[] { "remove_ads -1", "gold_pack -1", "remove_ads 0" }, answers);
		// A count of 2 is refused immediately, without making the store busy.
		StoreMgr.Purchase("gold_pack", 2);
		Assert.Equal("gold_pack -1", answers[3]);
		Assert.False(StoreMgr.IsBusy);
	}

	[Fact]
	public void StateIsSavedAndLoadedThroughUserData()
	{
		StoreMgr.Login();
		Host.Frame();
		// The paid mark uses the platform product id, which carries a "local." prefix that the
		// store item name lacks.
		IABAndroid.MarkPaidForTest("local.gold_pack");
		StoreMgr.Purchase("gold_pack");
		Host.Frame();
		StoreMgr.RestoreTransaction();
		Assert.True(StoreMgr.IsBusy);
		// A reset while busy only logs an error: the restore still completes and keeps the
		// purchase.
		StoreMgr.ResetState();
		Assert.Contains("Error: StoreMgr: tried to reset when busy -- we don't handle this case at the moment!", Host.Logs);
		Host.Frame();
		Assert.True(StoreMgr.IsSynced);
		Assert.Equal(1, StoreMgr.NumPurchasesOfItem("gold_pack"));
		StoreMgr.FlushState();

		Restart();
		ConfigData.Load("config");
		StoreMgr.Init();
		Assert.Equal(1, StoreMgr.NumPurchasesOfItem("gold_pack"));
		Assert.Equal(0, StoreMgr.NumPurchasesOfItem("remove_ads"));
		Assert.False(StoreMgr.IsLoggedIn);
		Assert.True(StoreMgr.IsSynced);

		// A state flushed while a purchase is in flight loads as not synced.
		StoreMgr.Login();
		Host.Frame();
		StoreMgr.Purchase("remove_ads");
		// The state is flushed while the purchase is still unanswered.
		StoreMgr.FlushState();
		Restart();
		ConfigData.Load("config");
		StoreMgr.Init();
		Assert.False(StoreMgr.IsSynced);
		StoreMgr.ResetState();
		Assert.False(StoreMgr.IsPurchased("gold_pack"));
	}
}
