/*
 * Keeps a client-side copy of the player's coin balance and item counts, and mirrors every change
 * to a web server. Start launches two coroutines that fetch the product catalogue and the
 * inventory; inventory stays null until the inventory reply arrives. Each method that changes
 * coins or items updates the local state first, then builds form fields and goes through
 * ServerCall. ServerCall wraps the WWW request in a GFInventoryCall, whose Complete coroutine
 * decodes the JSON reply with JSONGF. Credit purchases are instead handed to a page function, and
 * CreditsPurchaseSuccess or CreditsPurchaseFail finish them using the stack key.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Security.Cryptography;

public class GFInventory : MonoBehaviour {
	public GameObject fbObj;
	
	public string path = string.Empty;
	public string testerID = string.Empty;
	public string testServerURL = string.Empty;
	/// <summary>
	/// Appended after a dash to every message in GenerateHash, so an award hash can only be
	/// reproduced by a party holding the same value.
	/// </summary>
	public string hashSecret = "this should be any phrase but the same phrase on both the server config and the unity config";	
	public List<GFProduct> products = new List<GFProduct>();
	
	private static GFInventory _instance;
	public bool persist;

	[HideInInspector]
	public bool initialised = false;
	
	private string debugMessage = string.Empty;
	
	public int gamecoins;
	/// <summary>
	/// Maps product id to count. RefreshInventory replaces it wholesale, and it is null until that
	/// method's first reply.
	/// </summary>
	public IDictionary<int, int> inventory;
	
	public bool debug;
	
	/// <summary>
	/// Holds pending credit purchases under the stack key sent to the page, so a callback can find
	/// which product it refers to.
	/// </summary>
	private IDictionary<string, GFProduct> creditPurchaseStack = new Dictionary<string, GFProduct>();
	
	
	/// <summary>
	/// Found in the scene on first access and then cached; stays null if no GFInventory exists.
	/// GenerateHash and GFInventoryCall reach the hash secret and the debug flag through this
	/// property.
	/// </summary>
	public static GFInventory instance {
	    get {
	        if (_instance == null) {
	            _instance = FindObjectOfType(typeof(GFInventory)) as GFInventory;
	        }
	 
	        return _instance;
	    }
	}
	
	void Start() {
		// The two requests run at the same time, so the products and the inventory may become
		// available in either order.
		StartCoroutine(LoadProductList());
		StartCoroutine(RefreshInventory());
	}
		
	/*
	 * Returns a product from the locals list
	 * but doesn't affect the server or inventory at all.
	 */
	
	public GFProduct GetProduct(int id) {
		return products.Find(delegate(GFProduct i) { return i.id == id; });
	}
	
	/*
	 * Query wether the inventory has a product by its
	 * object and returns the amount of the product in stock
	 */
	 
	public int GetAmountInInventory(GFProduct product) {
		// Returns 0 for products never owned, and also while inventory is still null before the
		// first refresh.
		if(inventory != null && inventory.ContainsKey(product.id))
			return inventory[product.id];
		return 0;
	}
	
	/*
	 * Uses a single item out of the inventory based on the item id.
	 */
	
	public GFInventoryCall UseItem(GFProduct product) {
		return UseItem(product, 1);
	}	
	
	/*
	 * Uses a certain amount of item out of the inventory based on the item id.
	 */
	
	public GFInventoryCall UseItem(GFProduct product, int amount) {
		// Stock is checked and reduced locally before the request is sent. With 3 in stock and
		// amount 5, nothing is sent and null is returned, so callers must test for null.
		if(inventory.ContainsKey(product.id)
				&& inventory[product.id] >= amount ) {
			inventory[product.id] -= amount;
			
			var path = "item/use";
			var postdata = new Dictionary<string, string>();
			postdata.Add("productID", string.Empty + product.id);
			postdata.Add("amount", string.Empty + amount);
			return ServerCall(path, postdata);
		}
		
		return null;
	}
	
	
	/*
	 * Award a single item.
	 */
	
	public GFInventoryCall AwardItem(GFProduct product) {
		return AwardItem(product, 1);
	}	
	
	/*
	 * Award a certain amount of item based on its product id.
	 */
	
	public GFInventoryCall AwardItem(GFProduct product, int amount) {
		string time;
		string hash;
		time = System.DateTime.UtcNow.ToString();
		// The hash covers the amount, the product id and the UTC time string, and the same time
		// string is posted, so a receiver can recompute it. For amount 2 and id 7 the hashed text
		// is 2-7-, then the time, a dash and the secret.
		hash = GenerateHash(amount + "-" + product.id + "-" + time);
		
		if(inventory.ContainsKey(product.id)) {
			inventory[product.id] += amount;
		} else {
			inventory[product.id] = amount;
		}
		
		var path = "item/awarditem";
		var postdata = new Dictionary<string, string>();
		postdata.Add("productID", string.Empty + product.id);
		postdata.Add("amount", string.Empty + amount);
		postdata.Add("hash", string.Empty + hash);
		postdata.Add("time", time);
		return ServerCall(path, postdata);
	}
	
	
	/*
	 * Buy a single item with game coins.
	 */
	
	public GFInventoryCall BuyItemWithGameCoins(GFProduct product) {
		return BuyItemWithGameCoins(product, 1);
	}	
	
	/*
	 * Buy a certain amount of item with game coins.
	 */
	
	public GFInventoryCall BuyItemWithGameCoins(GFProduct product, int amount) {
		// Only products with a positive coin price can be bought this way. The price scales with
		// amount and the stock with perunit: price 50, perunit 10 and amount 2 cost 100 coins and
		// add 20 items.
		if(product.gamecoins > 0 && gamecoins >= product.gamecoins * amount) {
			if(inventory.ContainsKey(product.id)) {
				inventory[product.id] += product.perunit * amount;
			} else {
				inventory[product.id] = product.perunit * amount;
			}
			
			gamecoins -= product.gamecoins * amount;
		
			var path = "item/purchase";
			var postdata = new Dictionary<string, string>();
			postdata.Add("productID", string.Empty + product.id);
			postdata.Add("amount", string.Empty + amount);
			return ServerCall(path, postdata);	
		}
		
		return null;
		
	}
	
	/*
	 * Buy an item with credits, it requires a javascript plugin.
	 */
	
	public void BuyItemWithCredits(GFProduct product) {
		// The key is the UTC time plus the product id; the page passes it back to the success or
		// fail callback.
		string stackKey = System.DateTime.UtcNow.ToString() + "-" + product.id;
		
		debugMessage = "sending credit purchase " + stackKey;
		
		creditPurchaseStack[stackKey] = product; 
		
		// In the editor no page exists, so the purchase is treated as an immediate success.
		if(Application.isEditor) {
			Debug.Log("In editor = not doing the call");
			CreditsPurchaseSuccess(stackKey);
		} else {
			//The second parameter is a stack or identify key so we can account for
			//every item you're trying to buy  
			
			Application.ExternalCall("PlaceOrder",product.id,stackKey,Application.unityVersion);
		}
		
	}
	
	/*
	 * Awards game coins where amount is the number to reward or give to the user.
	 */
	 
	public GFInventoryCall AwardGameCoins(int amount) {
		gamecoins += amount;
		
		string time;
		string hash;
		time = System.DateTime.UtcNow.ToString();
		hash = GenerateHash(amount + "-" + time);
		
		var path = "item/awardcoins";
		var postdata = new Dictionary<string, string>();
		postdata.Add("amount", string.Empty + amount);
		postdata.Add("hash", string.Empty + hash);
		postdata.Add("time", time);
		
		return ServerCall(path, postdata);
	}
	
	/// <summary>
	/// Produces the lowercase hex MD5 of the message with the secret appended. Each byte is padded
	/// to two digits, so 0x0a becomes 0a and the 16 bytes give 32 characters.
	/// </summary>
	private string GenerateHash(string msg) {
		msg = msg + "-" + instance.hashSecret;
		MD5 md5 = MD5.Create();
		byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(msg));
    
    	string hex = string.Empty;
   		for(int i = 0; i < hash.Length; i++) {
   			string s = System.Convert.ToString(hash[i], 16);
   			s = s.PadLeft(2, '0');
   			hex += s;
    	}	
    
    	hex = hex.PadLeft(32,'0');
    	return hex;
	}
	
	
	
	/*
	 * Callback from the external Javascript if the purchase was a success.
	 */
	
	public void CreditsPurchaseSuccess(string stackKey) {
		debugMessage = "credit purchase success: " + stackKey;
		if(creditPurchaseStack.ContainsKey(stackKey)) {
			GFProduct product = creditPurchaseStack[stackKey];
			// A negative gamecoins value marks a coin pack: subtracting it adds coins, so -500
			// raises the balance by 500. Any other product credits one perunit batch of the item.
			// Unlike the other purchase paths, nothing is posted to the server here.
			if(product.gamecoins < 0) {
				gamecoins = gamecoins - product.gamecoins;
			} else if(inventory.ContainsKey(product.id)) {
				inventory[product.id] += product.perunit;
			} else {
				inventory[product.id] = product.perunit;
			}
		} else {
			Debug.Log("Purchase callback with unknown key: '" + stackKey + "'");
		}
	}
	
	/*
	 * Callback from the external Javascript if the purchase failed.
	 */
	
	public void CreditsPurchaseFail(string stackKey) {
		debugMessage = "credit purchase fail: " + stackKey;
		if(creditPurchaseStack.ContainsKey(stackKey)) {
			creditPurchaseStack.Remove(stackKey);
		} else {
			Debug.Log("Purchase fail callback with unknown key: '" + stackKey + "'");
		}
	}
	
	/*
	 * Handles the calls to the server + takes care of all
	 * the appropriate variables.
	 */
	
	public WWW CallServer(string cmd) {
		return CallServer(cmd, null);
	}
	
	/*
	 * Handles the calls to the server + takes care of all
	 * the appropriate variables.
	 */
	
	public WWW CallServer(string cmd, IDictionary<string, string> args) {
		
		// The command travels as the q query parameter: with path api/ and cmd item/use the URL is
		// api/index.php?q=item/use. In the editor the test server URL is put in front, and the
		// test and tester id parameters are appended.
		string url = path + "index.php?q=" + cmd;
		
		if(Application.isEditor) url = testServerURL + url + "&test=true&fbid=" + testerID;
		
		if(debug) Debug.Log("@@@ L_202 URL: " + url );
		
		WWW call;
		// With fields the request is a form POST; without them it is a plain GET.
		if (args != null) {
			string msg = string.Empty;
			WWWForm form = new WWWForm();
			
			foreach(KeyValuePair<string, string> kvp in args) {
				form.AddField(kvp.Key, kvp.Value);
				msg = msg + kvp.Key + "=>" + kvp.Value + "\n";
			}
			
			if(debug) Debug.Log("args: " + msg);
			
			call = new WWW(url, form);
		} else {
			call = new WWW(url);
		}
		
		return call;
	}
	
	/*
	 * Convenience method for sending a server call and tracking its completion
	 */
	
	private GFInventoryCall ServerCall(string path, IDictionary<string, string> fields) {
		// The completion coroutine runs on this component. Callers may poll the returned call's
		// completed flag or yield on its complete coroutine before reading response.
		WWW www = CallServer(path, fields);
		GFInventoryCall call = new GFInventoryCall(path, www);
		call.complete = StartCoroutine(call.Complete());
		return call;
	}
	
	/*
	 * Refreshes the player's inventory.
	 */
	public IEnumerator RefreshInventory () {
		// Get the inventory from the server
		WWW call = CallServer("item/inventory");
		yield return call;
		if(debug) Debug.Log("@@@ L_234 " + call.text);
		
		// Every value comes back as a string, because JSONGF.Decode returns all scalars as text;
		// this is why int.Parse is used below.
		IDictionary<string, object> data = (Dictionary<string, object>)JSONGF.Decode(call.text);
		// Destroy the WWW call to save memory
		call.Dispose();
		
		// A new dictionary is created even when the reply has no inventory key, which leaves the
		// inventory empty rather than keeping the old counts.
		inventory = new Dictionary<int, int>();
		
		if(data.ContainsKey("inventory")) {
			IList<object> productData = data["inventory"] as List<object>;
			foreach(object ob  in productData) {
				Dictionary<string, object> obdata = ob as Dictionary<string, object>;

				int id = int.Parse((string)obdata["id"]);
				int amount = int.Parse((string)obdata["amount"]);
				inventory[id] = amount;
			}	
			
			
			if (debug) {
			print("Activating: FBStore_assignment.cs");
			}

			// The optional fbObj is sent GoLook only after the inventory has been filled.
			if(fbObj){
			fbObj.SendMessage ("GoLook");
			}
			
			
		}
		// The coin balance is overwritten only when the reply includes it.
		if(data.ContainsKey("coins")) {
			gamecoins = int.Parse((string)data["coins"]);
		}
	}	
	
	
	private void SetVars () {
		
	}
	
	
	/*
	 * Loads the product list from the server.
	 */
	
	private IEnumerator LoadProductList () {
		// Get the product list from the server
		WWW call = CallServer("products/list");
		yield return call;
		if(debug) Debug.Log("@@@ L_262 " + call.text);
		
		IDictionary<string, object> data = (Dictionary<string, object>)JSONGF.Decode(call.text);
		// Destroy the WWW call to save memory
		call.Dispose();
		ProcessProductList(data);
	}
	
	/*
	 * Loads the product list in unity editor
	 */
	public void LoadProductListEditor () {
		
		// Get the product list from the server
		WWW call = CallServer("products/list");
		// Spins on the calling thread until the request finishes or 10 seconds of real time pass.
		// After a timeout it still decodes whatever text is present.
		float startTime = Time.realtimeSinceStartup;
		float timeout = 10.0f;
		while(!call.isDone) {
			if((Time.realtimeSinceStartup - startTime) > timeout) break;
		}
		if(debug) Debug.Log("@@@ L_275 " + call.text);
		
		IDictionary<string, object> data = (Dictionary<string, object>)JSONGF.Decode(call.text);
		// Destroy the WWW call to save memory
		call.Dispose();
		
		ProcessProductList(data);
	}	
	
	
	private void ProcessProductList( IDictionary<string, object> data ) {
		if(data.ContainsKey("products")) {
			// Existing product objects are reused by id, so references held elsewhere survive a
			// reload, as do fields the reply does not set, such as texture. Products missing from
			// the reply are dropped.
			List<GFProduct> tmp = products;
			products = new List<GFProduct>();
			// We know that the data object will only contain a products section
			// but there may be multiple products, so we a list.
			IList<object> productData = data["products"] as List<object>;
			foreach(object ob  in productData) {
				Dictionary<string, object> obdata = ob as Dictionary<string, object>;

				int id = int.Parse((string)obdata["id"]);
				GFProduct prod = tmp.Find(delegate(GFProduct i) { return i.id == id; });
				if(prod == null) prod = new GFProduct();
				prod.name = obdata["name"] as string;
				prod.category = obdata["category"] as string;
				prod.credits = int.Parse((string)obdata["credits"]);
				prod.description = obdata["description"] as string;
				prod.gamecoins = int.Parse((string)obdata["gamecoins"]);
				prod.id = int.Parse((string)obdata["id"]);
				prod.image = obdata["image"] as string;
				prod.perunit = int.Parse((string)obdata["perunit"]);
				// The archived flag is true only for the value 1; any other number means false.
				prod.archived = int.Parse((string)obdata["archived"]) == 1;
				products.Add(prod);
			}
		}
	}
	
	public void OnGUI() {
		// Only used for testing.
		if(debug) GUI.Label(new Rect(0, Screen.height - 100, 300, 100), debugMessage);		
	}
}


[System.Serializable]
public class GFProduct : IJSONEncodeable {
	public string name;
	public int id;
	public string description;
	public string category;
	public int perunit;
	public string image;
	public Texture2D texture;
	public int gamecoins;
	public int credits;
	
	public bool archived;
	
	public GFProduct() {
		
	}
	
	//JSON encoded object
	public string ToJSON() {
		// Numbers pass through JSONGF.Encode and so are written as quoted strings, which matches
		// the string values Decode returns. archived is written as 1 or 0.
		IDictionary<string, object> kvp = new Dictionary<string, object>();
		kvp["name"] = name;
		kvp["id"] = id;
		kvp["description"] = description;
		kvp["category"] = category;
		kvp["perunit"] = perunit;
		kvp["image"] = image;
		kvp["gamecoins"] = gamecoins;
		kvp["credits"] = credits;
		kvp["archived"] = archived ? 1 : 0;

		return JSONGF.Encode(kvp); 
	}
	
}


/// <summary>
/// Tracks one server request. completed turns true once the reply is decoded, and error is set when
/// the reply contains an error key.
/// </summary>
public class GFInventoryCall {
	
	public WWW web;
	public Coroutine complete;
	public bool completed = false;
	public string path;
	public IDictionary<string, object> response;
	public bool error = false;
	
	public GFInventoryCall(string cmd, WWW www ) {
		web = www;
		path = cmd;
	}
	
	public IEnumerator Complete() {
		yield return web;
		if(GFInventory.instance.debug) Debug.Log("@@@ L_367 " + web.text);
		response = JSONGF.Decode(web.text);
		web.Dispose();
		if(response.ContainsKey("error")) error = true;
		completed = true;	
	}
	
}
