/*
 * Static store of all game definitions, each list filled by LoadData from a JSON text asset in
 * Resources. Other code, such as ElixirData and TerritoryUnitItem, searches these lists with Find,
 * so LoadData must run before any of them is read; until then every list is null. Each call
 * replaces all twelve lists with newly deserialized objects, so references to older entries no
 * longer belong to the current lists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class GameData
{
    public static List<AchievementData> Achievements;
    public static List<EnergyUnitData> EnergyUnits;
    public static List<LarvaeUnitData> LarvaeUnits;
    public static List<MeatUnitData> MeatUnits;
    public static List<MutationUnitData> MutationUnits;
    public static List<TerritoryUnitData> TerritoryUnits;
    /// <summary>
    /// The field shares its name with the GameDialog type; inside List&lt;GameDialog&gt; the name
    /// still resolves to the type, since only types are looked up there.
    /// </summary>
    public static List<GameDialog> GameDialog;
    public static List<ElixirData> Elixirs;
    public static List<ShopItemData> ShopItems;
    public static List<SwarmpediaData> SwarmpediaItems;
    public static List<GoldBugUpgradeData> GoldBugUpgrades;
    public static List<InvasionUnitData> InvasionUnits;

    /// <summary>
    /// Resources.Load returns null for a missing asset, so reading .text throws and stops the load
    /// at that file, leaving the later lists null.
    /// </summary>
    public static void LoadData()
    {
        //TxtAsset holds a string of json

        Achievements = JsonConvert.DeserializeObject<List<AchievementData>>(Resources.Load<TextAsset>("achieves").text);
        MeatUnits = JsonConvert.DeserializeObject<List<MeatUnitData>>(Resources.Load<TextAsset>("meat units").text);
        TerritoryUnits =
            JsonConvert.DeserializeObject<List<TerritoryUnitData>>(Resources.Load<TextAsset>("territory units").text);
        EnergyUnits =
            JsonConvert.DeserializeObject<List<EnergyUnitData>>(Resources.Load<TextAsset>("energy units").text);
        LarvaeUnits =
            JsonConvert.DeserializeObject<List<LarvaeUnitData>>(Resources.Load<TextAsset>("larvae units").text);
        MutationUnits =
            JsonConvert.DeserializeObject<List<MutationUnitData>>(Resources.Load<TextAsset>("mutation units").text);
        GameDialog = JsonConvert.DeserializeObject<List<GameDialog>>(Resources.Load<TextAsset>("game dialog").text);
        Elixirs = JsonConvert.DeserializeObject<List<ElixirData>>(Resources.Load<TextAsset>("elixirs").text);
        ShopItems = JsonConvert.DeserializeObject<List<ShopItemData>>(Resources.Load<TextAsset>("shop items").text);
        SwarmpediaItems =
            JsonConvert.DeserializeObject<List<SwarmpediaData>>(Resources.Load<TextAsset>("swarmpedia").text);
        GoldBugUpgrades =
            JsonConvert.DeserializeObject<List<GoldBugUpgradeData>>(Resources.Load<TextAsset>("gold bug upgrades")
                .text);
        InvasionUnits =
            JsonConvert.DeserializeObject<List<InvasionUnitData>>(Resources.Load<TextAsset>("invasion units").text);
    }
}
