/*
 * Serializable value types shared by map and loot code: map kinds, loot kinds, a loot with its
 * rate, saved stars and star counters.
 */
using System;
using UnityEngine;

[Serializable]
public class PVE
{
	public enum MapType
	{
		World,
		Floor,
		Stage,
        /// <summary>
        /// None is declared last, so default(MapType) is World, which is why MapSetting sets None
        /// explicitly.
        /// </summary>
        None
	};

    public enum LootType
    {
        Chest,
        Stuff,
        Spirit,
        Jinrai,
        PassiveBonus,
        None,
    }
    [Serializable] public struct Loot
    {
        public EmailsS.Attachment reward;
        public Single rate;
    };
    [Serializable] public struct StarsSave
    {
        public Int32 stageID;
        public Int32 stars;
    };

	[Serializable] public struct StarsStatus
	{
		public Int32 total;
		public Int32 current;
		public Int32 required;
	};
	[Serializable] public struct ParentLiteInfo
	{
		public String name;
		public Int32 id;
	};
}
