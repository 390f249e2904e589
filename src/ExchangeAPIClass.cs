/*
 * Plain data classes that Newtonsoft.Json fills from the price API's JSON array. Each
 * ExchangeAPIClass item carries a name, an image value, a global_sea_diff number and two server
 * blocks, Sea and Global. Each block holds week, month and all-time series of snap/price/time
 * points, plus a latest price and latest time. Sea uses the types ending in 2 and Global the
 * unnumbered ones, though each pair has the same members. The lowercase property names are matched
 * to the JSON keys as written.
 */
using System;
using System.Collections.Generic;

namespace ROMHelper
{
    public class ExchangeAPIClass
    {
        public string name { get; set; }
        public int type { get; set; }
        /// <summary>
        /// Typed as object because FragmentExchange only calls ToString on it, falling back to
        /// "Blank" when it is null.
        /// </summary>
        public object image { get; set; }
        public double global_sea_diff { get; set; }
        public Global global { get; set; }
        public Sea sea { get; set; }
    }

    public class Sea
    {
        public Week2 week { get; set; }
        public Month2 month { get; set; }
        public All2 all { get; set; }
        /// <summary>
        /// Latest price as a whole number. The list row formats it with MyHelperClass.moneyFormator
        /// and a " Z" suffix.
        /// </summary>
        public int latest { get; set; }
        public DateTime latest_time { get; set; }
    }

    public class Global
    {
        public Week week { get; set; }
        public Month month { get; set; }
        public All all { get; set; }
        public int latest { get; set; }
        public DateTime latest_time { get; set; }
    }

    public class Week
    {
        public List<Datum> data { get; set; }
        public double change { get; set; }
    }

    public class Week2
    {
        public List<Datum2> data { get; set; }
        public double change { get; set; }
    }

    public class Month
    {
        public List<Datum> data { get; set; }
        public double change { get; set; }
    }

    public class Month2
    {
        public List<Datum2> data { get; set; }
        public double change { get; set; }
    }

    public class All
    {
        public List<Datum> data { get; set; }
        public double change { get; set; }
    }

    public class All2
    {
        public List<Datum2> data { get; set; }
        public double change { get; set; }
    }

    public class Datum
    {
        public bool snap { get; set; }
        public int price { get; set; }
        public DateTime time { get; set; }
    }

    public class Datum2
    {
        public bool snap { get; set; }
        public int price { get; set; }
        public DateTime time { get; set; }
    }
}
