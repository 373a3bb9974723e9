/*
 * Keeps a static catalogue of trinkets and draws one at random, weighted by rarity. Each trinket
 * is a string key mapped to a dictionary of text fields. The static constructor fills the
 * catalogue once, copying each entry's rarity name from TrinketsRarities.Rarities by integer key.
 * GetRandomTrinket sorts the catalogue into four buckets by that name. It then rolls 1 to 100
 * against cumulative chance bands read from the same TrinketsRarities table and picks one trinket
 * from the winning bucket with equal odds. Both steps read TrinketsRarities, so that table must be
 * usable when this type initialises and whenever a draw is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The class derives from MonoBehaviour, but all of its members here are static, so callers use
/// them through the type name and no component instance is needed.
/// </summary>
public class TriketsInfo : MonoBehaviour
{
    /// <summary>
    /// The catalogue is keyed by an identifier such as "Amazon". Each inner dictionary holds Title,
    /// Rarity, Description, TriggerType, Image, Pros and Cons. The field is public and writable, so
    /// code that replaces or edits it changes what GetRandomTrinket can return. Pros and Cons pack
    /// several points into one string: each point starts with "- ", points are separated by "\n",
    /// and an empty string means there are none.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> Trinkets;
   

    /// <summary>
    /// Returns one catalogue entry, the key with its details, chosen in two stages with the
    /// caller's Random. A weighted roll first picks a rarity band, then a uniform pick chooses a
    /// trinket inside that band. The returned dictionary is the object stored in Trinkets, not a
    /// copy, so changes made through it appear in the catalogue and in later draws.
    /// </summary>
    public static KeyValuePair<string, Dictionary<string, string>> GetRandomTrinket(System.Random r)
    {
        // The four buckets are rebuilt on every call, so edits to Trinkets take effect on the next
        // draw. The cost is one full pass over the catalogue per call.
        List<string> commons = new List<string>();
        List<string> uncommons = new List<string>();
        List<string> rares = new List<string>();
        List<string> legendaries = new List<string>();
        // The loop walks every entry once and adds its key to at most one bucket, because the
        // branches are exclusive.
        foreach(KeyValuePair<string, Dictionary<string, string>> kp in Trinkets)
        {
            // Rarity text is compared exactly and case-sensitively against the four literal names.
            // An entry whose Rarity is missing (GetValueOrDefault then yields null) or spelled any
            // other way joins no bucket and can never be drawn.
            if(kp.Value.GetValueOrDefault("Rarity") == "Common")
            {
                commons.Add(kp.Key);
            }
            else if(kp.Value.GetValueOrDefault("Rarity") == "Uncommon")
            {
                uncommons.Add(kp.Key);
            }
            else if(kp.Value.GetValueOrDefault("Rarity") == "Rare")
            {
                rares.Add(kp.Key);
            }
            else if(kp.Value.GetValueOrDefault("Rarity") == "Legendary")
            {
                legendaries.Add(kp.Key);
            }
        }

        // Each chance is the width of a band on the 1 to 100 roll. The four are read by keys 4, 3,
        // 2 and 1 and paired with the Common, Uncommon, Rare and Legendary buckets in that order.
        int numcommon = (int)TrinketsRarities.Rarities.GetValueOrDefault(4).GetValueOrDefault("Chance");
        int numunco = (int)TrinketsRarities.Rarities.GetValueOrDefault(3).GetValueOrDefault("Chance");
        int numrare = (int)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Chance");
        int numlegend = (int)TrinketsRarities.Rarities.GetValueOrDefault(1).GetValueOrDefault("Chance");
        // Running upper edge of the bands laid out so far. It starts at 0, so the first band
        // begins just above 0.
        int previousNumber = 0;
        // Set once the roll has matched a band, so the loop stops at the top of the next pass.
        bool breaking = false;
        // Random.Next excludes its upper bound, so the roll is an integer from 1 to 100 inclusive.
        int initialNumber = r.Next(1, 101);
        // Stays empty unless the roll falls inside some band; the pick at the end depends on this.
        List<string> availableTrinkets = new List<string>();

        // Lays the four bands end to end in the order Common, Uncommon, Rare, Legendary. Example
        // with chances 50, 30, 15 and 5: the bands are 1–50, 51–80, 81–95 and 96–100. A roll of 63
        // fails the first band (63 > 50) and matches the second (50 < 63 ≤ 80), so an Uncommon is
        // drawn.
        for(int rarity = 0; rarity < 4; rarity++)
        {
            // The flag is checked at the start of a pass, so the matching pass finishes its body
            // before the loop ends. Bands never overlap, so later passes could not match anyway;
            // the flag only skips them.
            if(breaking == true)
            {
                break;
            }
            // Both locals are set in every switch branch before being read below.
            int rarityChance = 0;
            List<string> rarityTrinkets;
            // Maps the loop index to that rarity's chance and bucket. The default branch is not
            // reached for indexes 0 to 3. It gives a zero-width, empty band so that both locals
            // are assigned on every path, as C# requires before they are read.
            switch(rarity)
            {
                case 0:
                rarityChance = numcommon;
                rarityTrinkets = commons;
                break;
                case 1:
                rarityChance = numunco;
                rarityTrinkets = uncommons;
                break;
                case 2:
                rarityChance = numrare;
                rarityTrinkets = rares;
                break;
                case 3:
                rarityChance = numlegend;
                rarityTrinkets = legendaries;
                break;
                default:
                rarityChance = 0;
                rarityTrinkets = new List<string>();
                break;
            }
            // This pass's band is the half-open range from lowerBound (exclusive) to the new
            // previousNumber (inclusive). A chance of 0 gives an empty range that no roll can hit,
            // so that rarity is never picked.
            int lowerBound = previousNumber;
            previousNumber += rarityChance;
            // The strict lower test puts a roll that sits on a boundary, such as 50 in the example
            // above, only in the earlier band.
            if(initialNumber > lowerBound && initialNumber <= previousNumber)
            {
                // availableTrinkets now refers to the bucket list itself, not a copy; both lists
                // are local to this call.
                availableTrinkets = rarityTrinkets;
                breaking = true;
            }
        }

        // r.Next(1, Count + 1) yields 1 to Count, and subtracting 1 gives a valid index, with each
        // member equally likely. If no band matched, Count is 0. That happens when the roll is
        // above the sum of the four chances, or when the matched bucket has no trinkets. Next(1,
        // 1) then returns 1, and reading index 0 throws ArgumentOutOfRangeException.
        int pick = r.Next(1, availableTrinkets.Count + 1);
        var select = availableTrinkets[pick - 1];
        // Every bucketed key was taken from Trinkets during this call, so the lookup returns that
        // key's stored dictionary.
        KeyValuePair<string, Dictionary<string, string>> actual = new KeyValuePair<string, Dictionary<string, string>>(select, Trinkets.GetValueOrDefault(select));
        return actual;
    }

    /// <summary>
    /// Runs once, before the first use of Trinkets or GetRandomTrinket. It reads
    /// TrinketsRarities.Rarities for every entry, so that table must already hold keys 1 to 4, each
    /// with a "Title". Any exception thrown while building the catalogue surfaces as a
    /// TypeInitializationException on first use of this class.
    /// </summary>
    static TriketsInfo()
    {
        // The collection initializers call Add for each pair, so a repeated trinket key or a
        // repeated field name within one entry would throw during construction. Each entry's
        // Rarity is the Title stored under key 1, 2, 3 or 4, the same keys that GetRandomTrinket
        // reads chances from. Drawing sorts by that text, not by the key, so an entry's odds
        // depend on its Title equalling one of the four literal rarity names. Image holds a path
        // string under a "Sprites&Images/" prefix. This class never acts on TriggerType, Pros or
        // Cons.
        Trinkets = new Dictionary<string, Dictionary<string, string>>()
        {
            {"Anal_Beads", new Dictionary<string, string>(){
                {"Title", "Anal Beads"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(1).GetValueOrDefault("Title")},
                {"Description", "Hans Niemann would be proud."},
                {"TriggerType", "Every 3 turn Trigger"},
                {"Image", "Sprites&Images/iconAnalBeads"},
                {"Pros", "- Highlights in green best move every 3."},
                {"Cons", "- So callled 'Free thinkers' when the move recommendation shows up."}
            } },
            
            {"Royal_Affair", new Dictionary<string, string>(){
                {"Title", "Royal Affair"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Title")},
                {"Description", "Why are mommy and daddy fighting?"},
                {"TriggerType", "On 10 consecutive turn Trigger"},
                {"Image", "Sprites&Images/drawing"},
                {"Pros", "- Produces pawn when king and queen are adjacent for 10 turns\n- Produces Knight instead if amazon is adjacent"},
                {"Cons", "- Does not produce anything if no adjacent square from the king are free."}
            } },
            
            {"The_Senate", new Dictionary<string, string>(){
                {"Title", "The Senate"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(3).GetValueOrDefault("Title")},
                {"Description", "Give immediate emergency powers to the supreme chancellor."},
                {"TriggerType", "Round Start Trigger"},
                {"Image", "Sprites&Images/Senate"},
                {"Pros", "- Replaces one of your rook into a chancellor at the start of the round.\n- Prioritizes the queenside rook."},
                {"Cons", "- Looses the ability to castle with the transformed rook."}
            } },
            
            {"Wazir_Upgrade", new Dictionary<string, string>(){
                {"Title", "Wazir of Oz"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(4).GetValueOrDefault("Title")},
                {"Description", "Goofy ahh piece"},
                {"TriggerType", "Pawn Move 2 Trigger"},
                {"Image", "Sprites&Images/Wazir"},
                {"Pros", "- Moving a pawn 2 squares forward leaves behind a Wazir\n- Wazirs moves and captures 1 square orthogonally\n- Interaction can be done twice throughout the round.\n- Effect Untraceable by stockfish."},
                {"Cons", "- Wazirs looses the ability to be captured 'En-Passant'\n- Wazirs looses the ability to capture 'En-Passant'\n- Wazirs looses the ability to capture diagonally\n- Wazirs can no longer move 2 square forward on their first move"}
            } },
            
            {"Ferz_Curse", new Dictionary<string, string>(){
                {"Title", "The Curse of the Ferz"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(4).GetValueOrDefault("Title")},
                {"Description", "Goofy ahh piece"},
                {"TriggerType", "Round Start Trigger"},
                {"Image", "Sprites&Images/ferz"},
                {"Pros", "- Replaces both black and white queens with Ferz.\n- Does not replace Amazons"},
                {"Cons", "- Ferz cannot reproduce with the king'\n- Ferz move 1 square diagonally\n- Ferz cannot promote\n- Ferz are worth 1 coin"}
            } },
            
            {"Super_Pawnian", new Dictionary<string, string>(){
                {"Title", "The Legendary Super Pawnian"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Title")},
                {"Description", "The warrior that appears once every thousand years!"},
                {"TriggerType", "Round Start Trigger"},
                {"Image", "Sprites&Images/SuperPawn"},
                {"Pros", "- Replaces one random pawn by a Super Pawn.\n- Super Pawns move and capture 1 square orthogonally or diagonally forward.\n- Super Pawns can move 2 squares on their first move\n- Super Pawns can capture other pawns 'En-Passant'\n- Super Pawns promote to any fairy chess pieces"},
                {"Cons", "- Super Pawns can be captured 'En-Passant'"}
            } },
            
            {"Field_Promotion", new Dictionary<string, string>(){
                {"Title", "Field Promotion"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Title")},
                {"Description", "From soldier to General!"},
                {"TriggerType", "Round Start Trigger"},
                {"Image", "Sprites&Images/General"},
                {"Pros", "- Replaces the king's pawn by a general. If the pawn was transformed into something else, a random pawn is selected.\n- Generals move and capture like a king and a knight.\n- Generals cannot be captured 'En-Passant'."},
                {"Cons", "- Generals cannot capture 'En-Passant'\n- Generals cannot be promoted.\n- Generals cannot castle."}
            } },
            
            {"From_Desert", new Dictionary<string, string>(){
                {"Title", "Friend From the Desert"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(3).GetValueOrDefault("Title")},
                {"Description", "Neigh..."},
                {"TriggerType", "Round Start Trigger"},
                {"Image", "Sprites&Images/Camel"},
                {"Pros", "- Replaces the a knight by a Camel.\n- Prioritizes queenside knight.\n- Camels move in a very big L shape (3,2)"},
                {"Cons", ""}
            } },

            {"Double_Trouble", new Dictionary<string, string>(){
                {"Title", "Prepare for trouble!"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Title")},
                {"Description", "And make it double!"},
                {"TriggerType", "Round Start Trigger"},
                {"Image", "Sprites&Images/Wildabeest"},
                {"Pros", "- Replaces knights and camels by Wildbeests.\n- Wildbeests move like a Camel and a Knight."},
                {"Cons", "- Requires to have 1 knight and 1 camel on the board."}
            } },

            {"Holy_Light", new Dictionary<string, string>(){
                {"Title", "Holy Light"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Title")},
                {"Description", "Once a persecutor, now a preacher."},
                {"TriggerType", "Half Turn Trigger"},
                {"Image", "Sprites&Images/HolyLight"},
                {"Pros", "- 20% chance (doesn't stack) to replace any Dragon bishop with an Archbishop each half turn.\n- 100% chance to save the king from resignation if transformed into Dragon Bishop.\n- Archbishops move like a knight and a bishop.\n- Effect Untraceable by stockfish."},
                {"Cons", "- Cannot replace normal bishops"}
            } },

            {"Dragon_Egg", new Dictionary<string, string>(){
                {"Title", "Dragon Egg"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(4).GetValueOrDefault("Title")},
                {"Description", "Late Bloomer"},
                {"TriggerType", "On round start Trigger"},
                {"Image", "Sprites&Images/DragonEgg"},
                {"Pros", "- Replaces 1 bishop by 1 Dragon Bishop. If no bishops are present, replace a pawn \n- Dragon Bishops move like a bishop and half a horse."},
                {"Cons", "- If no pawns can be replaced, Replaces the King causing resignation."}
            } },

            {"Amazon", new Dictionary<string, string>(){
                {"Title", "Amazon Prime"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(1).GetValueOrDefault("Title")},
                {"Description", "Your queen’s been shopping—welcome to Amazon Prime."},
                {"TriggerType", "On round start Trigger"},
                {"Image", "Sprites&Images/Amazon"},
                {"Pros", "- Replaces 1 Queen by 1 Amazon \n- Amazon moves like a queen and a knight"},
                {"Cons", "- Raises Stockfish Skill Level by 3."}
            } },

            {"ICBM", new Dictionary<string, string>(){
                {"Title", "INTER-CONTINENTAL BALLISTIC MISSILE"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(1).GetValueOrDefault("Title")},
                {"Description", "The countdown as begun..."},
                {"TriggerType", "On 8th turn Trigger"},
                {"Image", "Sprites&Images/ICBM"},
                {"Pros", "- On turn 8, the queen (and amazon) explode upon capturing in a 3x3 radius.\n- Effect untraceable by stockfish."},
                {"Cons", "- Queen (and amazon) must be on D1 on the last turn to trigger."}
            } },

            {"IlVanticano", new Dictionary<string, string>(){
                {"Title", "Il Vanticano"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(3).GetValueOrDefault("Title")},
                {"Description", "New move just dropped..."},
                {"TriggerType", "Il Vaticano Trigger"},
                {"Image", "Sprites&Images/IlVaticano"},
                {"Pros", "- Having the following setup : BppB allows for an Il Vanticano\n- On Il Vanticano : doubles your coins and captures both pawns.\n- Can be executed with either Dragon Bishop or archbishop.\n- Effect untraceable by stockfish."},
                {"Cons", "- Il Vanticano must be setup."}
            } },

            {"IlVanticanoBOOM", new Dictionary<string, string>(){
                {"Title", "Explosive Il Vanticano"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(1).GetValueOrDefault("Title")},
                {"Description", "KABOOM..."},
                {"TriggerType", "Il Vaticano Trigger"},
                {"Image", "Sprites&Images/IlVaticanoBoom"},
                {"Pros", "- On Vanticano : explodes both bishop in a 3x3 radius.\n- Effect untraceable by stockfish."},
                {"Cons", "- Il Vanticano must be setup.\n- Discovered checks from explosion counts as checkmate.\n- Must have unlocked Il Vanticano Upgrade"}
            } },

            {"Minefield", new Dictionary<string, string>(){
                {"Title", "Minefield"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Title")},
                {"Description", "Be careful what you capture..."},
                {"TriggerType", "Half Turn Trigger"},
                {"Image", "Sprites&Images/Minefield"},
                {"Pros", "- On White's turn : 15% chance to make every black piece a landmine.\n- On piece capture while effect is active : Explodes capturing piece in a 3x3 radius.\n- Effect untraceable by stockfish.\n- Having multiple rolls the 15% chance N amount of times."},
                {"Cons", "- Discovered checks from explosion counts as checkmate"}
            } },

            {"EvilBeads", new Dictionary<string, string>(){
                {"Title", "Evil Anal Beads"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(3).GetValueOrDefault("Title")},
                {"Description", "Idk what Hans Niemen would think about that..."},
                {"TriggerType", "Every 8th turn"},
                {"Image", "Sprites&Images/EvilBeads"},
                {"Pros", "- 15% chance to give best move.\n- Stacks add 5% chance \n- Highlights move in orange"},
                {"Cons", "- 85% chance to give worst move \n- Stacks removes 5% chance"}
            } },

            {"chainReaction", new Dictionary<string, string>(){
                {"Title", "Chain Reaction"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Title")},
                {"Description", "Cool guys don't look at explosions..."},
                {"TriggerType", "On piece explosion"},
                {"Image", "Sprites&Images/ChainReaction"},
                {"Pros", "- 30% exploded target explodes again\n- +5% on stack\n- chain explosion triggers only once per exploded piece"},
                {"Cons", "- Raises Stockfish level by 1 per stack"}
            } },

            {"ExplosiveEntrance", new Dictionary<string, string>(){
                {"Title", "Explosive Entrance"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(3).GetValueOrDefault("Title")},
                {"Description", "Make way for promotion"},
                {"TriggerType", "On Pawn Promotion"},
                {"Image", "Sprites&Images/ExplosiveEntrance"},
                {"Pros", "- Explodes promoted pieces in a 3x3 radius\n- The promoted Queen/Amazon is immuned"},
                {"Cons", "- Black's queen is invulnerable to explosion"}
            } },

            {"ArchBlessing", new Dictionary<string, string>(){
                {"Title", "Blessing of the Arch"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(3).GetValueOrDefault("Title")},
                {"Description", "Divine flames do not burn the blessed"},
                {"TriggerType", "Passive"},
                {"Image", "Sprites&Images/[Image]"},
                {"Pros", "- Archbishops are now immune to explosions"},
                {"Cons", "- Black Archbishops are also immuned"}
            } },

            {"DragonHoard", new Dictionary<string, string>(){
                {"Title", "Dragon hoard"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(3).GetValueOrDefault("Title")},
                {"Description", "Keeper of wealth"},
                {"TriggerType", "Every 3rd move of unmoved Dragon Bishops"},
                {"Image", "Sprites&Images/DragonHoard"},
                {"Pros", "- Gain 1 gold on every 3rd move that a dragon bishop hasnt moved\n- +1 gold per stack"},
                {"Cons", "- having Black bishops on the board nullifies effects"}
            } },

            {"EasierPromotion", new Dictionary<string, string>(){
                {"Title", "Easier Promotion"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Title")},
                {"Description", "Easy game, Easy life"},
                {"TriggerType", "Passive"},
                {"Image", "Sprites&Images/EasyPromotion"},
                {"Pros", "- Lowers the required rank of promotion by 1\n- Stacks lowers by +1"},
                {"Cons", "- Perk applies to black as well"}
            } },

            {"moreGold", new Dictionary<string, string>(){
                {"Title", "Not Enough Gold"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(4).GetValueOrDefault("Title")},
                {"Description", "+1 gold for everyone!"},
                {"TriggerType", "Passive"},
                {"Image", "Sprites&Images/MoreGold"},
                {"Pros", "- every type of pieces gain 1 point in value"},
                {"Cons", ""}
            } },

            {"PawnShop", new Dictionary<string, string>(){
                {"Title", "Pawn Shop"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(4).GetValueOrDefault("Title")},
                {"Description", "Trade off pieces for gold!"},
                {"TriggerType", "On pawn sold"},
                {"Image", "Sprites&Images/PawnShop"},
                {"Pros", "- +2 Gold per pawn sold\n- Middle click on pawn to sell them\n- Stacks grant +1 gold"},
                {"Cons", "- Black gains additional pawn on start of round\n- Maximum of 3 sales per round"}
             }  },

             {"KingWill", new Dictionary<string, string>(){
                {"Title", "King's will"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(1).GetValueOrDefault("Title")},
                {"Description", "Long live the king."},
                {"TriggerType", "On king capture"},
                {"Image", "Sprites&Images/[Image]"},
                {"Pros", "- Assimilate captured piece to an adjascent square of the king"},
                {"Cons", "- Captured piece gives less coins\n- Black's king gains the same perks"}
             }  },

             {"Vestments", new Dictionary<string, string>(){
                {"Title", "Vestments of Flame"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(3).GetValueOrDefault("Title")},
                {"Description", "Martyrdom isn't subtle."},
                {"TriggerType", "On Archbishop Death"},
                {"Image", "Sprites&Images/Martyrdom"},
                {"Pros", "- Explodes friendly Archbishop when captured in a 3x3 radius\n- Explosion does not affect king"},
                {"Cons", "- Explosions give no coins"}
             }  },

             {"ClericError", new Dictionary<string, string>(){
                {"Title", "Clerical Error"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Title")},
                {"Description", "Lead them towards the light"},
                {"TriggerType", "On Archbishop capture"},
                {"Image", "Sprites&Images/ClericalError"},
                {"Pros", "- 25% chance to convert captured piece as a pawn\n- Converted pieces are summonned adjascent to the king if possible"},
                {"Cons", "- Does not stack"}
             }  },

             {"DragonInvasion", new Dictionary<string, string>(){
                {"Title", "Dragon Invasion"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(1).GetValueOrDefault("Title")},
                {"Description", "They're taking over!"},
                {"TriggerType", "Every 10th turn"},
                {"Image", "Sprites&Images/Invasion"},
                {"Pros", "- Transforms one non-dragon bishop piece into a dragon bishop\n- Doesn't turn king into a dragon bishop until all pieces are converted\n- Stacks"},
                {"Cons", "- Converts king when no other pieces are availible"}
             }  },

            {"HolyTile", new Dictionary<string, string>(){
                {"Title", "Holy Tile"},
                {"Rarity", (string)TrinketsRarities.Rarities.GetValueOrDefault(2).GetValueOrDefault("Title")},
                {"Description", "The remnents of the Archbishops"},
                {"TriggerType", "Every 8th turn"},
                {"Image", "Sprites&Images/HolyTile"},
                {"Pros", "- Archbishops leave a Holy effect on their tile\n- Holy Tiles Transform Dragon bishops into Archbishop\n- Pieces on Holy Tiles are immune from turning into a dragon"},
                {"Cons", ""}
             }  },
        };
    }
    
}
