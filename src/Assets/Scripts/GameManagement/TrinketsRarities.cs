using System.Collections.Generic;
using UnityEngine;

public class TrinketsRarities : MonoBehaviour
{
    // Rarity title -> rarity number (1 is the rarest)
    public static Dictionary<string, int> keys = new Dictionary<string, int>()
    {
        {"Legendary", 1},
        {"Rare", 2},
        {"Uncommon", 3},
        {"Common", 4},
    };

    // Rarity number -> Title, Chance (out of 100, all four add up to 100), Cost (gold) and Color of the card
    public static Dictionary<int, Dictionary<string, object>> Rarities = new Dictionary<int, Dictionary<string, object>>()
    {
        {1, new Dictionary<string, object>(){
            {"Title", "Legendary"},
            {"Chance", 5},
            {"Cost", 16},
            {"Color", new Color(1f, 0.71f, 0.05f)}
        } },
        {2, new Dictionary<string, object>(){
            {"Title", "Rare"},
            {"Chance", 15},
            {"Cost", 12},
            {"Color", new Color(0.2f, 0.4f, 1f)}
        } },
        {3, new Dictionary<string, object>(){
            {"Title", "Uncommon"},
            {"Chance", 30},
            {"Cost", 8},
            {"Color", new Color(0.2f, 0.8f, 0.2f)}
        } },
        {4, new Dictionary<string, object>(){
            {"Title", "Common"},
            {"Chance", 50},
            {"Cost", 5},
            {"Color", new Color(0.7f, 0.7f, 0.7f)}
        } },
    };
}
