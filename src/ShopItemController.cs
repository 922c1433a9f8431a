/*
 * Fills one pooled shop row from a ShopItemData and shows whether it can be bought.
 * InitWithShopItemData stores the data and panel controller, runs the banner, sticker, item and
 * buy-button setters, which all read the stored data, then sets the title, price, an ordered
 * GameObject name and the description. Packs and crystals show a store price string, while elixirs
 * and shards show a crystal cost that SetBuyButtonState checks against the player's crystals.
 * Presses go back to the panel controller.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ShopItemController : PooledObject
{

	public UIButton BuyButton;
	public UISprite ItemSprite;
	public UISprite BuyButtonSprite;
	public UISprite Sticker;
	public UISprite CurrencyIcon;

	public UILabel BuyButtonLabel;
	public UILabel ItemTitleLabel;
	public UILabel ItemDescriptionLabel;
	public UILabel ItemCostLabel;
	public UILabel StickerLabel;
	public UIWidget Banner;
	public UILabel BannerLabel;


	public ShopItemData ShopItemData;
	private ShopPanelController shopPanelController;

	/// <summary>
	/// Used to populate the ShopItemController with a ShopItemData.
	/// </summary>
	/// <param name="data">ShopItemData to init the controller with</param>
	public void InitWithShopItemData(ShopItemData data, ShopPanelController panelController)
	{
		// Must be stored first, because every Set*State call below reads ShopItemData.
		ShopItemData = data;
		shopPanelController = panelController;
		SetBannerState();
		SetStickerState();
		SetItemState();
		SetBuyButtonState();
		ItemTitleLabel.text = data.ItemName;
		// Turned on for every init and hidden again for store-priced types, so a reused row starts
		// from a known state.
		CurrencyIcon.gameObject.SetActive(true);

		switch (data.ShopItemType)
		{
			case SHOP_ITEM_TYPE.PACKS:
			case SHOP_ITEM_TYPE.CRYSTAL:
				CurrencyIcon.gameObject.SetActive(false);
				// Packs and crystals are bought through the store, so the price comes localized
				// from IAPController by IAPID.
				ItemCostLabel.text = Singleton<IAPController>.Instance.LocalPriceStringForIAPID(data.IAPID);
				break;
			case SHOP_ITEM_TYPE.ELIXIRS:
			case SHOP_ITEM_TYPE.SHARDS:
				CurrencyIcon.spriteName = "crystal";
				// Elixirs and shards cost crystals, shown as a plain integer; for example, Cost
				// 120 gives "120".
				ItemCostLabel.text = string.Empty + data.Cost;
				break;
			// NONE leaves the cost label as it is; any unlisted type throws.
			case SHOP_ITEM_TYPE.NONE:
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
		}


		// Names are built so ordinal string order groups rows: "1. " names come before "2. "
		// names, and four-digit zero padding keeps numbers in numeric order. For example, Cost 45
		// gives "2. 0045 " followed by the elixir name.
		if (data.ShopItemType == SHOP_ITEM_TYPE.ELIXIRS)
		{
			ElixirData ed = SBUtils.ElixirDataForIAPID(ShopItemData.IAPID);
			name = "2. " + ((int)(data.Cost)).ToString("D4") + " " + ed.ElixirName;
		}
		else if (data.ShopItemType == SHOP_ITEM_TYPE.CRYSTAL || data.ShopItemType == SHOP_ITEM_TYPE.SHARDS)
		{
			// Crystals and shards are ordered by quantity; for example, Quantity 5 gives "2.
			// 0005".
			name = "2. " + ((int)data.Quantity).ToString("D4");
		}
		else
		{
			// Packs and NONE get the "1. " group, with the item name after the padded quantity.
			name = "1. " + ((int)data.Quantity).ToString("D4") + data.ItemName;
		}


		string desc = SBUtils.ReplaceTokensInString(data.Description);
		switch (data.ShopItemType)
		{
			case SHOP_ITEM_TYPE.ELIXIRS:
				{
					ElixirData ed = SBUtils.ElixirDataForIAPID(data.IAPID);
					// Elixirs put the elixir's own formatted description in front of the item
					// text.
					desc = ed.FormattedElixirDescription() + " " + desc;
					break;
				}
		}

		if (data.ShopItemType == SHOP_ITEM_TYPE.ELIXIRS || data.ShopItemType == SHOP_ITEM_TYPE.SHARDS)
		{
			// In NGUI markup, [22FF22] starts green and [-] ends it, so only the formatted cost is
			// colored.
			desc += string.Format(" Costs {0}{1}[-] crystals.", "[22FF22]", NumberFormatting.MegaFormat(data.Cost));
		}

		ItemDescriptionLabel.text = desc;
	}

	private int KredsForItem()
	{
		if (ShopItemData.Cost == 499) return 50;
		if (ShopItemData.Cost == 999) return 100;
		if (ShopItemData.Cost == 1999) return 200;
		if (ShopItemData.Cost == 2499) return 250;
		if (ShopItemData.Cost == 2999) return 300;
		if (ShopItemData.Cost == 4999) return 500;
		return 999999;
	}

	/// <summary>
	/// Sets the state of the item based on ShopItemData.
	/// </summary>
	private void SetItemState()
	{
		string currencyName = ShopItemData.SpriteNameForItem();
		string buyButtonName = string.Empty;
		// This is the default layout; packs override it with a centered label and leave
		// buyButtonName empty.
		BuyButtonLabel.alignment = NGUIText.Alignment.Right;
		BuyButtonLabel.transform.localPosition = new Vector3(-40, -2, 0);

		// For NONE no case matches, so the label keeps its text and both sprites below get empty
		// names.
		switch (ShopItemData.ShopItemType)
		{
			case SHOP_ITEM_TYPE.PACKS:
				BuyButtonLabel.text = "Buy Now!";
				BuyButtonLabel.alignment = NGUIText.Alignment.Center;
				BuyButtonLabel.transform.localPosition = new Vector3(0, -2, 0);
				break;
			case SHOP_ITEM_TYPE.ELIXIRS:
				// Elixirs reuse the item sprite on the button; shards and crystals use fixed
				// sprite names.
				buyButtonName = currencyName;
				BuyButtonLabel.text = "Get " + NumberFormatting.MegaFormat(ShopItemData.Quantity);
				break;
			case SHOP_ITEM_TYPE.SHARDS:
				buyButtonName = "shard";
				BuyButtonLabel.text = "Get " + NumberFormatting.MegaFormat(ShopItemData.Quantity);
				break;
			case SHOP_ITEM_TYPE.CRYSTAL:
				buyButtonName = "crystal";
				BuyButtonLabel.text = "Get " + NumberFormatting.MegaFormat(ShopItemData.Quantity);
				break;
		}

		ItemSprite.spriteName = currencyName;
		BuyButtonSprite.spriteName = buyButtonName;
	}

	private void SetStickerState()
	{
		// Hidden by default so that only the matches below show it, even on a reused row.
		Sticker.gameObject.SetActive(false);

		switch (ShopItemData.ShopItemType)
		{
			case SHOP_ITEM_TYPE.CRYSTAL:
				if (ShopItemData.IAPID == Constants.IAPID_CRYSTALS_50)
				{
					Sticker.gameObject.SetActive(true);
					StickerLabel.text = "BEST VALUE";
				}
				else if (ShopItemData.IAPID == Constants.IAPID_CRYSTALS_10)
				{
					Sticker.gameObject.SetActive(true);
					StickerLabel.text = "MOST POPULAR";
				}
				break;
			case SHOP_ITEM_TYPE.PACKS:
				// Every pack gets a sticker, and pack IDs not listed fall through to "BONUS PACK".
				Sticker.gameObject.SetActive(true);
				if (ShopItemData.IAPID == Constants.IAPID_PACK_ARCANE_AMPLIFIER)
				{
					StickerLabel.text = "DOUBLE ENERGY!";
				}
				else if (ShopItemData.IAPID == Constants.IAPID_PACK_NO_ADS)
				{
					StickerLabel.text = "2X EARNING!";
				}
				else if (ShopItemData.IAPID == Constants.IAPID_PACK_CRYSTALLINE_KING)
				{
					StickerLabel.text = "2X VALUE!";
				}
				else if (ShopItemData.IAPID == Constants.IAPID_PACK_SHARD_DOUBLER)
				{
					StickerLabel.text = "DOUBLE SHARDS!";
				}
				else if (ShopItemData.IAPID == Constants.IAPID_PACK_ELIXIR_MEGA)
				{
					StickerLabel.text = "3X VALUE!";
				}
				else if (ShopItemData.IAPID == Constants.IAPID_PACK_ELIXIR_ULTRA)
				{
					StickerLabel.text = "4X VALUE!";
				}
				else if (ShopItemData.IAPID == Constants.IAPID_PACK_CHALLENGE_CRUSHER)
				{
					StickerLabel.text = "2X INVADERS!";
				}
				else
				{
					StickerLabel.text = "BONUS PACK";
				}
				break;
			case SHOP_ITEM_TYPE.ELIXIRS:

				// These five elixir IDs share one sticker; other elixirs show none.
				if (ShopItemData.IAPID == Constants.IAPID_ELIXIRS_WOOHOO
					|| ShopItemData.IAPID == Constants.IAPID_ELIXIRS_FEAST
					|| ShopItemData.IAPID == Constants.IAPID_ELIXIRS_RAGE
					|| ShopItemData.IAPID == Constants.IAPID_ELIXIRS_CONDUIT
					|| ShopItemData.IAPID == Constants.IAPID_ELIXIRS_WARPER
				)
				{
					Sticker.gameObject.SetActive(true);
					StickerLabel.text = "BEST VALUE";
				}
				break;

			case SHOP_ITEM_TYPE.SHARDS:
				if (ShopItemData.IAPID == Constants.IAPID_SHARDS_10)
				{
					Sticker.gameObject.SetActive(true);
					StickerLabel.text = "BEST VALUE";
				}
				break;
			// NONE shows no sticker; any other unlisted type throws.
			case SHOP_ITEM_TYPE.NONE:
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
		}
	}

	private void SetBannerState()
	{
		// Hidden first, then shown per type; NONE leaves it hidden.
		Banner.gameObject.SetActive(false);

		switch (ShopItemData.ShopItemType)
		{
			case SHOP_ITEM_TYPE.CRYSTAL:
				// Every crystal ID except CRYSTALS_5 shows the banner; an ID without a case below,
				// such as CRYSTALS_2, shows it with the label text left unchanged.
				if (ShopItemData.IAPID != Constants.IAPID_CRYSTALS_5)
				{
					Banner.gameObject.SetActive(true);

					// GetDecrypted yields a plain string, which the switch compares against
					// constant case labels.
					switch (ShopItemData.IAPID.GetDecrypted())
					{
						case Constants.IAPID_CRYSTALS_10:
							BannerLabel.text = "+10% Free!";
							break;

						case Constants.IAPID_CRYSTALS_20:
							BannerLabel.text = "+20% Free!";
							break;

						case Constants.IAPID_CRYSTALS_30:
							BannerLabel.text = "+33% Free!";
							break;

						case Constants.IAPID_CRYSTALS_50:
							BannerLabel.text = "+50% Free!";
							break;
					}

				}
				break;
			case SHOP_ITEM_TYPE.ELIXIRS:
				if (ShopItemData.IAPID == Constants.IAPID_ELIXIRS_WOOHOO
					|| ShopItemData.IAPID == Constants.IAPID_ELIXIRS_FEAST
					|| ShopItemData.IAPID == Constants.IAPID_ELIXIRS_RAGE
					|| ShopItemData.IAPID == Constants.IAPID_ELIXIRS_CONDUIT
					|| ShopItemData.IAPID == Constants.IAPID_ELIXIRS_WARPER)
				{
					Banner.gameObject.SetActive(true);
					BannerLabel.text = "+20% Free!";
				}

				break;
			case SHOP_ITEM_TYPE.SHARDS:
				// Every shard ID except SHARDS_1 shows the banner; only SHARDS_5 and SHARDS_10 set
				// its text.
				if (ShopItemData.IAPID != Constants.IAPID_SHARDS_1)
				{
					Banner.gameObject.SetActive(true);

					switch (ShopItemData.IAPID.GetDecrypted())
					{
						case Constants.IAPID_SHARDS_5:
							BannerLabel.text = "+1 Free!";
							break;

						case Constants.IAPID_SHARDS_10:
							BannerLabel.text = "+3 Free!";
							break;
					}
				}
				break;
			case SHOP_ITEM_TYPE.PACKS:

				// A null value means no banner, and the SetActive call below follows it, so the
				// text and visibility stay in step.
				string bannerString = null;
				if (ShopItemData.IAPID == Constants.IAPID_PACK_NO_ADS)
				{
					bannerString = "Skip Ads!";
				}
				else if (ShopItemData.IAPID != Constants.IAPID_PACK_ARCANE_AMPLIFIER && ShopItemData.IAPID != Constants.IAPID_PACK_SHARD_DOUBLER && ShopItemData.IAPID != Constants.IAPID_PACK_ELIXIR_MEGA && ShopItemData.IAPID != Constants.IAPID_PACK_CHALLENGE_CRUSHER)
				{
					// Other packs show their Quantity as a multiplier; for example, Quantity 3
					// gives "3x Value!".
					bannerString = ShopItemData.Quantity + "x Value!";
				}

				BannerLabel.text = bannerString;
				Banner.gameObject.SetActive(bannerString != null);
				break;
		}
	}

	/// <summary>
	/// Public, so it can be called again when the crystal count changes. Only crystal-priced types
	/// are checked: with Cost 50 and 40 crystals, the cost turns red and the button is disabled.
	/// Packs and crystals always stay enabled in gold.
	/// </summary>
	public void SetBuyButtonState()
	{
		if (ShopItemData.ShopItemType == SHOP_ITEM_TYPE.ELIXIRS || ShopItemData.ShopItemType == SHOP_ITEM_TYPE.SHARDS)
		{
			if ((int)(ShopItemData.Cost) > Singleton<DataController>.Instance.GS.Crystal.Count)
			{
				ItemCostLabel.color = Constants.RED_COLOR;
				BuyButton.isEnabled = false;
				return;
			}
		}

		ItemCostLabel.color = Constants.GOLD_COLOR;
		BuyButton.isEnabled = true;
	}

	/// <summary>
	/// Requires InitWithShopItemData to have run, since that call sets the panel controller this
	/// forwards to.
	/// </summary>
	public void BuyButtonPressed()
	{
		shopPanelController.BuyButtonPressed(ShopItemData);
	}
}
