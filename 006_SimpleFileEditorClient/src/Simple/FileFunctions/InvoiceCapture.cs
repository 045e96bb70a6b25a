// Member of the product's shared helper library (Simple.FileFunctions) that only 006 calls: tells
// an invoice's line-item header row and names its columns as QuickBooks names them.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Simple.FileFunctions
{
    public static class InvoiceCapture
    {
        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "item", "Item" }, { "product", "Item" }, { "service", "Item" }, { "sku", "Item" }, { "code", "Item" },
            { "description", "Description" }, { "desc", "Description" }, { "details", "Description" },
            { "qty", "Quantity" }, { "quantity", "Quantity" }, { "units", "Quantity" },
            { "rate", "Rate" }, { "price", "Rate" }, { "unit price", "Rate" }, { "each", "Rate" },
            { "amount", "Amount" }, { "total", "Amount" }, { "line total", "Amount" }
        };

        /// <summary>True when every cell of the row is a line-item column heading and one of them is the amount or quantity.</summary>
        public static bool LooksLikeLineItems(string[] row)
        {
            if (row == null || row.Length == 0) { return false; }
            var hasNumber = false;
            foreach (var cell in row)
            {
                string name;
                if (!Names.TryGetValue(Clean(cell), out name)) { return false; }
                hasNumber |= name == "Amount" || name == "Quantity";
            }
            return hasNumber;
        }

        /// <summary>The standard name of each heading; one not known gets Column1, Column2...</summary>
        public static List<string> ColumnNamesFor(string[] row)
        {
            var names = new List<string>();
            for (var i = 0; i < row.Length; i++)
            {
                string name;
                names.Add(Names.TryGetValue(Clean(row[i]), out name) ? name : "Column" + (i + 1).ToString(CultureInfo.InvariantCulture));
            }
            return names;
        }

        private static string Clean(string cell) { return (cell ?? string.Empty).Trim().TrimEnd('.', ':').Trim(); }
    }
}
