// Stands in for the shop server behind GFInventory: <path>index.php?q=<cmd> with form fields,
// answering JSON with every number as a string and an "error" key on a refused call.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Services
{
	class Shop
	{
		static readonly string[] Fields = { "id", "name", "category", "description", "perunit", "image", "gamecoins", "credits", "archived" };
		readonly string file, secret;
		readonly JsonArray products;
		int coins;
		readonly SortedDictionary<int, int> items = new SortedDictionary<int, int>();

		public Shop(string file, string productsFile, string secret)
		{
			this.file = file;
			this.secret = secret;
			products = Server.Load(productsFile).AsArray();
			JsonNode state = Server.Load(file);
			if (state == null) return;
			coins = (int)state["coins"];
			foreach (var kv in state["inventory"].AsObject()) items[int.Parse(kv.Key)] = (int)kv.Value;
		}

		public Reply Handle(string q, NameValueCollection f)
		{
			if (q == "products/list")
			{
				var list = new JsonArray();
				foreach (JsonNode p in products)
				{
					var o = new JsonObject();
					foreach (string k in Fields) o[k] = Server.Str(p, k);
					list.Add(o);
				}
				return Reply.Json(new JsonObject { ["products"] = list });
			}
			if (q == "item/inventory") return Inventory();
			if (q != "item/purchase" && q != "item/use" && q != "item/awarditem" && q != "item/awardcoins") return Error("Unknown call");

			if (!int.TryParse(f["amount"], out int amount) || amount <= 0) return Error("Bad amount");
			JsonNode product = null;
			int id = 0;
			if (q != "item/awardcoins")
			{
				int.TryParse(f["productID"], out id);
				product = products.FirstOrDefault(p => (int)p["id"] == id);
				if (product == null) return Error("Unknown product");
			}
			items.TryGetValue(id, out int held);
			switch (q)
			{
				case "item/purchase":
					int price = (int)product["gamecoins"];
					if (price <= 0 || (int)product["archived"] == 1) return Error("Not for sale with gold");
					if (coins < price * amount) return Error("Not enough gold");
					coins -= price * amount;
					items[id] = held + (int)product["perunit"] * amount;
					break;
				case "item/use":
					if (held < amount) return Error("Not enough items");
					if (held == amount) items.Remove(id); else items[id] = held - amount;
					break;
				case "item/awarditem":
					if (!HashOk(f["amount"] + "-" + f["productID"] + "-" + f["time"], f["hash"])) return Error("Bad hash");
					items[id] = held + amount;
					break;
				case "item/awardcoins":
					if (!HashOk(f["amount"] + "-" + f["time"], f["hash"])) return Error("Bad hash");
					coins += amount;
					break;
			}
			var inv = new JsonObject();
			foreach (var kv in items) inv[kv.Key.ToString()] = kv.Value;
			Server.Save(file, new JsonObject { ["coins"] = coins, ["inventory"] = inv });
			return Inventory();
		}

		Reply Inventory()
		{
			var list = new JsonArray();
			foreach (var kv in items) list.Add(new JsonObject { ["id"] = kv.Key.ToString(), ["amount"] = kv.Value.ToString() });
			return Reply.Json(new JsonObject { ["inventory"] = list, ["coins"] = coins.ToString() });
		}

		// GFInventory.GenerateHash: MD5 of "<message>-<secret>" as lower-case hex.
		bool HashOk(string message, string hash)
		{
			byte[] md5 = MD5.HashData(Encoding.UTF8.GetBytes(message + "-" + secret));
			return string.Equals(System.Convert.ToHexString(md5), hash, System.StringComparison.OrdinalIgnoreCase);
		}

		static Reply Error(string message) => Reply.Json(new JsonObject { ["error"] = message });
	}
}
