/*
 * Initializes the purchase manager in one engine step, then checks that a request to buy the stage
 * unlock fails, is kept as failed, and leaves the item unbought.
 */
using TORVAVIA;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PurchaseTest : GameTest
	{
		[Fact]
		public void StoreRefusesTheUnlockAndTheFailureIsKept()
		{
			Assert.False(PurchaseManager.Enable);
			var manager = new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
			manager.Initialize();
			EngineLoop.Step();
			Assert.Equal(PurchaseSystem.InitializingState.Initialized, manager.State);
			Assert.False(manager.PurchasedUnlockStageItem);
			manager.StartPurchaseUnlockStageItem();
			EngineLoop.Step();
			Assert.True(manager.FailedPurchaseUnlockStageItem);
			Assert.False(manager.PurchasedUnlockStageItem);
		}
	}
}
