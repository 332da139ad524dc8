/*
 * Defines the casters' foods as a fixed table. Each FoodPiece carries the new item prefab, the
 * existing item it is based on, the bundle and asset for its art, and the word behind its
 * translation tokens. It also holds the food's health, stamina and eitr, its duration and regen,
 * the recipe it sits next to and its ingredients. All lists the twelve foods in biome order, from
 * the meadows bundle to the plains one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EliteEquipment.Casters
{
    public sealed class FoodPiece
    {
        /// <summary>
        /// An existing game item; every food here uses CarrotSoup, BoarJerky or TurnipStew.
        /// </summary>
        public string Prefab;
        public string Base;
        public string Bundle;
        public string Asset;
        public string Word;
        public float Health;
        public float Stamina;
        public float Eitr;
        public float Seconds;
        public float Regen;
        /// <summary>
        /// Names an existing recipe item, and several foods share one: TurnipStew sits beside three
        /// swamp foods.
        /// </summary>
        public string RecipeBeside;
        /// <summary>
        /// Every food entry gives PerLevel 0, so its ingredient counts are fixed amounts.
        /// </summary>
        public GearCost[] Cost;
        /// <summary>
        /// Defaults to one; the BoarJerky-based foods set two.
        /// </summary>
        public int Makes = 1;         // portions made per craft

        /// <summary>
        /// Left null in this table.
        /// </summary>
        public GameObject Item;

        /// <summary>
        /// Both tokens come from Word, and the description adds "_desc", as in
        /// "ee_food_glowcapbroth_desc".
        /// </summary>
        public string Token => Translations.Lang.Token(Word);
        public string DescriptionToken => Translations.Lang.Token(Word + "_desc");
    }

    public static class CasterFood
    {
        /// <summary>
        /// Health steps up by biome (12, 15, 18, 22, 25). Each eitr-leaning food adds 5 eitr over
        /// the one before it in table order, from 35 here to 75 for SunbarleyPorridge.
        /// </summary>
        public static readonly FoodPiece DandelionMash = new FoodPiece
        {
            Prefab = "EE_Food_DandelionMash", Base = "CarrotSoup",
            Bundle = "ee_food_meadows",
            Asset = "ee_food_dandelionmash", Word = "ee_food_dandelionmash",
            Health = 12f, Stamina = 6f, Eitr = 35f, Seconds = 1500f, Regen = 1f,
            RecipeBeside = "AxeFlint",
            Cost = new[] { new GearCost("Dandelion", 3, 0), new GearCost("Honey", 1, 0), new GearCost("Mushroom", 1, 0) }
        };

        /// <summary>
        /// The BoarJerky-based foods, here and in the swamp and plains, give equal health, stamina
        /// and eitr. They last 900 seconds with regen 1 and make two portions per craft.
        /// </summary>
        public static readonly FoodPiece CandiedThistle = new FoodPiece
        {
            Prefab = "EE_Food_CandiedThistle", Base = "BoarJerky",
            Bundle = "ee_food_blackforest",
            Asset = "ee_food_candiedthistle", Word = "ee_food_candiedthistle",
            Health = 15f, Stamina = 15f, Eitr = 15f, Seconds = 900f, Regen = 1f,
            RecipeBeside = "QueensJam", Makes = 2,
            Cost = new[] { new GearCost("Thistle", 3, 0), new GearCost("Honey", 1, 0) }
        };

        /// <summary>
        /// CarrotSoup-based foods last 1500 seconds and TurnipStew-based ones 1800. In both,
        /// stamina is about half of health, as with 15 health and 8 stamina here.
        /// </summary>
        public static readonly FoodPiece GlowcapBroth = new FoodPiece
        {
            Prefab = "EE_Food_GlowcapBroth", Base = "CarrotSoup",
            Bundle = "ee_food_blackforest",
            Asset = "ee_food_glowcapbroth", Word = "ee_food_glowcapbroth",
            Health = 15f, Stamina = 8f, Eitr = 40f, Seconds = 1500f, Regen = 2f,
            RecipeBeside = "CarrotSoup",
            Cost = new[] { new GearCost("MushroomYellow", 2, 0), new GearCost("Thistle", 2, 0), new GearCost("Carrot", 1, 0) }
        };

        public static readonly FoodPiece SeersPorridge = new FoodPiece
        {
            Prefab = "EE_Food_SeersPorridge", Base = "TurnipStew",
            Bundle = "ee_food_blackforest",
            Asset = "ee_food_seersporridge", Word = "ee_food_seersporridge",
            Health = 15f, Stamina = 8f, Eitr = 45f, Seconds = 1800f, Regen = 2f,
            RecipeBeside = "DeerStew",
            Cost = new[] { new GearCost("Blueberries", 4, 0), new GearCost("Thistle", 2, 0), new GearCost("Honey", 1, 0) }
        };

        /// <summary>
        /// Swamp foods start here, and all three give 18 health.
        /// </summary>
        public static readonly FoodPiece TurnipCrisps = new FoodPiece
        {
            Prefab = "EE_Food_TurnipCrisps", Base = "BoarJerky",
            Bundle = "ee_food_swamp",
            Asset = "ee_food_turnipcrisps", Word = "ee_food_turnipcrisps",
            Health = 18f, Stamina = 18f, Eitr = 18f, Seconds = 900f, Regen = 1f,
            RecipeBeside = "TurnipStew", Makes = 2,
            Cost = new[] { new GearCost("Turnip", 3, 0), new GearCost("Thistle", 1, 0) }
        };

        public static readonly FoodPiece BloodDraught = new FoodPiece
        {
            Prefab = "EE_Food_BloodDraught", Base = "CarrotSoup",
            Bundle = "ee_food_swamp",
            Asset = "ee_food_blooddraught", Word = "ee_food_blooddraught",
            Health = 18f, Stamina = 9f, Eitr = 50f, Seconds = 1500f, Regen = 2f,
            RecipeBeside = "TurnipStew",
            Cost = new[] { new GearCost("Bloodbag", 2, 0), new GearCost("Thistle", 2, 0), new GearCost("Turnip", 1, 0) }
        };

        public static readonly FoodPiece MireStew = new FoodPiece
        {
            Prefab = "EE_Food_MireStew", Base = "TurnipStew",
            Bundle = "ee_food_swamp",
            Asset = "ee_food_mirestew", Word = "ee_food_mirestew",
            Health = 18f, Stamina = 9f, Eitr = 55f, Seconds = 1800f, Regen = 2f,
            RecipeBeside = "TurnipStew",
            Cost = new[] { new GearCost("Turnip", 3, 0), new GearCost("Bloodbag", 1, 0), new GearCost("MushroomYellow", 1, 0) }
        };

        /// <summary>
        /// Both mountain foods use FreezeGland and give 22 health.
        /// </summary>
        public static readonly FoodPiece GlacierTea = new FoodPiece
        {
            Prefab = "EE_Food_GlacierTea", Base = "CarrotSoup",
            Bundle = "ee_food_mountains",
            Asset = "ee_food_glaciertea", Word = "ee_food_glaciertea",
            Health = 22f, Stamina = 11f, Eitr = 60f, Seconds = 1500f, Regen = 2f,
            RecipeBeside = "OnionSoup",
            Cost = new[] { new GearCost("Onion", 2, 0), new GearCost("FreezeGland", 1, 0), new GearCost("Honey", 1, 0), new GearCost("Thistle", 1, 0) }
        };

        public static readonly FoodPiece WolfheartStew = new FoodPiece
        {
            Prefab = "EE_Food_WolfheartStew", Base = "TurnipStew",
            Bundle = "ee_food_mountains",
            Asset = "ee_food_wolfheartstew", Word = "ee_food_wolfheartstew",
            Health = 22f, Stamina = 11f, Eitr = 65f, Seconds = 1800f, Regen = 2f,
            RecipeBeside = "OnionSoup",
            Cost = new[] { new GearCost("WolfMeat", 1, 0), new GearCost("Onion", 3, 0), new GearCost("FreezeGland", 2, 0) }
        };

        public static readonly FoodPiece CandiedCloudberries = new FoodPiece
        {
            Prefab = "EE_Food_CandiedCloudberries", Base = "BoarJerky",
            Bundle = "ee_food_plains",
            Asset = "ee_food_candiedcloudberries", Word = "ee_food_candiedcloudberries",
            Health = 25f, Stamina = 25f, Eitr = 25f, Seconds = 900f, Regen = 1f,
            RecipeBeside = "BloodPudding", Makes = 2,
            Cost = new[] { new GearCost("Cloudberry", 4, 0), new GearCost("Honey", 1, 0) }
        };

        /// <summary>
        /// Regen reaches 3 only for the two plains eitr foods.
        /// </summary>
        public static readonly FoodPiece LoxMarrowBroth = new FoodPiece
        {
            Prefab = "EE_Food_LoxMarrowBroth", Base = "CarrotSoup",
            Bundle = "ee_food_plains",
            Asset = "ee_food_loxmarrowbroth", Word = "ee_food_loxmarrowbroth",
            Health = 25f, Stamina = 12f, Eitr = 70f, Seconds = 1500f, Regen = 3f,
            RecipeBeside = "BloodPudding",
            Cost = new[] { new GearCost("LoxMeat", 1, 0), new GearCost("Cloudberry", 2, 0), new GearCost("BarleyFlour", 3, 0) }
        };

        public static readonly FoodPiece SunbarleyPorridge = new FoodPiece
        {
            Prefab = "EE_Food_SunbarleyPorridge", Base = "TurnipStew",
            Bundle = "ee_food_plains",
            Asset = "ee_food_sunbarleyporridge", Word = "ee_food_sunbarleyporridge",
            Health = 25f, Stamina = 12f, Eitr = 75f, Seconds = 1800f, Regen = 3f,
            RecipeBeside = "BloodPudding",
            Cost = new[] { new GearCost("BarleyFlour", 4, 0), new GearCost("Cloudberry", 3, 0), new GearCost("Honey", 1, 0) }
        };

        /// <summary>
        /// A food defined above but left out of this array is not in All.
        /// </summary>
        public static readonly IReadOnlyList<FoodPiece> All = new[]
        {
            DandelionMash, CandiedThistle, GlowcapBroth, SeersPorridge,
            TurnipCrisps, BloodDraught, MireStew,
            GlacierTea, WolfheartStew,
            CandiedCloudberries, LoxMarrowBroth, SunbarleyPorridge
        };
    }
}
