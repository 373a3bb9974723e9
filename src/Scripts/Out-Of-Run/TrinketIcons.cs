/*
 * Shows a trinket's sprite on this icon and, while the pointer is over it, copies that trinket's
 * texts from TriketsInfo.Trinkets into the shared info panel and shows the panel; setSprite must
 * run first, since it stores the ID that OnPointerEnter looks up.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TrinketIcons : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject trinketInfo; // the info panel, set by ShopUI
    string TrinketID;

    public void setSprite(string trinketID)
    {
        TrinketID = trinketID;
        GetComponent<Image>().sprite = Resources.Load<Sprite>(TriketsInfo.Trinkets.GetValueOrDefault(trinketID).GetValueOrDefault("Image"));
    }

    // Shows the trinket's info while the pointer is over the icon
    public void OnPointerEnter(PointerEventData eventData)
    {
        Dictionary<string, string> trinket = TriketsInfo.Trinkets.GetValueOrDefault(TrinketID);
        foreach (string field in new string[] { "Title", "Description", "Pros", "Cons" })
        {
            // Each field name must match a direct child of the panel that carries a Text.
            trinketInfo.transform.Find(field).GetComponent<Text>().text = trinket.GetValueOrDefault(field);
        }
        trinketInfo.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        trinketInfo.SetActive(false);
    }
}
