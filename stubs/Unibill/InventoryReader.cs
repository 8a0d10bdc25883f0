// Stand-in for Unibill's inventory loading (Unibill.Impl): reads the items of unibillInventory.json.
using System.Collections.Generic;
using System.Text.Json;

namespace Unibill.Impl
{
    public static class InventoryReader
    {
        /// <summary>
        /// Reads {"items":[{"id":..,"name":..,"localizedPriceString":..,"priceInLocalCurrency":1.99,"isoCurrencySymbol":..}]}.
        /// </summary>
        public static PurchasableItem[] Read(string json)
        {
            List<PurchasableItem> items = new List<PurchasableItem>();
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                foreach (JsonElement item in doc.RootElement.GetProperty("items").EnumerateArray())
                {
                    items.Add(new PurchasableItem(
                        item.GetProperty("id").GetString(),
                        item.GetProperty("name").GetString(),
                        item.GetProperty("localizedPriceString").GetString(),
                        item.GetProperty("priceInLocalCurrency").GetDecimal(),
                        item.GetProperty("isoCurrencySymbol").GetString()));
                }
            }
            return items.ToArray();
        }
    }
}
