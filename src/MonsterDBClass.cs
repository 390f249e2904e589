/*
 * Plain data record for one monster, with one settable property per stat and no logic;
 * MonsterDBListViewAdapter reads its name, level and image for each row.
 */
namespace ROMHelper
{
    class MonsterDBClass
    {
        public int MONSTER_ID { get; set; }
        public string MONSTER_NAME { get; set; }
        public int MONSTER_LEVEL { get; set; }
        public string MONSTER_TYPE { get; set; }
        public string MONSTER_RACE { get; set; }
        public string MONSTER_ELEMENT { get; set; }
        public string MONSTER_SIZE { get; set; }
        public int MONSTER_BASE_EXP { get; set; }
        public int MONSTER_JOB_EXP { get; set; }
        public int MONSTER_ATK { get; set; }
        public int MONSTER_MATK { get; set; }
        public int MONSTER_DEF { get; set; }
        public int MONSTER_MDEF { get; set; }
        public int MONSTER_HP { get; set; }
        public int MONSTER_HIT { get; set; }
        public int MONSTER_FLEE { get; set; }
        public int MONSTER_MOVE_SPEED { get; set; }
        /// <summary>
        /// Attack speed is the only fractional stat; every other number is whole.
        /// </summary>
        public double MONSTER_ATK_SPEED { get; set; }
        public string MONSTER_LOCATION { get; set; }
        public string MONSTER_CARD_EFFECT { get; set; }
        public string MONSTER_DROP { get; set; }
        public string MONSTER_IMAGE { get; set; }
        public string MONSTER_CARD_IMAGE { get; set; }
    }
}
