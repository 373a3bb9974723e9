/*
 * Applies the player's trinkets to a chess round. Each trinket is a string ID in
 * gameHandler.TrinketInv, and for most of them owning extra copies strengthens the effect. At
 * round start, a chain of FEN rewriters swaps letters in the placement field, so pieces begin the
 * round as other types. During play, handlers subscribed in Start to static GameHandler and
 * PlrControls events arm flags, add special moves, spawn or destroy pieces, pay coins and set off
 * explosions. State passes between stages through public fields: charges and flags armed at round
 * or turn start are spent by OnPieceMoves, and ExplosiveResistantPieces is rebuilt each turn for
 * ExplodePiece. Random draws go through gameHandler.r, and most of them also bump
 * gameHandler.randomCount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System;
using System.Linq;
using System.Text.RegularExpressions;

public class GameEventsHandler : MonoBehaviour
{
    // Dependancy Injection
    public GameHandler gameHandler;

    // Trinket specific Field
    public bool ExplosiveQueen;
    /// <summary>
    /// Armed by Minefield_Init at the start of a white turn and cleared by the next white move,
    /// which explodes its destination.
    /// </summary>
    public bool MinefieldActive;
    /// <summary>
    /// Double-step wazir spawns still available. Init_Wazir adds 2 per Wazir_Upgrade copy at each
    /// round start without resetting it, and Wazir_Upgrade spends one per spawn.
    /// </summary>
    public int WazirCount;
    /// <summary>
    /// Consecutive moves after which the white king stood beside a white queen or amazon.
    /// Royal_Affair spawns a piece when this would reach 10, then restarts at 0.
    /// </summary>
    public int Royal_Affair_Count;
    /// <summary>
    /// Latches after the first round start that finds an Amazon trinket, so gameHandler.BlackLevel
    /// is raised by 3 only once while this component lives.
    /// </summary>
    public bool AmazonSkill;
    public AudioSource sfx;
    public AudioClip MinefieldNotification;
    public AudioClip ICBMNotification;
    public GameObject BestMovePrefab;
    public GameObject ExplosionPrefab;
    public GameObject OkayMovePrefab;

    // Trinket that use GameEventHandler's Field (Do not move me!)
    public List<KeyValuePair<string, string>> specialMoveList = new List<KeyValuePair<string, string>>();
    /// <summary>
    /// Markers that Anal_Beads places over the best move's from and to tiles. They are destroyed
    /// and the list emptied on the next piece move.
    /// </summary>
    public List<GameObject> BestMove = new List<GameObject>();
    /// <summary>
    /// Markers that Evil_Beads builds from OkayMovePrefab. They are cleared the same way as
    /// BestMove.
    /// </summary>
    public List<GameObject> OkayMoves = new List<GameObject>();
    /// <summary>
    /// Pieces that ExplodePiece leaves standing. It is cleared at the start of each turn handler
    /// and refilled by the Init methods, so membership only holds for the current turn.
    /// </summary>
    public List<PieceInfo> ExplosiveResistantPieces = new List<PieceInfo>();
    /// <summary>
    /// Percent chance that the Evil beads roll stays harmless. It is recomputed before each roll as
    /// 15 plus 5 for each extra EvilBeads copy.
    /// </summary>
    public int EvilBeadsGoodChance = 15;
    /// <summary>
    /// False only while OnPieceMoves runs its effects. Coroutines and async work started there can
    /// still be running after it flips back to true.
    /// </summary>
    public bool IsDoneWithWhiteTurn = true;
    public int ExplosionsPending; // blasts still to land: white's turn reads the board after them
    /// <summary>
    /// True on a turn where Evil_BeadsTrigger's roll failed. BeforeWhiteTurn then returns -20
    /// instead of 20, and the next piece move clears it.
    /// </summary>
    public bool EvilBeadsTriggerred;
    /// <summary>
    /// Set by Anal_BeadsTrigger on turns where the Anal_Beads interval divides FullMoves. While
    /// true, the Evil beads roll and markers are skipped.
    /// </summary>
    public bool AnalBeadsTriggerred;
    /// <summary>
    /// How many ranks the promotion zone is lowered, from 0 to 3. Set from the EasierPromotion
    /// count and read by Explosive_Entrance.
    /// </summary>
    public int PromotionRankReduced;
    public int BonusGoldOnCapture;
    /// <summary>
    /// Pawn shop sales left this round. PawnShopInit refills it to 3 and each sale spends one.
    /// </summary>
    public int AmountPawnShop;
    /// <summary>
    /// Cleared once AmountPawnShop reaches zero and set again by PawnShopInit.
    /// </summary>
    public bool CanPawnShop;

    /// <summary>
    /// Each += here has a matching -= in OnDestroy, and the two lists must stay in step whenever a
    /// handler is added or removed.
    /// </summary>
    void Start()
    {
        // Subscribing to certain events
        GameHandler.RoundStartTrigger += OnRoundStart;
        GameHandler.BlackTurnTrigger += OnBlackTurn;
        GameHandler.WhiteTurnTrigger += OnWhiteTurn;
        GameHandler.GetSpecialMovesTrigger += GetSpecialMoves;
        GameHandler.PieceMovedTrigger += OnPieceMoves;
        GameHandler.BeforeWhiteTurnTrigger += BeforeWhiteTurn;
        PlrControls.OnPawnShop += PawnShop;
    }

    void OnDestroy()
    {
        // The events are static: a scene loaded again must not keep this handler subscribed
        GameHandler.RoundStartTrigger -= OnRoundStart;
        GameHandler.BlackTurnTrigger -= OnBlackTurn;
        GameHandler.WhiteTurnTrigger -= OnWhiteTurn;
        GameHandler.GetSpecialMovesTrigger -= GetSpecialMoves;
        GameHandler.PieceMovedTrigger -= OnPieceMoves;
        GameHandler.BeforeWhiteTurnTrigger -= BeforeWhiteTurn;
        PlrControls.OnPawnShop -= PawnShop;
    }

    /// <summary>
    /// Rewrites the round's starting FEN by passing it through each trinket transform in turn, so
    /// each one sees the previous result. The order matters. Amazon turns white queens to A before
    /// Ferz_Curse turns every remaining Q or q into a ferz. From_Desert makes the camels that
    /// Double_Trouble needs alongside knights. Dragon_Egg creates the Z letters that Holy_Light
    /// searches for. Field_Promotion and Super_Pawnian both consume P, so the earlier one gets
    /// first pick of the pawns.
    /// </summary>
    private string OnRoundStart(string fen)
    {
        // Wazir charges are added before the FEN is rewritten, so they are ready for the first
        // white move of the round.
        Init_Wazir();

        fen = Amazon(fen);
        fen = Dragon_Egg(fen);
        fen = Holy_Light(fen, false);
        fen = From_Desert(fen);
        fen = Double_Trouble(fen);
        fen = Field_Promotion(fen);
        fen = Super_Pawnian(fen);
        fen = Ferz_Curse(fen);
        fen = The_Senate(fen);

        // These two only set counters for the round and leave the FEN untouched.
        EasierPromotionInit();
        PawnShopInit();

        if (!AmazonSkill && gameHandler.TrinketInv.Contains("Amazon"))
        {
            AmazonSkill = true;
            gameHandler.BlackLevel += 3;
        }

        return fen;
    }

    /// <summary>
    /// Prepares a white turn. It rebuilds the explosion shield list, fires the periodic effects
    /// (holy tiles, dragon invasion, hoard payouts, minefield and ICBM arming) and lets the bead
    /// trinkets turn the engine's best move bm into board markers.
    /// </summary>
    private void OnWhiteTurn(string fen, string bm)
    {
        // Must run before the Init calls that refill the list; otherwise pieces shielded on the
        // previous turn would stay shielded.
        ExplosiveResistantPieces.Clear();
        // Holy tiles are marked before DragonInvasion runs, so an archbishop standing on a freshly
        // marked tile is already excluded from the invasion.
        HolyTileInit();
        DragonInvasion();
        Explosive_EntranceInit();
        Minefield_Init();
        ArchBlessingInit();
        VestmentsInit();
        DragonHoardInit();
        ICBM_Init();
        // Evil_Beads skips its markers whenever AnalBeadsTriggerred, which Anal_BeadsTrigger sets,
        // is true, so when that flag is set only the best-move markers appear.
        Anal_Beads(bm, false);
        Evil_Beads(bm, false);
        fen = Holy_Light(fen, true);
    }

    /// <summary>
    /// Prepares a black turn. Only the shield list is rebuilt (black queens, archbishops and the
    /// white king, depending on the trinkets owned), and Holy_Light may convert a white dragon
    /// bishop.
    /// </summary>
    private string OnBlackTurn(string fen)
    {
        ExplosiveResistantPieces.Clear();
        Explosive_EntranceInit();
        ArchBlessingInit();
        VestmentsInit();
        // When Holy_Light converts a piece it returns null, and that null is what this method then
        // returns.
        fen = Holy_Light(fen, true);

        return fen;
    }

    /// <summary>
    /// Evaluates both bead triggers with toggle false so they can arm their flags for the coming
    /// white turn. Returns 20, or -20 when the Evil beads roll went bad.
    /// </summary>
    private int BeforeWhiteTurn()
    {
        int mod = 20;
        Anal_BeadsTrigger(false);
        Evil_BeadsTrigger(false);
        if (EvilBeadsTriggerred)
        {
            mod = -20;
        }

        return mod;
    }

    /// <summary>
    /// The list is rebuilt from empty on each call, so entries from an earlier position never
    /// linger. Both adders also push their target tiles into the pieces' AvailibleMoves.
    /// </summary>
    private void GetSpecialMoves()
    {
        // Clearing Special move list
        specialMoveList.Clear();

        // Adding special move to --> specialMoveList
        AddIlvaticanoSpecialMove();
        AddWazirSpecialMove();
    }

    /// <summary>
    /// Applies every on-move trinket to the move from→to by piece. Pieces of either colour arrive
    /// here, and most effects filter on isWhite themselves. Destination checks look up the tile by
    /// its upper-case name under /Board. Several effects explode or spawn pieces later through
    /// coroutines and awaits, so the board is not final when this returns.
    /// </summary>
    private void OnPieceMoves(string from, string to, PieceInfo piece)
    {
        IsDoneWithWhiteTurn = false;

        HolyTile(to, piece);
        Wazir_Upgrade(from, to, piece);
        IlVanticano(from, to, piece);
        ICBM(to, piece);
        Minefield(to, piece);
        Royal_Affair();
        KingWill(to, piece);
        MoreGold(to, piece);
        // Dragon Trinket has been moved to OnWhiteTurn() as a Precursor fot it's effects to take place
        Anal_Beads(null, true);
        Anal_BeadsTrigger(true);
        Evil_BeadsTrigger(true);
        Explosive_Entrance(to, piece);
        Vestments(to, piece);
        ClerricError(to, piece);

        IsDoneWithWhiteTurn = true;
    }

    // FEN Piece Replacement start here:

    string Dragon_Egg(string fen)
    {
        // Turns white bishops (B) into dragon bishops (Z), one per Dragon_Egg copy, and tops up
        // from white pawns when there are more copies than bishops. Only the placement field
        // fenSplit[0] is edited; FEN_Postfix rebuilds the other five fields, so the input must
        // have all six space-separated fields. Example: with 3 copies, 2 bishops and 5 pawns, both
        // B become Z, one copy remains, and one random P becomes Z. With equal counts every B is
        // replaced; with fewer copies than bishops, random bishops are chosen.
        string TrinketID = "Dragon_Egg";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            #region Regex
            Regex regexB = new Regex("B");
            Regex regexP = new Regex("P");
            #endregion

            #region setting up needed vars
            string originalPiece = "B";
            string originalPiece2 = "P";
            string newPiece = "Z";
            int amountTrinket = gameHandler.TrinketInv.FindAll(trinket => trinket == TrinketID).Count;
            string[] fenSplit = fen.Split(' ');
            string FEN_Postfix = " " + fenSplit[1] + " " + fenSplit[2] + " " + fenSplit[3] + " " + fenSplit[4] + " " + fenSplit[5];
            string FEN_Prefix = fenSplit[0];
            // Splitting into one-character strings keeps the '/' separators and digits in place,
            // so letters can be swapped by index and joined back without converting to squares.
            string[] check_FEN_Prefix = FEN_Prefix.Select(c => c.ToString()).ToArray(); // For checking pieces
            int amountB_fen = regexB.Matches(FEN_Prefix).Count;
            int amountP_fen = regexP.Matches(FEN_Prefix).Count;
            List<int> indexPieceReplacement = new List<int>();
            #endregion

            // Replacing B
            if (amountTrinket > amountB_fen)
            {
                Debug.Log($"Amount of dragon bishop to replace exceeds the amount of bishops availible by {amountTrinket - amountB_fen}");
                FEN_Prefix = FEN_Prefix.Replace(originalPiece, newPiece);
                amountTrinket -= amountB_fen;

                // Replacing P if needed
                if (amountTrinket > amountP_fen)
                {
                    Debug.Log($"Amount of pawns allowed to be replace exceeds the amount requested of {amountTrinket} when only {amountP_fen} pawns are present.\nReplacing king by Dragon bishop...");
                }
                // When copies are left over beyond every pawn and Holy_Light is not owned, the
                // white king is also turned into a dragon bishop.
                if (!gameHandler.TrinketInv.Contains("Holy_Light") && amountTrinket > amountP_fen)
                {
                    FEN_Prefix = FEN_Prefix.Replace("K", newPiece);
                }

                check_FEN_Prefix = FEN_Prefix.Select(c => c.ToString()).ToArray(); // Updating

                // Getting index of pawns avilible to replace
                for (int i = 0; i < check_FEN_Prefix.Length; i++)
                {
                    if (check_FEN_Prefix[i] == originalPiece2)
                    {
                        indexPieceReplacement.Add(i);
                    }
                }
                // Transforming pawn into dragon bishop randomly
                for (int i = 1; i <= amountTrinket && indexPieceReplacement.Count > 0; i++)
                {
                    int index = gameHandler.r.Next(0, indexPieceReplacement.Count);
                    int pieceTransform = indexPieceReplacement[index];
                    gameHandler.randomCount += 1;
                    check_FEN_Prefix[pieceTransform] = newPiece;
                    // Removing by value is sufficient because each position appears in the list
                    // once.
                    indexPieceReplacement.Remove(pieceTransform); // Removing the index of transformed piece to not repeat it
                }
                fen = string.Join("", check_FEN_Prefix) + FEN_Postfix; // Merging the checked Prefix and the FEN Postfix back together
            }
            else if (amountTrinket == amountB_fen)
            {
                FEN_Prefix = FEN_Prefix.Replace(originalPiece, newPiece);
                fen = FEN_Prefix + FEN_Postfix;
            }
            else if (amountTrinket < amountB_fen)
            {
                // With fewer copies than bishops, the bishop positions are collected and a random
                // subset is converted.
                for (int i = 0; i < check_FEN_Prefix.Length; i++)
                {
                    if (check_FEN_Prefix[i] == originalPiece)
                    {
                        indexPieceReplacement.Add(i);
                    }
                }
                for (int i = 1; i <= amountTrinket; i++)
                {
                    int pieceTransform = indexPieceReplacement[gameHandler.r.Next(0, indexPieceReplacement.Count)];
                    gameHandler.randomCount += 1;
                    check_FEN_Prefix[pieceTransform] = newPiece;
                    indexPieceReplacement.Remove(pieceTransform); // Removing the index of transformed piece to not repeat it
                }
                fen = string.Join("", check_FEN_Prefix) + FEN_Postfix; // Merging the checked Prefix and the FEN Postfix back together
            }

            return fen;
        }

        return fen;
    }

    /// <summary>
    /// With mode true, rolls once per Holy_Light copy, each roll with a 20% chance (r.Next(1, 101)
    /// yields 1 to 100, so a result of 20 or less is 20 of 100). On the first hit, a random white
    /// DragonBishop taken from the live PieceInfo objects under /Pieces is replaced by H through
    /// addPiece, its old object is destroyed, and the method returns null at once. The Z check only
    /// gates the rolls; the candidates come from the scene, not from the FEN.
    /// </summary>
    string Holy_Light(string fen, bool mode)
    {
        string TrinketID = "Holy_Light";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            string originalPiece = "Z";
            string newPiece = "H";
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count;
            string[] fenSplit = fen.Split(' ');
            string FEN_Postfix = " " + fenSplit[1] + " " + fenSplit[2] + " " + fenSplit[3] + " " + fenSplit[4] + " " + fenSplit[5];
            string FEN_Prefix = fenSplit[0];
            if (FEN_Prefix.Contains(originalPiece) && mode)
            {
                for (int i = 1; i <= amountTrinket; i++)
                {
                    int RNGesus = gameHandler.r.Next(1, 101);
                    gameHandler.randomCount += 1;
                    if (RNGesus <= 20)
                    {
                        PieceInfo[] piecesOnBoard = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
                        List<PieceInfo> whiteDragonBishops = new List<PieceInfo>();

                        foreach (PieceInfo pieceOnBoard in piecesOnBoard)
                        {
                            if (pieceOnBoard.PieceName == "DragonBishop" && pieceOnBoard.isWhite)
                            {
                                whiteDragonBishops.Add(pieceOnBoard);
                            }
                        }

                        piecesOnBoard = whiteDragonBishops.ToArray();

                        // Randomly selecting where to place the holy bishop
                        int index = gameHandler.r.Next(0, piecesOnBoard.Length);
                        gameHandler.randomCount += 1;
                        PieceInfo pieceToReplace = piecesOnBoard[index];
                        TileInfo currentTile = pieceToReplace.CurrentTile;

                        gameHandler.addPiece(currentTile, newPiece);
                        Destroy(pieceToReplace.gameObject);
                        return null;
                    }
                }
            }
            else if (!mode && !FEN_Prefix.Contains("K"))
            {
                string[] check_FEN_Prefix = FEN_Prefix.Split("");
                check_FEN_Prefix[check_FEN_Prefix.Length - 1 - 5] = "K";
            }
        }
        return fen;
    }



    /// <summary>
    /// Turns white knights (N) into camels (C), one per copy, capped at the number of knights.
    /// Unlike the random transforms, it takes the first knights in FEN order, which runs from rank
    /// 8 downwards and from file a to h within a rank. Example: with knights on b1 and g1 and one
    /// copy, the b1 knight is converted.
    /// </summary>
    string From_Desert(string fen)
    {
        string TrinketID = "From_Desert";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            string originalPiece = "N";
            string newPiece = "C";
            Regex regex = new Regex(originalPiece);
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count;
            Debug.Log(amountTrinket);
            string[] fenSplit = fen.Split(' ');
            string FEN_Postfix = " " + fenSplit[1] + " " + fenSplit[2] + " " + fenSplit[3] + " " + fenSplit[4] + " " + fenSplit[5];
            string FEN_Prefix = fenSplit[0];
            if (FEN_Prefix.Contains(originalPiece))
            {
                string[] check_FEN_Prefix = FEN_Prefix.Select(c => c.ToString()).ToArray();
                #region getting amount of originalpiece and checking if exceeds the amount of originalPiece on board (self correction)
                int amountN_fen = regex.Matches(FEN_Prefix).Count;
                if (amountTrinket > amountN_fen)
                {
                    amountTrinket = amountN_fen;
                }
                #endregion
                List<int> indexOriginalPiece = new List<int>();

                // Getting indexes of original piece on the board
                for (int i = 0; i < check_FEN_Prefix.Length; i++)
                {
                    if (check_FEN_Prefix[i] == originalPiece)
                    {
                        indexOriginalPiece.Add(i);
                    }
                }

                // Transforming knights into camels
                for (int i = 1; i <= amountTrinket; i++)
                {
                    check_FEN_Prefix[indexOriginalPiece[i - 1]] = newPiece; // Changing the knights to camels
                }
                fen = string.Join("", check_FEN_Prefix) + FEN_Postfix; // Merging the checked Prefix and the FEN Postfix back together
                return fen;
            }
        }
        return fen;
    }

    /// <summary>
    /// Acts only when at least one white knight and one white camel are present. It then turns
    /// every N and C into V, however many copies are owned. Because From_Desert runs first in
    /// OnRoundStart, its camels can satisfy the camel condition.
    /// </summary>
    string Double_Trouble(string fen)
    {
        string TrinketID = "Double_Trouble";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            string originalPiece = "N";
            string originalPiece2 = "C";
            string newPiece = "V";
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count;
            string[] fenSplit = fen.Split(' ');
            string FEN_Postfix = " " + fenSplit[1] + " " + fenSplit[2] + " " + fenSplit[3] + " " + fenSplit[4] + " " + fenSplit[5];
            string FEN_Prefix = fenSplit[0];
            if (FEN_Prefix.Contains(originalPiece) && FEN_Prefix.Contains(originalPiece2))
            {
                FEN_Prefix = FEN_Prefix.Replace(originalPiece, newPiece);
                FEN_Prefix = FEN_Prefix.Replace(originalPiece2, newPiece);
                fen = FEN_Prefix + FEN_Postfix;
                return fen;
            }
        }
        return fen;
    }

    /// <summary>
    /// Promotes white pawns (P) to M, one per copy. The pawn at a fixed position, counted back 12
    /// characters from the end of the placement string, is taken first when it is a P and costs one
    /// copy. The remaining copies promote random pawns, capped at the number of pawns left.
    /// </summary>
    string Field_Promotion(string fen)
    {
        string TrinketID = "Field_Promotion";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            string originalPiece = "P";
            Regex regex = new Regex(originalPiece);
            string newPiece = "M";
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count;
            string[] fenSplit = fen.Split(' ');
            string FEN_Postfix = " " + fenSplit[1] + " " + fenSplit[2] + " " + fenSplit[3] + " " + fenSplit[4] + " " + fenSplit[5];
            string FEN_Prefix = fenSplit[0];
            if (FEN_Prefix.Contains(originalPiece))
            {
                string[] check_FEN_Prefix = FEN_Prefix.Select(c => c.ToString()).ToArray(); // For checking pieces
                // The position is counted from the end of the string, so it depends only on how
                // the last ranks of the placement field are written.
                if (FEN_Prefix[FEN_Prefix.Length - 1 - 12] == 'P')
                {
                    check_FEN_Prefix[check_FEN_Prefix.Length - 1 - 12] = newPiece;
                    amountTrinket -= 1;
                }
                // Recounted after the fixed promotion so the cap below only counts pawns that can
                // still be picked.
                int amountP_fen = regex.Matches(string.Join("", check_FEN_Prefix)).Count; // the pawns left to promote
                // If the fixed pawn used up the only copy, the result is returned straight away.
                if (amountTrinket <= 0)
                {
                    fen = string.Join("", check_FEN_Prefix) + FEN_Postfix; // Merging the checked Prefix and the FEN Postfix back together
                    return fen;
                }
                #region self correcting amountTrinket
                if (amountTrinket > amountP_fen)
                {
                    amountTrinket = amountP_fen;
                }
                #endregion
                List<int> indexOriginalPiece = new List<int>();

                // Getting indexes of pawns on the board
                for (int i = 0; i < check_FEN_Prefix.Length; i++)
                {
                    if (check_FEN_Prefix[i] == originalPiece)
                    {
                        indexOriginalPiece.Add(i);
                    }
                }

                // Promoting pawns into officers randomly
                for (int i = 1; i <= amountTrinket; i++)
                {
                    int index = gameHandler.r.Next(0, indexOriginalPiece.Count);
                    int pieceIndex = indexOriginalPiece[index];
                    gameHandler.randomCount += 1;
                    check_FEN_Prefix[pieceIndex] = newPiece;
                    indexOriginalPiece.Remove(pieceIndex); // Removing the index of transformed piece to not repeat it
                }
                fen = string.Join("", check_FEN_Prefix) + FEN_Postfix; // Merging the checked Prefix and the FEN Postfix back together
                return fen;
            }
        }
        return fen;
    }

    /// <summary>
    /// Turns random white pawns (P) into S, one per copy, capped at the pawn count. It runs after
    /// Field_Promotion, so pawns already promoted there are no longer candidates.
    /// </summary>
    string Super_Pawnian(string fen)
    {
        string TrinketID = "Super_Pawnian";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            string originalPiece = "P";
            Regex regex = new Regex(originalPiece);
            string newPiece = "S";
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count;
            string[] fenSplit = fen.Split(' ');
            string FEN_Postfix = " " + fenSplit[1] + " " + fenSplit[2] + " " + fenSplit[3] + " " + fenSplit[4] + " " + fenSplit[5];
            string FEN_Prefix = fenSplit[0];
            if (FEN_Prefix.Contains(originalPiece))
            {
                string[] check_FEN_Prefix = FEN_Prefix.Select(c => c.ToString()).ToArray();
                #region self correcting amountTrinket
                int amountP_fen = regex.Matches(FEN_Prefix).Count;

                if (amountTrinket > amountP_fen)
                {
                    amountTrinket = amountP_fen;
                }
                #endregion
                List<int> indexOriginalPiece = new List<int>();

                // Getting index of pawns
                for (int i = 0; i < check_FEN_Prefix.Length; i++)
                {
                    if (check_FEN_Prefix[i] == originalPiece)
                    {
                        indexOriginalPiece.Add(i);
                    }
                }

                // Changing pawns into super-pawnian
                for (int i = 1; i <= amountTrinket; i++)
                {
                    int indexSuperPawnian = indexOriginalPiece[gameHandler.r.Next(0, indexOriginalPiece.Count)];
                    gameHandler.randomCount += 1;
                    check_FEN_Prefix[indexSuperPawnian] = newPiece;
                    indexOriginalPiece.Remove(indexSuperPawnian); // Removing the index of transformed piece to not repeat it
                }
                fen = string.Join("", check_FEN_Prefix) + FEN_Postfix; // Merging the checked Prefix and the FEN Postfix back together
                return fen;
            }
        }
        return fen;
    }

    /// <summary>
    /// Turns the first white queens (Q) in FEN order into amazons (A), one per copy, capped at the
    /// queen count. It runs first in OnRoundStart, so the queens it converts escape Ferz_Curse.
    /// </summary>
    string Amazon(string fen)
    {
        string TrinketID = "Amazon";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            string originalPiece = "Q";
            Regex regex = new Regex(originalPiece);
            string newPiece = "A";
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count;
            string[] fenSplit = fen.Split(' ');
            string FEN_Postfix = " " + fenSplit[1] + " " + fenSplit[2] + " " + fenSplit[3] + " " + fenSplit[4] + " " + fenSplit[5];
            string FEN_Prefix = fenSplit[0];
            if (FEN_Prefix.Contains(originalPiece))
            {
                string[] check_FEN_Prefix = FEN_Prefix.Select(c => c.ToString()).ToArray();
                #region self correcting amountTrinket
                int amountQ_fen = regex.Matches(FEN_Prefix).Count;
                if (amountTrinket > amountQ_fen)
                {
                    amountTrinket = amountQ_fen;
                }
                #endregion

                List<int> indexOriginalPiece = new List<int>();

                // Getting index of queens
                for (int i = 0; i < check_FEN_Prefix.Length; i++)
                {
                    if (check_FEN_Prefix[i] == originalPiece)
                    {
                        indexOriginalPiece.Add(i);
                    }
                }

                // Transforming queens into amazons
                for (int i = 1; i <= amountTrinket; i++)
                {
                    int index = indexOriginalPiece[i - 1]; // Via previous self correction, There'll always be a queen for each trinket --> Grabbing the next one
                    gameHandler.randomCount += 1;
                    check_FEN_Prefix[index] = newPiece;
                }
                fen = string.Join("", check_FEN_Prefix) + FEN_Postfix; // Merging the checked Prefix and the FEN Postfix back together
                return fen;
            }
        }
        return fen;
    }

    /// <summary>
    /// Turns every queen of both colours into a ferz whenever at least one Q or q is present,
    /// keeping the case: Q becomes F and q becomes f. The number of copies does not limit this.
    /// </summary>
    string Ferz_Curse(string fen)
    {
        string TrinketID = "Ferz_Curse";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            #region Regex
            string originalPiece = "Q";
            string originalPiece2 = "q";
            #endregion

            #region setting up needed vars
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count;
            string[] fenSplit = fen.Split(' ');
            string FEN_Postfix = " " + fenSplit[1] + " " + fenSplit[2] + " " + fenSplit[3] + " " + fenSplit[4] + " " + fenSplit[5];
            string FEN_Prefix = fenSplit[0];
            #endregion

            if (FEN_Prefix.Contains(originalPiece) || FEN_Prefix.Contains(originalPiece2))
            {
                string[] check_FEN_Prefix = FEN_Prefix.Select(c => c.ToString()).ToArray();

                List<int> indexOriginalPiece = new List<int>();

                // Getting index of queens
                for (int i = 0; i < check_FEN_Prefix.Length; i++)
                {
                    string piece = check_FEN_Prefix[i];
                    if (piece == originalPiece || piece == originalPiece2)
                    {
                        indexOriginalPiece.Add(i);
                    }
                }

                foreach (int i in indexOriginalPiece)
                {
                    // A one-character string equals its ToUpper only when it is already upper
                    // case, which is how white queens are told from black ones.
                    check_FEN_Prefix[i] = check_FEN_Prefix[i] == check_FEN_Prefix[i].ToUpper() ? "F" : "f";
                }
                fen = string.Join("", check_FEN_Prefix) + FEN_Postfix; // Merging the checked Prefix and the FEN Postfix back together
                return fen;
            }
        }
        return fen;
    }


    /// <summary>
    /// Turns the first white rooks (R) in FEN order into E, one per copy, capped at the rook count,
    /// with no randomness. Example: with rooks only on a1 and h1 and one copy, the a1 rook is
    /// converted, because files are written a to h.
    /// </summary>
    string The_Senate(string fen)
    {
        string TrinketID = "The_Senate";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            #region Regex
            string originalPiece = "R";
            string newPiece = "E";
            Regex regex = new Regex(originalPiece);
            #endregion

            #region setting up needed vars
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count;
            string[] fenSplit = fen.Split(' ');
            string FEN_Postfix = " " + fenSplit[1] + " " + fenSplit[2] + " " + fenSplit[3] + " " + fenSplit[4] + " " + fenSplit[5];
            string FEN_Prefix = fenSplit[0];
            #endregion

            if (FEN_Prefix.Contains(originalPiece))
            {
                string[] check_FEN_Prefix = FEN_Prefix.Select(c => c.ToString()).ToArray();
                int amountR_FEN = regex.Matches(FEN_Prefix).Count;

                #region self correcting amountTrinket
                if (amountTrinket > amountR_FEN)
                {
                    amountTrinket = amountR_FEN;
                }
                #endregion

                List<int> indexOriginalPiece = new List<int>();

                // Getting index of rooks
                for (int i = 0; i < check_FEN_Prefix.Length; i++)
                {
                    if (check_FEN_Prefix[i] == originalPiece)
                    {
                        indexOriginalPiece.Add(i);
                    }
                }

                // Transforming rooks into elephants
                for (int i = 1; i <= amountTrinket; i++)
                {
                    int rookIndexToReplace = indexOriginalPiece[i - 1];
                    check_FEN_Prefix[rookIndexToReplace] = newPiece; // Replacing rook with elephant
                }
                Debug.Log(FEN_Postfix);
                fen = string.Join("", check_FEN_Prefix) + FEN_Postfix; // Merging the checked Prefix and the FEN Postfix back together
                return fen;
            }
        }
        return fen;
    }

    /// <summary>
    /// Adds two wazir charges per Wazir_Upgrade copy at each round start. Unspent charges carry
    /// over, because nothing here resets WazirCount.
    /// </summary>
    void Init_Wazir()
    {
        string TrinketID = "Wazir_Upgrade";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count();
            WazirCount += 2 * amountTrinket;
        }
    }

    /// <summary>
    /// Offers a double step to rank 4 for each white pawn written on rank 2, as a Wazir_Upgrade
    /// special move. FEN ranks are listed from rank 8 down, so Split('/')[6] is rank 2. The move is
    /// stored as a lower-case from+to string, and the rank-4 tile is added to the pawn's
    /// AvailibleMoves if it is not already there.
    /// </summary>
    void AddWazirSpecialMove()
    {
        string TrinketID = "Wazir_Upgrade";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            string pawnChar = "P";
            string letterString = "ABCDEFGH";
            string numberString = "12345678";
            string secondRank = gameHandler.FEN.Split(' ')[0].Split('/')[6];
            string pawnStartRank = numberString[1].ToString();
            if (secondRank.Contains(pawnChar))
            {
                int pos = 0;
                Regex numberRegex = new Regex(@"\d");
                for (int i = 0; i < secondRank.Length; i++)
                {
                    string c = secondRank[i].ToString();
                    // A digit n first adds n - 1, and the pos += 1 at the bottom of the loop
                    // supplies the last step. For "3P", the digit brings pos to 3, so the pawn is
                    // on file D.
                    if (numberRegex.IsMatch(c))
                    {
                        int num = int.Parse(c);
                        pos += num - 1;
                    }
                    else if (c == pawnChar)
                    {
                        string pawnFile = letterString[pos].ToString();
                        string pawnTileName = pawnFile + pawnStartRank;
                        TileInfo pawnTile = GameObject.Find("/Board/" + pawnTileName).GetComponent<TileInfo>();
                        if (pawnTile != null && pawnTile.PieceOccupied != null)
                        {
                            PieceInfo pawn = pawnTile.PieceOccupied;
                            // Example: "E2".ToLower() + "e" + '4' builds "e2e4".
                            string pawnWazirMove = pawnTileName.ToLower() + pawnFile.ToLower() + numberString[3];
                            TileInfo doubleStepTile = GameObject.Find("/Board/" + pawnFile + numberString[3]).GetComponent<TileInfo>();
                            specialMoveList.Add(new KeyValuePair<string, string>(pawnWazirMove, TrinketID));
                            if (!pawn.AvailibleMoves.Contains(doubleStepTile))
                            {
                                pawn.AvailibleMoves.Add(doubleStepTile);
                            }
                        }
                    }
                    pos += 1;
                }
            }
        }
    }

    /// <summary>
    /// When a white pawn moves exactly two ranks up and charges remain, one charge is spent and a
    /// wazir (W) is added on the square the pawn left, through addWazir. The rank is the digit in
    /// each square name's second character, so "e2" to "e4" gives a distance of 2.
    /// </summary>
    void Wazir_Upgrade(string from, string to, PieceInfo piece)
    {
        string TrinketID = "Wazir_Upgrade";
        if (gameHandler.TrinketInv.Contains(TrinketID) && piece.PieceName == "Pawn" && piece.isWhite)
        {
            int i_From = int.Parse(from[1].ToString());
            int i_To = int.Parse(to[1].ToString());
            Debug.Log($"Distance = {i_To - i_From}");
            if (i_To - i_From == 2 && WazirCount > 0)
            {
                TileInfo tile = GameObject.Find("/Board/" + from.Trim().ToUpper()).GetComponent<TileInfo>();
                StartCoroutine(addWazir(tile));
                WazirCount -= 1;
            }
        }
    }

    /// <summary>
    /// Waits 0.5 s of scaled game time (WaitForSeconds) after the pawn's move before calling
    /// addPiece on the vacated tile.
    /// </summary>
    IEnumerator addWazir(TileInfo Tile)
    {
        yield return new WaitForSeconds(0.5f);
        gameHandler.addPiece(Tile, "W");
    }

    /// <summary>
    /// When two white bishop-type pieces (B, Z or H) sit on one rank with exactly two black pawns
    /// between them, adds a swap move in both directions. The regex over the whole placement field
    /// only decides whether to scan; each rank is then walked with pos tracking the file. Example:
    /// a rank 1 written as "BppB4" yields a1 and d1. It adds "a1d1" and "d1a1" and puts each tile
    /// into the other piece's AvailibleMoves.
    /// </summary>
    void AddIlvaticanoSpecialMove()
    {
        string TrinketID = "IlVanticano";
        string TrinketID2 = "IlVanticanoBOOM";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            Regex regex_ILV = new Regex(@"(B|Z|H)pp(B|Z|H)");
            string FEN_Prefix = gameHandler.FEN.Split(' ')[0];
            if (regex_ILV.IsMatch(FEN_Prefix))
            {
                string[] sections = FEN_Prefix.Split('/');
                string letters = "ABCDEFGH";
                string numbers = "12345678";
                Regex numberDigits = new Regex(@"\d");
                Regex minorPiece = new Regex(@"(B|Z|H)");
                for (int i = 0; i < sections.Length; i++)
                {
                    string section = sections[i];
                    // Section 0 is rank 8, so the rank digit is numbers[7 - i].
                    string piecesNumber = numbers[7 - i].ToString();
                    int pos = 0;
                    for (int o = 0; o < section.Length; o++)
                    {
                        string pieceChar = section[o].ToString();
                        if (numberDigits.IsMatch(pieceChar))
                        {
                            // Same file walk as in the wazir code: n - 1 here, plus the pos += 1
                            // at the bottom of the loop.
                            int val = int.Parse(pieceChar) - 1;
                            pos += val;
                        }
                        else if (minorPiece.IsMatch(pieceChar) && pos <= 4)
                        {
                            string PiecetileName = letters[pos].ToString() + piecesNumber;
                            // Needs three more characters after the piece in this rank's string.
                            // The pawns and the partner must be written back to back, so a gap
                            // digit between them means no match.
                            if (o + 3 < section.Length)
                            {
                                bool secondPawnCheck = section[o + 1] == 'p'; // Supposedly the first pawn we need to check
                                bool thirdPawnCheck = section[o + 2] == 'p'; // Supposedly the second pawn we need to check
                                bool otherMinor = minorPiece.IsMatch(section[o + 3].ToString()); // Supposedly the minor piece right after the 2 pawns
                                if (secondPawnCheck && thirdPawnCheck && otherMinor) // If the 2 black pawns are after the minor and another minor follows them
                                {
                                    string specialMoveTrinket = TrinketID;
                                    // When IlVanticanoBOOM is owned, both entries are tagged with
                                    // that ID instead.
                                    if (gameHandler.TrinketInv.Contains(TrinketID2))
                                    {
                                        specialMoveTrinket = TrinketID2;
                                    }
                                    string whiteMinorTileName = PiecetileName.ToLower(); // Think Chess Notation
                                    string otherMinorTileName = letters[pos + 3].ToString().ToLower() + piecesNumber;
                                    TileInfo whiteMinorTile = GameObject.Find("/Board/" + PiecetileName).GetComponent<TileInfo>();
                                    TileInfo otherMinorTile = GameObject.Find("/Board/" + otherMinorTileName.ToUpper()).GetComponent<TileInfo>();
                                    PieceInfo whiteMinorPiece = whiteMinorTile.PieceOccupied;
                                    PieceInfo otherMinorPiece = otherMinorTile.PieceOccupied;
                                    whiteMinorPiece.AvailibleMoves.Add(otherMinorTile);
                                    otherMinorPiece.AvailibleMoves.Add(whiteMinorTile);
                                    specialMoveList.Add(new KeyValuePair<string, string>(whiteMinorTileName + otherMinorTileName, specialMoveTrinket));
                                    specialMoveList.Add(new KeyValuePair<string, string>(otherMinorTileName + whiteMinorTileName, specialMoveTrinket));
                                }
                            }
                        }
                        pos += 1;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resolves the swap when a white Bishop, DragonBishop or Archbishop moves onto a square held
    /// by another white piece of those types. Without IlVanticanoBOOM, the two tiles between them
    /// are cleared: each piece's value is added to Coins and the piece is destroyed. In either
    /// variant, Coins is then doubled. The moving piece keeps the destination, and a frame later
    /// the partner is moved onto the vacated from tile. With BOOM, both tiles then explode.
    /// </summary>
    void IlVanticano(string from, string to, PieceInfo piece)
    {
        string TrinketID = "IlVanticano";
        string TrinketID2 = "IlVanticanoBOOM";
        if (gameHandler.TrinketInv.Contains(TrinketID) && piece.isWhite)
        {
            if ((piece.PieceName == "Bishop" || piece.PieceName == "DragonBishop" || piece.PieceName == "Archbishop"))
            {
                TileInfo fromTile = GameObject.Find("/Board/" + from.Trim().ToUpper()).GetComponent<TileInfo>();
                TileInfo toTile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();
                PieceInfo partnerMinor = toTile.PieceOccupied;
                if (partnerMinor != null)
                {
                    if (partnerMinor.isWhite)
                    {
                        if (partnerMinor.PieceName == "Bishop" || partnerMinor.PieceName == "DragonBishop" || partnerMinor.PieceName == "Archbishop")
                        {
                            List<TileInfo> tilesToRemove = new List<TileInfo>();
                            if (!gameHandler.TrinketInv.Contains(TrinketID2))
                            {
                                // Tile names start with the file letter, so comparing first
                                // characters gives the direction. From C1 to F1, 'C' < 'F', so the
                                // cleared tiles are MiddleRight and the one to its right.
                                bool toTheRight = fromTile.name[0] < toTile.name[0]; // the pawns lie between the two bishops
                                tilesToRemove.Add(toTheRight ? fromTile.MiddleRight : fromTile.MiddleLeft);
                                tilesToRemove.Add(toTheRight ? fromTile.MiddleRight.MiddleRight : fromTile.MiddleLeft.MiddleLeft);
                            }
                            foreach (TileInfo tile in tilesToRemove)
                            {
                                if (tile.PieceOccupied != null)
                                {
                                    gameHandler.Coins += tile.PieceOccupied.value;
                                    if (!gameHandler.TrinketInv.Contains(TrinketID2))
                                    {
                                        Destroy(tile.PieceOccupied.gameObject);
                                    }
                                }
                            }
                            // The doubling applies to the whole balance, not just this swap's
                            // gain. If two pawns worth 1 each are cleared from a balance of 10,
                            // the result is 12 and then 24.
                            gameHandler.Coins *= 2;
                            gameHandler.updateCoinDisplay();
                            toTile.PieceOccupied = null; // the moving bishop takes its partner's square...
                            partnerMinor.CurrentTile = null;
                            StartCoroutine(swapMinor(partnerMinor, fromTile)); // ...and the partner takes the square it left
                            if (gameHandler.TrinketInv.Contains(TrinketID2))
                            {
                                StartCoroutine(recursiveExplosion(fromTile, true));
                                StartCoroutine(recursiveExplosion(toTile, true)); // both bishops explode once they have swapped
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Waits until the end of the frame so the moving piece's own move is handled first, then moves
    /// the partner by tile name.
    /// </summary>
    IEnumerator swapMinor(PieceInfo minor, TileInfo tile)
    {
        yield return new WaitForEndOfFrame();
        minor.MovePieceToTile(tile.name);
    }

    /// <summary>
    /// Rolls once per Minefield copy with a 15% chance each. The first hit plays the notification,
    /// arms MinefieldActive and stops the rolls. With 2 copies the chance to arm is 1 - 0.85² =
    /// 27.75%. If every roll misses, an already armed mine stays armed.
    /// </summary>
    void Minefield_Init()
    {
        string TrinketID = "Minefield";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count();
            for (int i = 1; i <= amountTrinket; i++)
            {
                int RNGesus = gameHandler.r.Next(1, 101);
                gameHandler.randomCount += 1;
                if (RNGesus <= 15)
                {
                    sfx.clip = MinefieldNotification;
                    sfx.Play();
                    MinefieldActive = true;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The next white move disarms the mine and, when its destination still reports an occupant,
    /// explodes that square with chain reactions allowed.
    /// </summary>
    void Minefield(string to, PieceInfo piece)
    {
        string TrinketID = "Minefield";
        if (gameHandler.TrinketInv.Contains(TrinketID) && MinefieldActive && piece.isWhite)
        {
            MinefieldActive = false;
            TileInfo tile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();
            if (tile.PieceOccupied != null)
            {
                ExplodePiece(tile, true);
            }
        }
    }

    /// <summary>
    /// Fires only when FullMoves is exactly 8. It arms the queen if a white queen or amazon stands
    /// on D1 at that moment.
    /// </summary>
    void ICBM_Init()
    {
        string TrinketID = "ICBM";
        if (gameHandler.TrinketInv.Contains(TrinketID) && gameHandler.FullMoves == 8)
        {
            PieceInfo[] piecesOnBoard = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
            foreach (PieceInfo piece in piecesOnBoard)
            {
                if (piece.PieceName == "Queen" || piece.PieceName == "Amazon")
                {
                    if (piece.CurrentTile.name == "D1" && piece.isWhite)
                    {
                        ExplosiveQueen = true;
                        sfx.clip = ICBMNotification;
                        sfx.Play();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The first white move after arming disarms it, whatever piece moves. Only a queen or amazon
    /// making that move explodes its destination.
    /// </summary>
    void ICBM(string to, PieceInfo piece)
    {
        string TrinketID = "ICBM";
        if (gameHandler.TrinketInv.Contains(TrinketID) && ExplosiveQueen && piece.isWhite)
        {
            ExplosiveQueen = false;
            if (piece.PieceName == "Queen" || piece.PieceName == "Amazon")
            {
                if (piece.isWhite)
                {
                    TileInfo tile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();
                    if (tile.PieceOccupied != null)
                    {
                        ExplodePiece(tile, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs on every piece move. It finds the white king and scans its neighbours for a white queen
    /// or amazon, remembering the last empty neighbour seen. Each qualifying move raises the count;
    /// the tenth (9 + 1 = 10) instead spawns a pawn on that empty tile and restarts at 0. The piece
    /// is a knight when the last queen-type found was an amazon. A move with no queen beside the
    /// king resets the count.
    /// </summary>
    void Royal_Affair()
    {
        string TrinketID = "Royal_Affair";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            PieceInfo[] piecesOnBoard = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
            foreach (PieceInfo piece in piecesOnBoard)
            {
                if (piece.isWhite && piece.PieceName == "King")
                {
                    List<TileInfo> AdjacentTiles = piece.CurrentTile.AdjacentTiles;
                    bool ContainsQueen = false;
                    bool ContainsAmazon = false;
                    TileInfo CurrentEmptyTile = null;
                    foreach (TileInfo Tile in AdjacentTiles)
                    {
                        if (Tile.PieceOccupied != null)
                        {
                            PieceInfo adjacentPiece = Tile.PieceOccupied;
                            if ((adjacentPiece.PieceName == "Queen" || adjacentPiece.PieceName == "Amazon") && adjacentPiece.isWhite == true)
                            {
                                ContainsAmazon = adjacentPiece.PieceName == "Amazon";
                                ContainsQueen = true;
                            }
                        }
                        else
                        {
                            CurrentEmptyTile = Tile;
                        }
                    }
                    if (ContainsQueen && Royal_Affair_Count + 1 < 10)
                    {
                        Royal_Affair_Count += 1;
                    }
                    else if (ContainsQueen && Royal_Affair_Count + 1 >= 10)
                    {
                        // If there is no empty neighbour, nothing spawns, but the count still
                        // resets below.
                        if (CurrentEmptyTile != null)
                        {
                            string PawnPrefix = ContainsAmazon ? "N" : "P";
                            gameHandler.addPiece(CurrentEmptyTile, PawnPrefix);
                        }
                        Royal_Affair_Count = 0;
                    }
                    else if (ContainsQueen == false)
                    {
                        Royal_Affair_Count = 0;
                    }
                    break; // Quit the For Loop since there will only be 1 king available
                }
            }
        }
    }

    #region Anal_Beads and Evil_Beads triggers
    /// <summary>
    /// The interval is clamp(3 - (copies - 1), 1, 3): one copy gives every 3rd full move, two give
    /// every 2nd, and three or more give every move. With toggle false, a matching move arms
    /// AnalBeadsTriggerred; with toggle true, the flag is always cleared.
    /// </summary>
    void Anal_BeadsTrigger(bool toggle)
    {
        string TrinketID = "Anal_Beads";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count() - 1;
            int amountAnalBead = 3;
            Debug.Log($"Mod = {amountAnalBead}. Count = {amountTrinket}. Mod - Count = {amountAnalBead - amountTrinket}");
            amountAnalBead = Math.Clamp(amountAnalBead - amountTrinket, 1, 3);
            if (gameHandler.FullMoves % amountAnalBead == 0 && toggle == false)
            {
                AnalBeadsTriggerred = true;
            }
            else if (gameHandler.FullMoves % amountAnalBead != 0 || toggle == true)
            {
                AnalBeadsTriggerred = false;
            }
        }
    }
    /// <summary>
    /// Does nothing while AnalBeadsTriggerred is true. On every 8th full move with toggle false, it
    /// rolls 1 to 100 against EvilBeadsGoodChance. With 2 copies the chance is 20, so a roll of 21
    /// to 100 (80%) arms EvilBeadsTriggerred. A good roll leaves the flag as it was; other moves,
    /// or toggle true, clear it.
    /// </summary>
    void Evil_BeadsTrigger(bool toggle)
    {
        string TrinketID = "EvilBeads";
        if (gameHandler.TrinketInv.Contains(TrinketID) && AnalBeadsTriggerred == false)
        {
            if (gameHandler.FullMoves % 8 == 0 && toggle == false)
            {
                Predicate<string> findPredicateAnal = delegate (string trinket)
                {
                    return trinket == TrinketID;
                };

                int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicateAnal).Count() - 1;
                EvilBeadsGoodChance = 15 + (amountTrinket * 5);

                int RNGesus = gameHandler.r.Next(1, 101);
                gameHandler.randomCount += 1;

                if (RNGesus > EvilBeadsGoodChance)
                {
                    EvilBeadsTriggerred = true;
                }
            }
            else if (gameHandler.FullMoves % 8 != 0 || toggle == true)
            {
                EvilBeadsTriggerred = false;
            }
        }
    }
    #endregion


    /// <summary>
    /// On turns matching the same interval as Anal_BeadsTrigger, and without Bypass, reads the
    /// first two square coordinates from the engine's best move ("e2e4" gives e2 and e4). It places
    /// a BestMovePrefab marker 0.077 units above each of those tiles. Otherwise it destroys and
    /// forgets every marker, which OnPieceMoves triggers through Bypass after each move.
    /// </summary>
    void Anal_Beads(string bestMove, bool Bypass)
    {
        string TrinketID = "Anal_Beads";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinket = gameHandler.TrinketInv.FindAll(findPredicate).Count() - 1;
            int amountAnalBead = 3;
            amountAnalBead = Math.Clamp(amountAnalBead - amountTrinket, 1, 3); // with 3 or more trinkets, it will stay at 1
            if (gameHandler.FullMoves % amountAnalBead == 0 && Bypass == false)
            {
                Regex reg_Coordinates = new Regex(@"([a-h]\d)");
                MatchCollection coordinates = reg_Coordinates.Matches(bestMove);
                string from = coordinates[0].ToString();
                string to = coordinates[1].ToString();
                TileInfo fromTile = GameObject.Find("/Board/" + from.ToUpper().Trim()).GetComponent<TileInfo>();
                TileInfo toTile = GameObject.Find("/Board/" + to.ToUpper().Trim()).GetComponent<TileInfo>();
                GameObject fromArrow = Instantiate(BestMovePrefab);
                GameObject toArrow = Instantiate(BestMovePrefab);
                fromArrow.transform.position = fromTile.transform.position + gameHandler.Vector3New(0, 0.077f, 0);
                toArrow.transform.position = toTile.transform.position + gameHandler.Vector3New(0, 0.077f, 0);
                BestMove.Add(fromArrow);
                BestMove.Add(toArrow);
            }
            else if (gameHandler.FullMoves % amountAnalBead != 0 || Bypass == true)
            {
                foreach (GameObject arrow in BestMove.ToArray())
                {
                    Destroy(arrow);
                }
                BestMove.Clear();
            }
        }
    }

    /// <summary>
    /// On every 8th full move without Bypass, places OkayMovePrefab markers over the best move's
    /// from and to tiles, the same way as Anal_Beads. This is skipped while AnalBeadsTriggerred is
    /// true. On other moves, or with Bypass, the markers are destroyed and the list emptied.
    /// </summary>
    void Evil_Beads(string bestMove, bool Bypass)
    {
        string TrinketID = "EvilBeads";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            if (gameHandler.FullMoves % 8 == 0 && Bypass == false)
            {
                if (AnalBeadsTriggerred == false)
                {
                    Regex reg_Coordinates = new Regex(@"([a-h]\d)");
                    MatchCollection coordinates = reg_Coordinates.Matches(bestMove);
                    string from = coordinates[0].ToString();
                    string to = coordinates[1].ToString();
                    TileInfo fromTile = GameObject.Find("/Board/" + from.ToUpper().Trim()).GetComponent<TileInfo>();
                    TileInfo toTile = GameObject.Find("/Board/" + to.ToUpper().Trim()).GetComponent<TileInfo>();
                    GameObject fromArrow = Instantiate(OkayMovePrefab);
                    GameObject toArrow = Instantiate(OkayMovePrefab);
                    fromArrow.transform.position = fromTile.transform.position + gameHandler.Vector3New(0, 0.077f, 0);
                    toArrow.transform.position = toTile.transform.position + gameHandler.Vector3New(0, 0.077f, 0);
                    OkayMoves.Add(fromArrow);
                    OkayMoves.Add(toArrow);
                }
            }
            else if (gameHandler.FullMoves % 8 != 0 || Bypass == true)
            {
                foreach (GameObject arrow in OkayMoves.ToArray())
                {
                    Destroy(arrow);
                }
                OkayMoves.Clear();
            }
        }
    }

    /// <summary>
    /// Shields every black queen and amazon from explosions for the current turn.
    /// </summary>
    void Explosive_EntranceInit()
    {
        string TrinketID = "ExplosiveEntrance";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            PieceInfo[] piecesOnBoard = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
            foreach (PieceInfo piece in piecesOnBoard)
            {
                if (piece.isWhite != true)
                {
                    if (piece.PieceName == "Queen" || piece.PieceName == "Amazon")
                    {
                        ExplosiveResistantPieces.Add(piece);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A white move whose destination rank is at least 8 - PromotionRankReduced explodes that
    /// square. With 2 EasierPromotion copies, ranks 6 to 8 qualify. The rank is read from the digit
    /// in the square name.
    /// </summary>
    void Explosive_Entrance(string to, PieceInfo piece)
    {
        string TrinketID = "ExplosiveEntrance";
        if (gameHandler.TrinketInv.Contains(TrinketID) && piece.isWhite)
        {
            if ((int.Parse(to[1].ToString()) >= 8 - PromotionRankReduced))
            {
                TileInfo tile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();
                if (tile.PieceOccupied != null)
                {
                    ExplodePiece(tile, true);
                }
            }
        }
    }

    /// <summary>
    /// Shields every archbishop on the board, of either colour, for the current turn.
    /// </summary>
    void ArchBlessingInit()
    {
        string TrinketID = "ArchBlessing";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            PieceInfo[] piecesOnBoard = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
            foreach (PieceInfo piece in piecesOnBoard)
            {
                if (piece.PieceName == "Archbishop")
                {
                    ExplosiveResistantPieces.Add(piece);
                }
            }
        }
    }

    /// <summary>
    /// Pays one coin per DragonHoard copy for each white dragon bishop whose AmountTurnIdle is a
    /// multiple of 3, then resets that counter to 0. A count of 0 also counts as a multiple of 3.
    /// </summary>
    void DragonHoardInit()
    {
        string TrinketID = "DragonHoard";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            Predicate<string> foundPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinkets = gameHandler.TrinketInv.FindAll(foundPredicate).Count();
            PieceInfo[] piecesOnBoard = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
            foreach (PieceInfo piece in piecesOnBoard)
            {
                if (piece.PieceName == "DragonBishop" && piece.isWhite && piece.AmountTurnIdle % 3 == 0)
                {
                    piece.AmountTurnIdle = 0;
                    gameHandler.Coins += amountTrinkets;
                    gameHandler.updateCoinDisplay();
                }
            }
        }
    }

    /// <summary>
    /// Sets PromotionRankReduced to the number of copies clamped to 0 to 3. When no copy is owned,
    /// the field keeps whatever it held before.
    /// </summary>
    void EasierPromotionInit()
    {
        string TrinketID = "EasierPromotion";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinkets = gameHandler.TrinketInv.FindAll(findPredicate).Count();
            amountTrinkets = Math.Clamp(amountTrinkets, 0, 3);
            PromotionRankReduced = amountTrinkets;
        }
    }

    /// <summary>
    /// When a white piece's destination holds a black piece at the time of the call, adds one coin
    /// per moreGold copy. The ID is matched with its lower-case m.
    /// </summary>
    void MoreGold(string to, PieceInfo piece)
    {
        string TrinketID = "moreGold";
        if (gameHandler.TrinketInv.Contains(TrinketID) && piece.isWhite)
        {
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinkets = gameHandler.TrinketInv.FindAll(findPredicate).Count();
            TileInfo tile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();
            if (tile.PieceOccupied != null && !tile.PieceOccupied.isWhite)
            {
                gameHandler.Coins += amountTrinkets;
                gameHandler.updateCoinDisplay();
            }
        }
    }

    /// <summary>
    /// Every 10th full move, turns white pieces into dragon bishops: one random eligible piece per
    /// copy. A piece is eligible if it is white, not a king or dragon bishop, and not on a holy
    /// tile. Each chosen piece is destroyed and a Z is added on its tile. When copies outnumber
    /// eligible pieces, all of them are converted, plus the king when Holy_Light is not owned and
    /// the king is off a holy tile. Example: 2 copies and 5 eligible pieces convert 2 distinct
    /// random pieces.
    /// </summary>
    void DragonInvasion() // White Turn(s) Only
    {
        string TrinketID = "DragonInvasion";
        if (gameHandler.TrinketInv.Contains(TrinketID) && gameHandler.FullMoves % 10 == 0)
        {
            Predicate<string> foundPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };

            int amountTrinkets = gameHandler.TrinketInv.FindAll(foundPredicate).Count();

            PieceInfo King = null;

            List<PieceInfo> piecesOnBoard = new List<PieceInfo>();
            foreach (PieceInfo piece in GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>())
            {
                if (piece.isWhite && piece.PieceName != "King" && piece.PieceName != "DragonBishop" && piece.CurrentTile.TileEffects.Contains("HolyTile") == false)
                {
                    piecesOnBoard.Add(piece);
                }
                else if (piece.isWhite && piece.name == "King")
                {
                    King = piece;
                }
            }

            // The destroy is a zero-delay coroutine. WaitAndDestroy's castling bookkeeping runs
            // immediately inside StartCoroutine, and the object itself is removed after the yield.
            void DestroyAndReplace(PieceInfo piece)
            {
                TileInfo currentTile = piece.CurrentTile;
                StartCoroutine(WaitAndDestroy(0f, piece.gameObject));
                gameHandler.addPiece(currentTile, "Z"); // Adding Dragon bishop at Tile of destroyed piece (Related to Dragon_Hoard Trinket)
                return;
            }

            if (amountTrinkets > piecesOnBoard.Count) // More trinkets than replaceable pieces --> replace them all, the king is handled separately
            {
                foreach (PieceInfo piece in piecesOnBoard.ToArray())
                {
                    DestroyAndReplace(piece);
                }
                if (!gameHandler.TrinketInv.Contains("Holy_Light") && !King.CurrentTile.TileEffects.Contains("HolyTile")) // Without Holy_Light and off a Holy Tile, the king gets replaced too
                {
                    DestroyAndReplace(King);
                }
            }
            else
            {
                // List of indexes to grab a random piece
                List<int> pieceIndexes = new List<int>();
                for (int i = 0; i < piecesOnBoard.Count; i++)
                {
                    pieceIndexes.Add(i);
                }

                for (int i = 1; i <= amountTrinkets; i++)
                {
                    // Selecting Random Piece
                    int index = pieceIndexes[gameHandler.r.Next(0, pieceIndexes.Count)];
                    PieceInfo randomPieceToDestroy = piecesOnBoard[index];
                    // Indexes are removed by value; each one is unique, so no piece is chosen
                    // twice.
                    pieceIndexes.Remove(index); // No repeat selection
                    DestroyAndReplace(randomPieceToDestroy);
                }
            }
        }
    }

    /// <summary>
    /// Allows three sales per round while the trinket is owned.
    /// </summary>
    void PawnShopInit()
    {
        string TrinketID = "PawnShop";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            AmountPawnShop = 3;
            CanPawnShop = true;
        }
    }

    /// <summary>
    /// Raised by PlrControls.OnPawnShop with the piece to sell. While sales remain, it destroys
    /// that piece and pays 2 coins plus 1 per extra PawnShop copy, so 3 copies pay 4 per sale.
    /// </summary>
    void PawnShop(PieceInfo piece)
    {
        string TrinketID = "PawnShop";
        if (gameHandler.TrinketInv.Contains(TrinketID) && AmountPawnShop > 0)
        {
            Predicate<string> findPredicate = delegate (string trinket)
            {
                return trinket == TrinketID;
            };
            int amountTrinkets = gameHandler.TrinketInv.FindAll(findPredicate).Count() - 1;
            StartCoroutine(WaitAndDestroy(0f, piece.gameObject));
            gameHandler.Coins += 2 + amountTrinkets;
            gameHandler.updateCoinDisplay();
            gameHandler.PlaySFX("Money");
            AmountPawnShop -= 1;
            if (AmountPawnShop == 0)
            {
                CanPawnShop = false;
            }
        }
    }

    /// <summary>
    /// On each white turn, any white piece whose GameObject is named Archbishop and whose
    /// AmountTurnIdle is a multiple of 3 has the counter reset and its current tile marked
    /// HolyTile, if the tile is not marked already.
    /// </summary>
    void HolyTileInit()
    {
        string TrinketID = "HolyTile";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            PieceInfo[] piecesOnBoard = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
            foreach (PieceInfo piece in piecesOnBoard)
            {
                if (piece.isWhite && piece.name == "Archbishop" && piece.AmountTurnIdle % 3 == 0)
                {
                    piece.AmountTurnIdle = 0;
                    if (piece.CurrentTile.TileEffects.Contains("HolyTile") == false)
                    {
                        piece.CurrentTile.AddTileEffect("HolyTile");
                    }
                }
            }
        }
    }

    /// <summary>
    /// A white dragon bishop that lands on a holy tile is destroyed after 1 s, and H is added there
    /// after a 1000 ms await. Because the method is async void, OnPieceMoves carries on without
    /// waiting for it.
    /// </summary>
    async void HolyTile(string to, PieceInfo piece)
    {
        string TrinketID = "HolyTile";
        if (gameHandler.TrinketInv.Contains(TrinketID) && piece.isWhite && piece.PieceName == "DragonBishop")
        {
            TileInfo tile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();
            if (tile.TileEffects.Contains("HolyTile"))
            {
                StartCoroutine(WaitAndDestroy(1f, piece.gameObject));
                await gameHandler.WaitAsync(1000);
                gameHandler.addPiece(tile, "H");
            }
        }
    }

    /// <summary>
    /// Shields the white king from explosions for the current turn.
    /// </summary>
    void VestmentsInit()
    {
        string TrinketID = "Vestments";
        if (gameHandler.TrinketInv.Contains(TrinketID))
        {
            PieceInfo[] piecesOnBoard = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
            foreach (PieceInfo piece in piecesOnBoard)
            {
                if (piece.isWhite && piece.PieceName == "King")
                {
                    ExplosiveResistantPieces.Add(piece);
                }
            }
        }
    }

    /// <summary>
    /// When a black move's destination still holds a white archbishop at the time of the call, that
    /// square explodes with chain reactions allowed.
    /// </summary>
    void Vestments(string to, PieceInfo piece)
    {
        string TrinketID = "Vestments";
        if (gameHandler.TrinketInv.Contains(TrinketID) && piece.isWhite == false)
        {
            TileInfo tile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();
            if (tile.PieceOccupied != null)
            {
                PieceInfo capturedPiece = tile.PieceOccupied;
                if (capturedPiece.isWhite && capturedPiece.PieceName == "Archbishop")
                {
                    VestmentsInit(); // the explosion does not affect the king
                    ExplodePiece(tile, true);
                }
            }
        }
    }


    /// <summary>
    /// Defers an explosion to the end of the frame. ExplodePiece passes false for the blasts it
    /// chains, so a chain goes only one level deep.
    /// </summary>
    IEnumerator recursiveExplosion(TileInfo tile, bool Recursive)
    {
        yield return new WaitForEndOfFrame();
        ExplodePiece(tile, Recursive);
    }

    /// <summary>
    /// Explodes a tile and its neighbours. The occupants are collected now, and after 1000 ms each
    /// one not in ExplosiveResistantPieces is destroyed. With chainReaction owned and recursive
    /// true, each destroyed piece has a chance of 30 + 5 × (copies - 1) percent, 35% with 2 copies,
    /// to set off a non-recursive blast on its own tile. The visual appears 3 units above the tile.
    /// ExplosionsPending covers the whole wait, plus one more second when a chain was started.
    /// </summary>
    async void ExplodePiece(TileInfo tile, bool recursive)
    {
        ExplosionsPending += 1;
        Vector3 explosionPos = tile.transform.position + new Vector3(0, 3, 0);
        List<PieceInfo> piecesToDestroy = new List<PieceInfo>();
        // Unity's implicit bool on an object is false both for null and for a destroyed piece.
        if (tile.PieceOccupied)
        {
            piecesToDestroy.Add(tile.PieceOccupied);
        }
        foreach (TileInfo adjacentTiles in tile.AdjacentTiles)
        {
            if (adjacentTiles.PieceOccupied != null)
            {
                piecesToDestroy.Add(adjacentTiles.PieceOccupied);
            }
        }
        // The list was taken before this wait, so the pieces destroyed are the ones in the blast
        // area when the explosion started.
        await gameHandler.WaitAsync(1000);

        string TrinketID = "chainReaction";
        bool chainReactionAvail = gameHandler.TrinketInv.Contains(TrinketID);
        Predicate<string> foundPredicate = delegate (string trinket)
        {
            return trinket == TrinketID;
        };
        int amountTrinkets = gameHandler.TrinketInv.FindAll(foundPredicate).Count() - 1;
        int ExplodeChance = 30 + (amountTrinkets * 5);
        bool ShouldWait = false;

        foreach (PieceInfo pieceToDestroy in piecesToDestroy)
        {
            bool exclude = false;
            foreach (PieceInfo ExludedPiece in ExplosiveResistantPieces.ToArray())
            {
                if (pieceToDestroy == ExludedPiece)
                {
                    exclude = true;
                    break;
                }
            }
            if (exclude == false && chainReactionAvail == true && recursive == true)
            {
                int RNGesus = gameHandler.r.Next(1, 101);
                gameHandler.randomCount += 1;
                if (RNGesus <= ExplodeChance)
                {
                    ShouldWait = true;
                    // The tile argument is read now, while the piece still exists, before its
                    // destroy is scheduled below.
                    StartCoroutine(recursiveExplosion(pieceToDestroy.CurrentTile, false));
                }
            }
            if (exclude == false)
            {
                StartCoroutine(WaitAndDestroy(0f, pieceToDestroy.gameObject));
            }
        }
        StartCoroutine(Explode(explosionPos));
        if (ShouldWait == true)
        {
            await gameHandler.WaitAsync(1000);
        }
        ExplosionsPending -= 1;
    }


    /// <summary>
    /// Destroys obj after Time seconds. If obj is a rook on a corner of rank 1 or 8, the matching
    /// castling letter is dropped first, before the wait. castlingRights is then rebuilt as white +
    /// black, or "-" when both are empty. Example: with white "KQ" and black "kq", losing the rook
    /// on H8 leaves black "q" and castlingRights "KQq".
    /// </summary>
    IEnumerator WaitAndDestroy(float Time, GameObject obj)
    {
        if (obj.GetComponent<PieceInfo>() != null)
        {
            Debug.Log("object has piece info");
            PieceInfo pieceInfo = obj.GetComponent<PieceInfo>();
            if (pieceInfo.PieceName == "Rook")
            {
                TileInfo rookTile = pieceInfo.CurrentTile;
                if (rookTile != null)
                {
                    if (rookTile.name[1] == '8' && gameHandler.CastlingRightsBlack != "")
                    {
                        if (rookTile.name[0] == 'H' && gameHandler.CastlingRightsBlack.Contains('k'))
                        {
                            gameHandler.CastlingRightsBlack = gameHandler.CastlingRightsBlack.Replace("k", "");
                        }
                        else if (rookTile.name[0] == 'A' && gameHandler.CastlingRightsBlack.Contains('q'))
                        {
                            gameHandler.CastlingRightsBlack = gameHandler.CastlingRightsBlack.Replace("q", "");
                        }
                    }
                    else if (rookTile.name[1] == '1' && gameHandler.CastlingRightsWhite != "")
                    {
                        if (rookTile.name[0] == 'H' && gameHandler.CastlingRightsWhite.Contains('K'))
                        {
                            gameHandler.CastlingRightsWhite = gameHandler.CastlingRightsWhite.Replace("K", "");
                        }
                        else if (rookTile.name[0] == 'A' && gameHandler.CastlingRightsWhite.Contains('Q'))
                        {
                            gameHandler.CastlingRightsWhite = gameHandler.CastlingRightsWhite.Replace("Q", "");
                        }
                    }
                    gameHandler.castlingRights = gameHandler.CastlingRightsBlack == "" && gameHandler.CastlingRightsWhite == "" ? "-" : gameHandler.CastlingRightsWhite + gameHandler.CastlingRightsBlack;
                }
            }
        }

        yield return new WaitForSeconds(Time);
        Destroy(obj);
    }

    /// <summary>
    /// Plays the explosion prefab's particles and sound at pos, then destroys the object after 3 s.
    /// </summary>
    IEnumerator Explode(Vector3 pos)
    {
        GameObject explosion = Instantiate(ExplosionPrefab);

        explosion.transform.position = pos;
        explosion.GetComponent<ParticleSystem>().Play();
        explosion.GetComponent<AudioSource>().Play();

        yield return new WaitForSeconds(3);
        Destroy(explosion);
    }

    /// <summary>
    /// When a king of either colour moves onto a square that still reports an occupant, a piece of
    /// that type is created on the first empty neighbour in AdjacentTiles order. The type code
    /// comes from PieceNameConversion and is upper-cased when WhiteTurn is "w". Nothing spawns if
    /// every neighbour is occupied.
    /// </summary>
    void KingWill(string to, PieceInfo piece)
    {
        string TrinketID = "KingWill";
        if (gameHandler.TrinketInv.Contains(TrinketID) && piece.PieceName == "King")
        {
            TileInfo tile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();
            if (tile.PieceOccupied != null)
            {
                string GeneratedPiece = gameHandler.PieceNameConversion.GetValueOrDefault(tile.PieceOccupied.PieceName);
                GeneratedPiece = gameHandler.WhiteTurn == "w" ? GeneratedPiece.ToUpper() : GeneratedPiece;
                TileInfo TileToSpawn = null;
                foreach (TileInfo adjacentTile in tile.AdjacentTiles)
                {
                    if (adjacentTile.PieceOccupied == null)
                    {
                        TileToSpawn = adjacentTile;
                        break;
                    }
                }
                if (TileToSpawn != null)
                {
                    gameHandler.addPiece(TileToSpawn, GeneratedPiece);
                }
            }
        }
    }


    /// <summary>
    /// When a white archbishop's destination reports an occupant, there is a 25% chance to add a
    /// white pawn on the first empty tile next to the white king, checked in AdjacentTiles order.
    /// </summary>
    void ClerricError(string to, PieceInfo piece)
    {
        string TrinketID = "ClericError";
        if (gameHandler.TrinketInv.Contains(TrinketID) && piece.isWhite && piece.PieceName == "Archbishop")
        {
            TileInfo tile = GameObject.Find("/Board/" + to.Trim().ToUpper()).GetComponent<TileInfo>();
            PieceInfo king = null;
            if (tile.PieceOccupied != null)
            {
                PieceInfo[] piecesOnBoard = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
                foreach (PieceInfo pieceOnBoard in piecesOnBoard)
                {
                    if (pieceOnBoard.PieceName == "King" && pieceOnBoard.isWhite)
                    {
                        king = pieceOnBoard;
                        break;
                    }
                }
                int RNGesus = gameHandler.r.Next(1, 101);
                gameHandler.randomCount += 1;
                if (RNGesus <= 25 && king != null) // Dragon Invasion may have replaced the king this turn
                {
                    TileInfo adjacentTile = null;
                    foreach (TileInfo currentAdjacentTile in king.CurrentTile.AdjacentTiles)
                    {
                        if (currentAdjacentTile.PieceOccupied == null)
                        {
                            adjacentTile = currentAdjacentTile;
                            break;
                        }
                    }
                    if (adjacentTile != null)
                    {
                        gameHandler.addPiece(adjacentTile, "P");
                    }
                }
            }
        }
    }
}
