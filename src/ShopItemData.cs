/*
 * Describes one shop offer and picks its item sprite. Cost, Quantity, IAPID and SingleUse are held
 * in anti-cheat obscured types and pass through ISerializable as plain int, string and bool under
 * fixed keys, so GetObjectData and the private constructor must use the same keys and types.
 */
using System;
using System.Runtime.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class ShopItemData : ISerializable {

	public SHOP_ITEM_TYPE ShopItemType;
	public string ItemName;
	public ObscuredInt Cost;
	public ObscuredInt Quantity;
	public string Description;
	public ObscuredString IAPID;
	public ObscuredBool SingleUse;

	public ShopItemData() {}

	/// <summary>
	/// The formatter calls this during deserialization; each plain value converts back into its
	/// obscured field on assignment.
	/// </summary>
	private ShopItemData(SerializationInfo info, StreamingContext context)
	{
		ShopItemType = (SHOP_ITEM_TYPE)info.GetValue("ShopItemType", typeof(SHOP_ITEM_TYPE));
		ItemName = (string)info.GetValue("ItemName", typeof(string));
		Cost = (int)info.GetValue("Cost", typeof(int));
		Quantity = (int)info.GetValue("Quantity", typeof(int));
		Description = (string)info.GetValue("Description", typeof(string));
		IAPID = (string)info.GetValue("IAPID", typeof(string));
		SingleUse = (bool)info.GetValue("SingleUse", typeof(bool));
	}

	public string SpriteNameForItem()
	{
		// Stays empty for NONE and for pack or crystal IDs that have no case below.
		string spriteName = string.Empty;
		switch (ShopItemType)
		{
			case SHOP_ITEM_TYPE.PACKS:
				// Decrypted to a plain string so it can be matched against constant case labels.
				switch (IAPID.GetDecrypted())
				{
					case Constants.IAPID_PACK_NO_ADS:
						spriteName = "no video ads";
						break;
					case Constants.IAPID_PACK_CRYSTALLINE_KING:
						spriteName = "crystalline king";
						break;
					case Constants.IAPID_PACK_ARCANE_AMPLIFIER:
						spriteName = "ArcaneAmplifier";
						break;
					case Constants.IAPID_PACK_ELIXIR_MEGA:
						spriteName = "ElixirMegaPack";
						break;
					case Constants.IAPID_PACK_ELIXIR_ULTRA:
						spriteName = "ElixirUltraPack";
						break;
					case Constants.IAPID_PACK_SHARD_DOUBLER:
						spriteName = "SuperShards";
						break;
					case Constants.IAPID_PACK_CHALLENGE_CRUSHER:
						spriteName = "ChallengeCrusherPack";
						break;

				}                
				break;
			case SHOP_ITEM_TYPE.ELIXIRS:
				// Elixirs take the asset name of the ElixirData found by IAPID.
				ElixirData ed = SBUtils.ElixirDataForIAPID(IAPID);
				spriteName = ed.AssetName;
				break;
			case SHOP_ITEM_TYPE.SHARDS:
				// Quantity 1 gives the singular "shard"; any other quantity gives "shards".
				spriteName = (int)(Quantity) == 1 ? "shard" : "shards";
				break;
			case SHOP_ITEM_TYPE.CRYSTAL:
				switch (IAPID.GetDecrypted())
				{
					case Constants.IAPID_CRYSTALS_2:
						spriteName = "Crystals-Handful";
						break;
					case Constants.IAPID_CRYSTALS_5:
						spriteName = "Crystals-pouch";
						break;
					case Constants.IAPID_CRYSTALS_10:
						spriteName = "Crystals-bag";
						break;
					case Constants.IAPID_CRYSTALS_20:
						spriteName = "Crystals-barrel";
						break;
					case Constants.IAPID_CRYSTALS_30:
						spriteName = "Crystals-cart";
						break;
					case Constants.IAPID_CRYSTALS_50:
						spriteName = "Crystals-storehouse";
						break;
				}
				break;
			default:
				break;
		}


		return spriteName;
	}


	#region ISerializable implementation
	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		info.AddValue("ShopItemType", ShopItemType);
		info.AddValue("ItemName", ItemName);
		// Obscured values are cast to plain types, so the stored data holds ordinary values rather
		// than the obscured wrappers.
		info.AddValue("Cost", (int)Cost);
		info.AddValue("Quantity", (int)Quantity);
		info.AddValue("Description", Description);
		info.AddValue("IAPID", (string)IAPID);
		info.AddValue("SingleUse", (bool)SingleUse);
	}
	#endregion
}
