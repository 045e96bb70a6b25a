// Part of the product's control library (Simple.ControlLibrary): a value read out of JSON for a
// "%JSONpath%" field template, as "%XMLpath%" reads XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Simple.FileFunctions;

namespace Simple.ControlLibrary
{
    public static class JSON
    {
        /// <summary>
        /// The value at the template's path ("%JSONcustomer.name%", "%JSONlines[1].amount%") in the
        /// JSON text, or in the .json file the value names; empty when the path leads nowhere,
        /// the error's message when the JSON can't be read.
        /// </summary>
        public static string GetValue(string json, string template)
        {
            try
            {
                var path = Regex.Replace(template ?? string.Empty, "^%JSON", string.Empty, RegexOptions.IgnoreCase).TrimEnd('%');
                var text = (json ?? string.Empty).TrimStart();
                if (!text.StartsWith("{") && !text.StartsWith("[") && json.IsFullPath())
                {
                    if (!FileTypes.IsInType(json, new string[] { "json" })) { json = FileTypes.SetType(json, "json"); }
                    if (!File.Exists(json)) { return string.Empty; }
                    json = File.ReadAllText(json);
                }
                object node = new JavaScriptSerializer().DeserializeObject(json);
                foreach (Match step in Regex.Matches(path, @"([^.\[\]]+)|\[(\d+)\]"))
                {
                    if (step.Groups[2].Success)
                    {
                        var list = node as IList;
                        var i = int.Parse(step.Groups[2].Value);
                        node = list != null && i < list.Count ? list[i] : null;
                    }
                    else
                    {
                        var map = node as IDictionary<string, object>;
                        object next = null;
                        if (map != null) { map.TryGetValue(step.Groups[1].Value, out next); }
                        node = next;
                    }
                    if (node == null) { return string.Empty; }
                }
                return node is IDictionary<string, object> || node is IList ? new JavaScriptSerializer().Serialize(node) : Convert.ToString(node, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex) { return ex.Message; }
        }
    }
}
