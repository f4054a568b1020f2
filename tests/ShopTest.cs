/*
 * Drives the shop on a saved party's map through scripted input, checking money, article counts,
 * prices and the sold and bought tallies, and that they survive a save and load. VisitShop walks
 * to the shop and clicks through dialogue until the choice dialog appears. The buy and sell views
 * are then read from the screen text or from their ShopItem and TradeInItem components. Selling
 * goes through a confirm on leaving the view, where Cancel undoes every sale made in that visit.
 */
using System.Linq;
using TORVAVIA;
using TORVAVIA.SelectStages;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class ShopTest : SavedPartyTest
	{
		const string View = "SelectStage/UICanvas/ShopView(Clone)";

		/// <summary>
		/// Picks the map's shop point and talks through the innkeeper's lines up to the buy/sell/leave choice.
		/// </summary>
		string VisitShop()
		{
			var screen = Run("point Shop", "click DragArea", "click Submit", "wait 1");
			// Clicks at most 40 times, 0.1 seconds apart, and stops once the choice dialog is on
			// screen; if it never appears, the last screen is returned and the caller's assertions
			// fail.
			for (var i = 0; i < 40 && !screen.Contains("SelectDialog(Clone)"); i++) screen = Run("click TalkSystem", "wait 0.1");
			return screen;
		}

		/// <summary>
		/// First throws if no shop item carries the named article, so the lookup doubles as a check
		/// that the article is listed.
		/// </summary>
		static Button ShopButton(string article) => Object.FindObjectsOfType<ShopItem>().First(a => a.Article.name == article).GetComponent<Button>();

		static Button TradeInButton(string article) => Object.FindObjectsOfType<TradeInItem>().First(a => a.Article.name == article).GetComponent<Button>();

		[Fact]
		public void BuyingTakesTheMoneyAddsTheArticlesAndRaisesAStatusUpPrice()
		{
			StartMap();
			var screen = VisitShop();
			Assert.True(Game.FlagManager.FirstShopIsDone);
			Assert.Contains("Text \"Shop.BuyButton\"", screen);
			ClickText("Shop.BuyButton");
			screen = Run("wait 0.5");
			// The buy view lists 21 shop items for this party.
			Assert.Equal(21, Object.FindObjectsOfType<TORVAVIA.SelectStages.ShopItem>().Length);
			Assert.Contains("Price \"500G\"", screen);
			// An article can show a label in place of a gold price.
			Assert.Contains("Price \"所持上限\"", screen);
			screen = ClickText("Article.アイアンソード");
			// The sword raises a capacity warning that must be dismissed before anything else is
			// bought.
			Assert.Contains("Message \"Shop.CapacityWarning\"", screen);
			Assert.Contains("装備可能: Name.Male1", screen);
			Run("click SubmitButton");
			ClickText("Article.カナリアの涙");
			var dialog = Object.FindObjectOfType<TORVAVIA.SelectStages.ShopDialog>();
			// The quantity slider tops out at 2 for this article with the party's money.
			Assert.Equal(2, dialog.GetComponentInChildren<UnityEngine.UI.Slider>().maxValue);
			screen = Run("click ShopDialog(Clone)/Submit");
			var tear = Article.Load("カナリアの涙");
			Assert.Equal(500, Game.Money);
			Assert.Equal(2, Game.ArticleCounts[tear]);
			Assert.Equal(1000, tear.Price);
			// After the purchase, the article's price reads 1000 both in its data and on screen.
			Assert.Contains("Price \"1000G\"", screen);
			Assert.False(ShopButton("アイアンアーマー").interactable);
			screen = Run("click " + View + "/Back", "wait 0.1");
			Assert.DoesNotContain("ShopView(Clone)", screen);
			ClickText("Shop.EscapeButton");
			screen = Run("wait 1");
			Assert.Contains("Money \"500G\"", screen);
			SaveAndLoad();
			Assert.Equal(2, Game.ArticleCounts[Article.Load("カナリアの涙")]);
			// Buying this article counts once toward its status type, even though two were taken.
			Assert.Equal(1, Game.BoughtStatusUpArticleCounts[StatusType.回避]);
		}
	
		[Fact]
		public void SellingPaysAQuarterOfThePriceForEachArticleClicked()
		{
			StartMap();
			VisitShop();
			ClickText("Shop.SellButton");
			var screen = Run("wait 0.5");
			// Sold articles pay 12 gold here.
			Assert.Contains("Price \"12G\"", screen);
			Assert.False(TradeInButton("Music").interactable);
			ClickText("Article.薬草");
			screen = ClickText("Article.アイアンソード");
			Assert.Contains("Count \"4\"", screen);
			// Starting from 1000 gold, selling one at 12 and one at 125 leaves 1137; the screen
			// shows 4 left of the first article.
			Assert.Equal(1137, Game.Money);
			screen = Run("click " + View.Replace("ShopView", "TradeInView") + "/Back");
			Assert.Contains("Message \"Shop.SellView.Confirm\"", screen);
			Run("click SubmitButton", "wait 0.1");
			ClickText("Shop.EscapeButton");
			screen = Run("wait 1");
			Assert.Contains("Money \"1137G\"", screen);
			SaveAndLoad();
			Assert.Equal(4, Game.ArticleCounts[Article.Load("薬草")]);
			Assert.Equal(7, Game.ArticleCounts[Article.Load("アイアンソード")]);
			Assert.Equal(1, Game.ArticleSoldToShopCounts[Article.Load("薬草")]);
		}

		[Fact]
		public void NoAtTheSalesConfirmRollsTheWholeSaleBack()
		{
			StartMap();
			VisitShop();
			ClickText("Shop.SellButton");
			Run("wait 0.5");
			ClickText("Article.薬草");
			ClickText("Article.薬草");
			// Two sales at 12 gold each take 1000 to 1024.
			Assert.Equal(1024, Game.Money);
			var back = "click " + View.Replace("ShopView", "TradeInView") + "/Back";
			// Back raises the sales confirm, and Cancel answers it.
			var screen = Run(back, "click CancelButton", "wait 0.1");
			Assert.Contains("TradeInView(Clone)", screen);
			// Cancel restores the money, the count of 5 and the sold tally of 0, and keeps the
			// trade-in view open.
			Assert.Equal(1000, Game.Money);
			Assert.Equal(5, Game.ArticleCounts[Article.Load("薬草")]);
			Assert.Equal(0, Game.ArticleSoldToShopCounts[Article.Load("薬草")]);
			// With nothing sold since the rollback, Back closes the view without asking.
			screen = Run(back, "wait 0.1");
			Assert.DoesNotContain("TradeInView(Clone)", screen);
			Assert.DoesNotContain("ConfirmDialog(Clone)", screen);
		}

		[Fact]
		public void SellingWithNothingHeldGetsTheInnkeepersLineInstead()
		{
			StartMap();
			// Clearing the held articles before the visit leaves nothing to sell.
			Game.ArticleCounts.Clear();
			VisitShop();
			ClickText("Shop.SellButton");
			var screen = Run("wait 0.5");
			Assert.Contains("Message \"Shop.NoItem\"", screen);
			Assert.DoesNotContain("TradeInView(Clone)", screen);
		}
	}
}
