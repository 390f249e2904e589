// The item price service of the server replacement: searches data/exchange.json by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace Server
{
    internal static class Exchange
    {
        /// <summary>
        /// Items whose name contains the text (or equals it, with exact), each region with its latest
        /// point and its week, month and, for range=all, all history. No match is not found.
        /// </summary>
        public static string Search(string file, string item, bool exact, string range)
        {
            var answer = new JsonArray();
            foreach (JsonObject entry in JsonNode.Parse(File.ReadAllText(file))["items"].AsArray())
            {
                string name = (string)entry["name"];
                bool match = exact ? name == item : name.Contains(item, StringComparison.OrdinalIgnoreCase);
                if (match)
                {
                    answer.Add(new JsonObject
                    {
                        ["name"] = name,
                        ["image"] = entry["image"]?.DeepClone(),
                        ["type"] = entry["type"]?.DeepClone(),
                        ["sea"] = Region(entry["sea"] as JsonArray, range),
                        ["global"] = Region(entry["global"] as JsonArray, range),
                    });
                }
            }
            if (answer.Count == 0)
            {
                throw new FileNotFoundException(item);
            }
            return answer.ToJsonString();
        }

        static JsonObject Region(JsonArray history, string range)
        {
            var points = (history ?? new JsonArray()).Select(p => (JsonObject)p)
                .OrderBy(p => (DateTime)p["time"]).ToList();
            var region = new JsonObject();
            if (points.Count > 0)
            {
                region["latest"] = points[^1]["price"].DeepClone();
                region["latest_time"] = points[^1]["time"].DeepClone();
            }
            DateTime last = points.Count > 0 ? (DateTime)points[^1]["time"] : DateTime.MinValue;
            region["week"] = Period(points.Where(p => (DateTime)p["time"] >= last.AddDays(-7)).ToList());
            region["month"] = Period(points.Where(p => (DateTime)p["time"] >= last.AddDays(-30)).ToList());
            if (range == "all")
            {
                region["all"] = Period(points);
            }
            return region;
        }

        /// <summary>The points, and the change in percent from the first price to the last.</summary>
        static JsonObject Period(List<JsonObject> points)
        {
            double change = 0;
            if (points.Count > 0 && (double)points[0]["price"] != 0)
            {
                change = Math.Round(((double)points[^1]["price"] - (double)points[0]["price"]) / (double)points[0]["price"] * 100, 2);
            }
            return new JsonObject
            {
                ["data"] = new JsonArray(points.Select(p => p.DeepClone()).ToArray()),
                ["change"] = change
            };
        }
    }
}
