using UnityEngine;

/// <summary>
/// IMGUI shop demo over GFInventory. It shows buy and use buttons per product, plus two reward
/// buttons limited to once per 10 s.
/// </summary>
public class TestInventory : MonoBehaviour 
{
	private int awardItem = 0;
	private float lastAwesome = -10;

	public void OnGUI () 
	{
		GFInventory inventory = GFInventory.instance;

		GUILayout.BeginVertical();

		foreach (GFProduct prod in inventory.products) 
		{
		    GUILayout.BeginHorizontal();

		    if (prod.texture)
    			GUILayout.Label(prod.texture);

		    GUILayout.Label(prod.name);

		    GUILayout.BeginVertical();

                GUILayout.Label("Buy");

    		    // A positive gamecoins value is a gold price. A negative one labels a gold pack,
    		    // so -100 shows "purchase 100 GOLD". Zero offers no gold option.
    		    if (prod.gamecoins > 0) 
    		    {
        			if (inventory.gamecoins >= prod.gamecoins) 
        			{
        			    if (GUILayout.Button(prod.gamecoins + " GOLD"))
        					inventory.BuyItemWithGameCoins(prod);
        			} 
        			else 
        			    GUILayout.Label("Not enough gold (need " + prod.gamecoins + ")");
    		    } 
    		    else if (prod.gamecoins < 0) 
    			    GUILayout.Label("purchase " + (-prod.gamecoins) + " GOLD");
    		    
    		    if (prod.credits > 0 && GUILayout.Button(prod.credits + " CREDITS"))
    				inventory.BuyItemWithCredits(prod);

		    GUILayout.EndVertical();

		    // USE appears only when at least one is held.
		    int numItems = inventory.GetAmountInInventory(prod);
		    if (numItems > 0) 
		    {
    			GUILayout.Label(numItems + " in bag");
    			if (GUILayout.Button("USE"))
    			    inventory.UseItem(prod);
		    }

		    GUILayout.EndHorizontal();
		}

		GUILayout.EndVertical();

		// Both reward buttons share lastAwesome, so using either hides both for 10 s. Starting at
		// -10 shows them from the start.
		if (Time.time - lastAwesome > 10.0f) // ignore fast clicks. last awesome less than 10 secs ago
		{
		    // won 100 gold for being awesome ... or d being able to click a button (?!?!?!?!)
		    if (GUI.Button(new Rect(Screen.width - 260, Screen.height - 60  , 250, 50), "Do something awesome for 100 Gold")) 
		    {
				inventory.AwardGameCoins(100);
				lastAwesome = Time.time;
		    }

		    // Steps past at most one gold pack per frame, and the modulo wraps back to index 0.
		    if (inventory.products[awardItem].gamecoins < 0) // only avalible for purchase products (-1 means negative symbol does not need to exist).
				awardItem = (awardItem + 1) % inventory.products.Count;

		    // get an item but you have to do something fun ... or be able to click
		    if (inventory.products[awardItem].gamecoins >= 0 && 
				GUI.Button(new Rect(Screen.width - 260, Screen.height - 120, 250, 50), "Quest for '" + inventory.products[awardItem].name + "'")) 
		    {
				inventory.AwardItem(inventory.products[awardItem]);
				lastAwesome = Time.time;
				// Moves on so the next quest offers another product.
				awardItem = (awardItem + 1) % inventory.products.Count;
		    }
		}

		GUI.Label(new Rect(Screen.width - 110, 10, 100, 30), "GOLD: " + GFInventory.instance.gamecoins);
	}
  
  
}
