/*
 * Plain property bags that a JSON deserializer fills from a sheet answer; nothing here parses or
 * checks values. A column that a given sheet lacks leaves its property at the type's default: 0
 * for the int and double properties and null for the strings. A real 0 and a missing value
 * therefore look the same.
 */
using System.Collections.Generic;

namespace ROMHelper
{
    /// <summary>
    /// Root of the sheet service's answer: one Row per sheet line. Every sheet shares the one Row
    /// class, so a sheet fills only the properties of its own columns.
    /// </summary>
    public class sheetToJSONClass
    {
        /// <summary>
        /// Null until something assigns it, so code that reads a response should check it before
        /// looping over the rows.
        /// </summary>
        public List<Row> rows { get; set; }
    }

    public class Row
    {
        //UpdateSheet
        public int version_number { get; set; }
        /// <summary>
        /// A number rather than a bool, so callers compare it with a value instead of testing it as
        /// true or false.
        /// </summary>
        public int force_update { get; set; }
        public string update_feature { get; set; }

        //MessageSheet
        public string message_name { get; set; }
        public int message_version_num { get; set; }
        public string message { get; set; }

        //News_SEA and News_Global
        public string news_date { get; set; }
        public string news_title { get; set; }
        public string news_link { get; set; }

        //monster
        public int monster_id { get; set; }
        public string monster_name { get; set; }
        public int monster_level { get; set; }
        public int monster_hp { get; set; }
        public string monster_type { get; set; }
        public string monster_race { get; set; }
        public string monster_element { get; set; }
        public string monster_size { get; set; }
        public int monster_base_exp { get; set; }
        public int monster_job_exp { get; set; }
        public int monster_atk { get; set; }
        public int monster_matk { get; set; }
        public int monster_def { get; set; }
        public int monster_mdef { get; set; }
        public double monster_atk_speed { get; set; }
        public string monster_location { get; set; }
        public int monster_hit { get; set; }
        public int monster_flee { get; set; }
        public int monster_move_speed { get; set; }
        public string monster_drop { get; set; }
        public string monster_card_effect { get; set; }
        public string monster_image { get; set; }
        public string monster_card_image { get; set; }

        //exp_table
        public int exp_type { get; set; }
        public int exp_level { get; set; }
        /// <summary>
        /// Held as an int, so experience values are limited to 2,147,483,647.
        /// </summary>
        public int exp_exp { get; set; }

        //Guides
        public string guide_name { get; set; }
        public string guide_link { get; set; }
        public string guide_description { get; set; }
        public string guide_type { get; set; }
    }
}
