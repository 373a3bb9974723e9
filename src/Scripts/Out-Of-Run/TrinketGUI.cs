using UnityEngine;

public class TrinketGUI : MonoBehaviour
{
    public string Trinket_ID; // set by ShopUI when the card is generated

    // The card's button: buys (or picks) this trinket
    public void Purchase()
    {
        GetComponentInParent<ShopUI>().gameHandler.OnTrinketPurchase(this);
    }
}
