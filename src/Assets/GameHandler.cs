/*
 * Runs a round-based chess game with a coin shop. It spawns piece prefabs from FEN strings, turns
 * the board back into FEN, and keeps castling, en passant and move-counter state between moves,
 * asking a Stockfish wrapper for legal and chosen moves. A round starts in StartGame, then
 * alternates RegisterPlayerMove (white input) with RegisterStockfishMoveSkillLevel (black engine
 * reply), or loops RegisterStockFishMove when spectating, until RoundOver reports mate, a lost
 * king, fifty moves or threefold repetition. The string Phase is the shared state that menus,
 * shop, save and round buttons branch on, and the static events let other components rewrite FENs
 * and react to moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Cinemachine;
/// <summary>
/// Handlers get the current FEN and return one; RegisterStockFishMove searches the returned string,
/// and with several subscribers C# hands back the last handler's value.
/// </summary>
public delegate string BlackTurnTrigger(string fen);
/// <summary>
/// Raised in AwaitPlayerInput with the current position and the engine's suggested move for white,
/// before white's legal moves are filled in.
/// </summary>
public delegate void WhiteTurnTrigger(string fen, string bestMove);
/// <summary>
/// Both callers raise it before the piece is moved, so pieceMoved is the piece still standing on
/// the from square.
/// </summary>
public delegate void PieceMovedTrigger(string from, string to, PieceInfo? pieceMoved);
public delegate void GetSpecialMovesTrigger();
/// <summary>
/// AwaitPlayerInput uses the int returned by the last handler as the skill level for white's hint
/// move.
/// </summary>
public delegate int BeforeWhiteTurnTrigger();
/// <summary>
/// SelectAndStartRound passes its seeded starting position through this and starts the round from
/// whatever FEN comes back.
/// </summary>
public delegate string RoundStartTrigger(string fen);
public class GameHandler : MonoBehaviour
{
    public AudioClip money;
    public AudioClip Checkmate;
    /// <summary>
    /// When true, FailSafeSave skips saving on quit; set after an explicit save or after the save
    /// file has been deleted.
    /// </summary>
    bool FailSafeToSave = false;
    private AudioSource SFX;
    private GameEventsHandler GEH;
    [Header("Fen Parameters")]
    [Space(20)]
    public string Phase = "Game";
    public int Round = 1;
    /// <summary>
    /// "w" or "b": the side to move, written into every FEN, used to choose which engine settings
    /// apply, and flipped after each registered move.
    /// </summary>
    public string WhiteTurn = "w";
    /// <summary>
    /// Castling is kept per colour and as the combined FEN field; the combined one is "-" when both
    /// are empty, otherwise white's letters then black's, e.g. "K" and "kq" give "Kkq".
    /// </summary>
    public string CastlingRightsBlack = "kq";
    public string CastlingRightsWhite = "KQ";
    public string castlingRights = "KQkq";
    /// <summary>
    /// Either "-" or a lower-case square such as "e3", set after a two-rank Pawn or Sergeant step
    /// and cleared by the next move.
    /// </summary>
    public string enPassantTile = "-";

    [Header("Stockfish")]
    public Stockfish Stockfish;

    [Header("Seed")]
    [Space(10)]
    public string seed;
    /// <summary>
    /// Seeded from the parsed seed; LoadState replays randomCount draws on a fresh instance so a
    /// resumed run continues the same sequence.
    /// </summary>
    public System.Random r;
    public int randomCount = 0;
    /// <summary>
    /// Paid refreshes in the current shop; each one raises the next refresh price by 2 and ExitShop
    /// sets it back to zero.
    /// </summary>
    public int refreshCount = 0;

    public bool IsBossRound = false;
    public string FEN;
    /// <summary>
    /// Half-move clock; reaching exactly 100, fifty moves for each side, ends the round as a draw.
    /// </summary>
    public int HalfMoves;
    public int FullMoves;

    [Header("Player Options")]
    [Space(10)]
    public int Coins = 0;
    public bool PlayWhite = true;
    /// <summary>
    /// When true StartGame lets the engine play both sides in a loop; when false the player moves
    /// white and the engine answers as black.
    /// </summary>
    public bool Spectate = true;
    public List<string> TrinketInv = new List<string>();



    [Header("White Stockfish")]
    [Space(10)]
    public int WhiteLevel;
    public bool WhiteForceMate;
    public bool WhiteRandomMoves;

    /// <summary>
    /// In random-move mode, the chance that the top line (key 0) is played; it is compared with a
    /// roll from 1 to 99, so 99 or 100 always picks it.
    /// </summary>
    [Range(0,100)]
    public int WhiteChanceBestMove;
    public bool WhiteIncludeBestMove;
    /// <summary>
    /// Depth, number of lines and chosen line key are read only by RegisterStockFishMove;
    /// RegisterStockfishMoveSkillLevel uses depth and level alone.
    /// </summary>
    public int WhiteDepth = 5;
    public int WhiteLines = 1;
    public int WhiteBestLine = 1;


    [Header("Black Stockfish")]
    [Space(10)]
    public int BlackLevel;
    public bool BlackForceMate;
    public bool BlackRandomMoves;

    [Range(0,100)]
    public int BlackChanceBestMove;
    public bool BlackIncludeBestMove;
    /// <summary>
    /// With these defaults black asks for five lines and plays the one under key 3 rather than key
    /// 0 when spectating.
    /// </summary>
    public int BlackDepth = 18;
    public int BlackLines = 5;
    public int BlackBestLine = 3;


    [Header("WhitePrefabs")]
    [Space(50)]
    public GameObject WhiteBishopPrefab;
    public GameObject WhitePawnPrefab;
    public GameObject WhiteKnightPrefab;
    public GameObject WhiteQueenPrefab;
    public GameObject WhiteRookPrefab;
    public GameObject WhiteKingPrefab;
    public GameObject WhiteAmazonPrefab;
    public GameObject WhiteChancellorPrefab;
    public GameObject WhiteCamelPrefab;
    public GameObject WhiteWildeBeestPrefab;
    public GameObject WhiteDragonBishopPrefab;
    public GameObject WhiteArchbishopPrefab;
    public GameObject WhiteGeneralPrefab;
    public GameObject WhiteSergeantPrefab;
    public GameObject WhiteWazirPrefab;
    public GameObject WhiteFerzPrefab;
    [Header("BlackPrefabs")]
    [Space(10)]
    public GameObject BlackBishopPrefab;
    public GameObject BlackKnightPrefab;
    public GameObject BlackQueenPrefab;
    public GameObject BlackPawnPrefab;
    public GameObject BlackRookPrefab;
    public GameObject BlackKingPrefab;
    public GameObject BlackAmazonPrefab;
    public GameObject BlackChancellorPrefab;
    public GameObject BlackCamelPrefab;
    public GameObject BlackWildeBeestPrefab;
    public GameObject BlackDragonBishopPrefab;
    public GameObject BlackArchbishopPrefab;
    public GameObject BlackGeneralPrefab;
    public GameObject BlackSergeantPrefab;
    public GameObject BlackWazirPrefab;
    public GameObject BlackFerzPrefab;


    [Space(5)]
    public GameObject LegalMovePrefab;

    public ShopUI shopController;

    /// <summary>
    /// Tiles whose LegalDisplay holds a marker, paired with LegalMoves holding the markers;
    /// HideLegalMoves destroys through both lists and empties them.
    /// </summary>
    public List<TileInfo> DisplayedLegalMoves = new List<TileInfo>();

    public List<GameObject> LegalMoves = new List<GameObject>();

    /// <summary>
    /// Rebuilt from scratch on every SaveState and wrapped in GameSettings.
    /// </summary>
    Dictionary<string, object> properties;

    /// <summary>
    /// Maps single FEN letters (upper case white, lower case black) and two-character
    /// side-plus-letter promotion keys such as "wq" to prefabs; the two-character keys exist only
    /// for rook, bishop, knight, queen and amazon.
    /// </summary>
    private Dictionary<string, GameObject> PromotionConversion = new Dictionary<string, GameObject>();
    /// <summary>
    /// Piece name to lower-case FEN letter; TransformBoardToFEN reads it forwards, while addPiece
    /// and PromotePiece search it by value to name pieces.
    /// </summary>
    public Dictionary<string, string> PieceNameConversion = new Dictionary<string, string>();

    /// <summary>
    /// Piece-placement parts of positions reached this round, compared against on every move to
    /// detect a third repetition.
    /// </summary>
    private List<string> FenLog = new List<string>();


    [Header("GUI")]
    public GameObject GUI;
    public Text coinDisplay;
    public Text roundDisplay;
    public GameObject InventoryDisplay;
    public Text SkillDisplay;
    /// <summary>
    /// Every TileInfo under the Board object, gathered once in Start and reused for board-wide
    /// loops.
    /// </summary>
    private TileInfo[] Tiles;

    public static event RoundStartTrigger RoundStartTrigger;
    public static event WhiteTurnTrigger? WhiteTurnTrigger;
    public static event GetSpecialMovesTrigger GetSpecialMovesTrigger;
    public static event BlackTurnTrigger? BlackTurnTrigger;
    public static event PieceMovedTrigger? PieceMovedTrigger;
    public static event BeforeWhiteTurnTrigger? BeforeWhiteTurnTrigger;
    /// <summary>
    /// Start runs as a coroutine: it wires quit saving, hides the HUD, fills both lookup tables,
    /// then shows the opening position and the menu.
    /// </summary>
    IEnumerator Start()
    {
        GEH = GameObject.Find("/EventSystem").GetComponent<GameEventsHandler>();
        // Any quit request first passes through FailSafeSave, which saves unless a save was
        // already made.
        Application.wantsToQuit += FailSafeSave;
        SFX = transform.Find("SFX").GetComponent<AudioSource>();
        // The HUD stays hidden until a round starts or a save is loaded.
        InventoryDisplay.SetActive(false);
        coinDisplay.transform.parent.gameObject.SetActive(false);
        roundDisplay.transform.parent.gameObject.SetActive(false);
        SkillDisplay.transform.parent.gameObject.SetActive(false);

        // Every piece name used by TransformBoardToFEN must appear here, or its FEN letter comes
        // back null.
        PieceNameConversion.Add("Pawn", "p");
        PieceNameConversion.Add("Rook", "r");
        PieceNameConversion.Add("Knight", "n");
        PieceNameConversion.Add("Bishop", "b");
        PieceNameConversion.Add("King", "k");
        PieceNameConversion.Add("Queen", "q");

        PieceNameConversion.Add("Amazon", "a");
        //Added fairies
        PieceNameConversion.Add("Chancellor", "e");
        PieceNameConversion.Add("Ferz", "f");
        PieceNameConversion.Add("Archbishop", "h");
        PieceNameConversion.Add("DragonBishop", "z");
        //Added Leapers
        PieceNameConversion.Add("Camel", "c");
        PieceNameConversion.Add("WildaBeest", "v");

        PieceNameConversion.Add("Sergeant", "s");

        PieceNameConversion.Add("Wazir", "w");
        PieceNameConversion.Add("General", "m");

        // Promotion keys are the side to move followed by the promotion letter, as
        // RegisterPlayerMove and the engine move paths build them, e.g. "w" + 'q' gives "wq".
        PromotionConversion.Add("wr", WhiteRookPrefab);
        PromotionConversion.Add("wb", WhiteBishopPrefab);
        PromotionConversion.Add("wn", WhiteKnightPrefab);
        PromotionConversion.Add("wq", WhiteQueenPrefab);
        PromotionConversion.Add("wa", WhiteAmazonPrefab);
        //END

        PromotionConversion.Add("br", BlackRookPrefab);
        PromotionConversion.Add("bb", BlackBishopPrefab);
        PromotionConversion.Add("bn", BlackKnightPrefab);
        PromotionConversion.Add("bq", BlackQueenPrefab);
        PromotionConversion.Add("ba", BlackAmazonPrefab);
        //END

        PromotionConversion.Add("r", BlackRookPrefab);
        PromotionConversion.Add("R", WhiteRookPrefab);
        PromotionConversion.Add("b", BlackBishopPrefab);
        PromotionConversion.Add("B", WhiteBishopPrefab);
        PromotionConversion.Add("n", BlackKnightPrefab);
        PromotionConversion.Add("N", WhiteKnightPrefab);
        PromotionConversion.Add("q", BlackQueenPrefab);
        PromotionConversion.Add("Q", WhiteQueenPrefab);
        PromotionConversion.Add("k", BlackKingPrefab);
        PromotionConversion.Add("K", WhiteKingPrefab);
        PromotionConversion.Add("p", BlackPawnPrefab);
        PromotionConversion.Add("P", WhitePawnPrefab);
        PromotionConversion.Add("a", BlackAmazonPrefab);
        PromotionConversion.Add("A", WhiteAmazonPrefab);

        PromotionConversion.Add("e", BlackChancellorPrefab);
        PromotionConversion.Add("E", WhiteChancellorPrefab);

        PromotionConversion.Add("f", BlackFerzPrefab);
        PromotionConversion.Add("F", WhiteFerzPrefab);

        PromotionConversion.Add("h", BlackArchbishopPrefab);
        PromotionConversion.Add("H", WhiteArchbishopPrefab);

        PromotionConversion.Add("z", BlackDragonBishopPrefab);
        PromotionConversion.Add("Z", WhiteDragonBishopPrefab);

        PromotionConversion.Add("c", BlackCamelPrefab);
        PromotionConversion.Add("C", WhiteCamelPrefab);

        PromotionConversion.Add("v", BlackWildeBeestPrefab);
        PromotionConversion.Add("V", WhiteWildeBeestPrefab);

        PromotionConversion.Add("s", BlackSergeantPrefab);
        PromotionConversion.Add("S", WhiteSergeantPrefab);

        PromotionConversion.Add("w", BlackWazirPrefab);
        PromotionConversion.Add("W", WhiteWazirPrefab);

        PromotionConversion.Add("m", BlackGeneralPrefab);
        PromotionConversion.Add("M", WhiteGeneralPrefab);


        Tiles = GameObject.Find("Board").GetComponentsInChildren<TileInfo>();
        // The standard starting position is loaded only once the first frame has finished.
        yield return new WaitForEndOfFrame();
        LoadFEN("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1");



        // Starts the menu camera orbit, which lasts until Phase becomes "Game".
        StartCoroutine(MainMenuIdle());
        Button ContinueBtn = GameObject.Find("/MainMenu/MainMenu/ContinueBtn").GetComponent<Button>();
        // With no saved data, Continue cannot be pressed.
        if (SaveDataClass.GetData() == null)
        {
            ContinueBtn.interactable = false;
        }

    }
    /// <summary>
    /// Orbits the camera around the player while menus or the shop are up, then hands control back
    /// to Cinemachine once Phase is "Game".
    /// </summary>
    IEnumerator MainMenuIdle(){
        Camera cam = GameObject.Find("/MainCamera").GetComponent<Camera>();
        CinemachineBrain machine = cam.GetComponent<CinemachineBrain>();

        // A second call while an orbit is running finds the brain already disabled and returns at
        // once, so only one loop moves the camera.
        if (machine.enabled){
            PlrControls plr = GameObject.Find("/PlrController").GetComponent<PlrControls>();
            plr.LockCameraPosition = true;
            machine.enabled = false;
            while(Phase != "Game"){
                // The camera is pinned 18 units ahead and 12 above this object, which turns 0.1
                // degrees a frame, so the camera circles while facing the player.
                Vector3 cameraPin = new Vector3(0, 12, 18);
                Vector3 endPos = transform.position + transform.forward * cameraPin.z + transform.up * cameraPin.y;
                cam.transform.position = endPos;
                cam.transform.LookAt(plr.transform.position);
                transform.Rotate(new Vector3(0, 0.1f, 0));
                yield return new WaitForEndOfFrame();
            }
            machine.enabled = true;
            plr.LockCameraPosition = false;
        }
        
    }
    /// <summary>
    /// Brings castling rights in line with the pieces actually on the board after a FEN is loaded:
    /// an empty E1 or E8 wipes that colour's rights, and a corner that is empty or holds a non-rook
    /// drops that side's letter.
    /// </summary>
    void DoubleCheckBoard(){
        // FEN is captured before the rights are corrected; the move handlers rebuild it from the
        // board before using it.
        FEN = TransformBoardToFEN();
        foreach (TileInfo Tile in Tiles){
            if (Tile.name == "E1" || Tile.name == "E8"){
                if (Tile.PieceOccupied == null){
                    if (Tile.name == "E1"){
                        CastlingRightsWhite = "";
                    } else{
                        CastlingRightsBlack = "";
                    }
                    castlingRights = (CastlingRightsWhite == "" && CastlingRightsBlack == "") ? "-" : CastlingRightsWhite + CastlingRightsBlack;
                }
            }
            if (Tile.name == "H8" || Tile.name == "A8" || Tile.name == "A1" || Tile.name == "H1"){
                // Corner to letter: A gives queen side, H king side, upper case on rank 1, so A8
                // gives 'q' and H1 gives 'K'.
                char side = (Tile.name[0] == 'A' ? 'q' : 'k');
                char colour = Tile.name[1] == '8' ? side : side.ToString().ToUpper()[0];
                
                if (Tile.name[1] == '1'){
                    if (CastlingRightsWhite.Contains(colour) && Tile.PieceOccupied == null){
                        CastlingRightsWhite = CastlingRightsWhite.Replace(colour.ToString(), "");
                    } else if (CastlingRightsWhite.Contains(colour) && Tile.PieceOccupied != null && Tile.PieceOccupied.PieceName != "Rook"){
                            CastlingRightsWhite = CastlingRightsWhite.Replace(colour.ToString(), "");
                    }
                } else{
                    if (CastlingRightsBlack.Contains(colour) && Tile.PieceOccupied == null){
                        CastlingRightsBlack = CastlingRightsBlack.Replace(colour.ToString(), "");
                    }else if (CastlingRightsBlack.Contains(colour) && Tile.PieceOccupied != null && Tile.PieceOccupied.PieceName != "Rook"){
                            CastlingRightsBlack = CastlingRightsBlack.Replace(colour.ToString(), "");
                    }
                }
            }
        }
        castlingRights = (CastlingRightsWhite == "" && CastlingRightsBlack == "") ? "-" : CastlingRightsWhite + CastlingRightsBlack;
    }
    /// <summary>
    /// Converts a non-negative number to base 36 with digits 0-9 then A-Z, padded to six
    /// characters; 36 gives "000010", and zero or a negative value gives "000000".
    /// </summary>
    static string ToBase36(long number)
    {
        if (number == 0) return "000000";
        string result = string.Empty;
        while (number > 0)
        {
            result = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[(int)(number % 36)] + result;
            number /= 36;
        }

        return result.PadLeft(6, '0');
    }
    /// <summary>
    /// Reads a base-36 string back into an int, e.g. "10" gives 1 * 36 + 0 = 36; leading zeros add
    /// nothing.
    /// </summary>
    int ParseSeed(string seed)
    {
        string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        int baseValue = chars.Length; // 36

        int result = 0;
        foreach (char c in seed)
        {
            // Only digits and upper-case letters are accepted; anything else throws, which
            // NewGameBtnFunction catches to fall back to a random seed.
            int value = chars.IndexOf(c);
            if (value == -1)
                throw new FormatException("Invalid character in input string.");
            result = result * baseValue + value;
        }
        return result;
    }

    /// <summary>
    /// Any value from Next(0, int.MaxValue) is below 36^6 = 2,176,782,336, so the seed is always
    /// six characters and ParseSeed reads it back to the same number.
    /// </summary>
    string GenerateRandomSeed()
    {
        // A large value that fits easily in an unsigned 32-bit integer.
        int randSeed = new System.Random(Environment.TickCount).Next(0, int.MaxValue);
        return ToBase36(randSeed);
    }

    // Save the current state of the game
    public void SaveState()
    {
        // Nothing is saved from the main menu.
        if(Phase == "MainMenu"){
            return;
        }
        FEN = TransformBoardToFEN();
        List<string> holyTile = new List<string>();
        // Holy tiles are recorded only when Phase contains "Game", because only those phases
        // rebuild the board on load.
        if(Phase.Contains("Game")){
            foreach(TileInfo tile in Tiles){
                if(tile.TileEffects.Contains("HolyTile")){
                    holyTile.Add(tile.name);
                }
            }
        }
        // Only black's engine settings are stored; white's keep whatever values they hold when
        // loading. HalfMoves and FullMoves also travel inside the FEN string.
        properties = new Dictionary<string, object>
        {
            { "Seed", seed },
            { "Phase", Phase },
            { "Round", Round },

            { "refreshCount", refreshCount },
            { "randomCount", randomCount },

            { "FEN", FEN },
            { "WhiteTurn", WhiteTurn },
            { "CastlingRightsBlack", CastlingRightsBlack },
            { "CastlingRightsWhite", CastlingRightsWhite },
            { "castlingRights", castlingRights },
            { "enPassantTile", enPassantTile },
            { "HalfMoves", HalfMoves },
            { "FullMoves", FullMoves },
            { "TrinketInv", TrinketInv.ToArray() },
            { "Coins", Coins},

            { "PlayWhite", PlayWhite },
            { "HolyTiles", holyTile },

            { "BlackELO", BlackLevel },
            { "BlackDepth", BlackDepth },
            { "BlackLines", BlackLines },
            { "BlackBestLine", BlackBestLine },
            { "BlackForceMate", BlackForceMate },
            { "BlackRandomMoves", BlackRandomMoves },
            { "BlackChanceBestMove", BlackChanceBestMove },
            { "BlackIncludeBestMove", BlackIncludeBestMove},
        };
        SaveDataClass.SaveData(new GameSettings(properties));
    }

    // Load state from a file

    public void LoadState()
    {
        // Restores a saved run and resumes the phase it was saved in: a game position, a shop, or
        // a round result screen; with no saved data nothing changes.
        var gameSettings = SaveDataClass.GetData();
        if (gameSettings != null)
        {
            seed = (string)gameSettings["Seed"];
            // A fresh generator from the same seed, advanced below by the recorded number of
            // draws; randomCount 3 means three discarded Next() calls.
            r = new System.Random(ParseSeed(seed));
            Phase = (string)gameSettings["Phase"];
            randomCount = Convert.ToInt32(gameSettings["randomCount"]);
            Round = Convert.ToInt32(gameSettings["Round"]);

            Coins = Convert.ToInt32(gameSettings["Coins"]);
            PlayWhite = (bool)gameSettings["PlayWhite"];

            // Saved trinkets are appended to TrinketInv, then each is shown in the shop inventory.
            foreach (string Trinket in (JArray)gameSettings["TrinketInv"]){
                TrinketInv.Add(Trinket);
            }
            for (int i = 1; i <= randomCount; i++){
                r.Next();
            }
            foreach (string Trinket in TrinketInv){
                shopController.AddTrinketToInventory(Trinket);
            }
            // Substring matches, so "Game" also matches "Intermission Game" and "Shop" also
            // matches "Intermission Shop".
            Regex GameBoardMatch = new Regex("Game");
            Regex ShopRegMatch = new Regex("Shop");
            if (GameBoardMatch.IsMatch(Phase)){
                JArray HolyTile = (JArray)gameSettings["HolyTiles"];
                if (HolyTile != null && HolyTile.Count > 0){
                    foreach (string i in HolyTile){
                        GameObject.Find("/Board/"+i).GetComponent<TileInfo>().AddTileEffect("HolyTile");
                    }
                }
                
                // StartGame reparses this FEN, and LoadFEN then overwrites the turn, castling, en
                // passant and counters from it.
                FEN = (string)gameSettings["FEN"];
                WhiteTurn = (string)gameSettings["WhiteTurn"];
                CastlingRightsBlack = (string)gameSettings["CastlingRightsBlack"];
                CastlingRightsWhite = (string)gameSettings["CastlingRightsWhite"];
                castlingRights = (string)gameSettings["castlingRights"];
                enPassantTile = (string)gameSettings["enPassantTile"];
                BlackLevel = Convert.ToInt32(gameSettings["BlackELO"]);
                BlackDepth = Convert.ToInt32(gameSettings["BlackDepth"]);
                BlackLines = Convert.ToInt32(gameSettings["BlackLines"]);
                BlackBestLine = Convert.ToInt32(gameSettings["BlackBestLine"]);
                BlackForceMate = (bool)gameSettings["BlackForceMate"];
                BlackRandomMoves = (bool)gameSettings["BlackRandomMoves"];
                BlackChanceBestMove = Convert.ToInt32(gameSettings["BlackChanceBestMove"]);
                BlackIncludeBestMove = (bool)gameSettings["BlackIncludeBestMove"];
                coinDisplay.transform.parent.gameObject.SetActive(true);
                roundDisplay.transform.parent.gameObject.SetActive(true);
                SkillDisplay.transform.parent.gameObject.SetActive(true);
                updateCoinDisplay();
                updateRoundDisplay();
                updateSkillDisplay();
                StartGame(FEN);
            } else if (ShopRegMatch.IsMatch(Phase)){
                // The refresh count is restored only for a shop, so prices continue where they
                // stood.
                refreshCount = Convert.ToInt32(gameSettings["refreshCount"]);
                BlackLevel = Convert.ToInt32(gameSettings["BlackELO"]);
                coinDisplay.transform.parent.gameObject.SetActive(true);
                roundDisplay.transform.parent.gameObject.SetActive(true);
                SkillDisplay.transform.parent.gameObject.SetActive(true);
                updateCoinDisplay();
                updateRoundDisplay();
                updateSkillDisplay();
                GotoShop();
            } else if (Phase == "RoundWin" || Phase == "RoundDraw" ){
                BlackLevel = Convert.ToInt32(gameSettings["BlackELO"]);
                coinDisplay.transform.parent.gameObject.SetActive(true);
                roundDisplay.transform.parent.gameObject.SetActive(true);
                SkillDisplay.transform.parent.gameObject.SetActive(true);
                updateCoinDisplay();
                updateRoundDisplay();
                updateSkillDisplay();
                // The result screen is shown again without replaying the round.
                RoundOver(Phase == "RoundWin" ? "Win" : "Draw");
            }

        }
    }

    // Apply a board state from a FEN string
    // Example:
    // rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1
    private void LoadFEN(string FEN)
    {
        // Each existing piece is detached from its tile and destroyed before the new position is
        // spawned.
        foreach (PieceInfo piece in GameObject.Find("Pieces").GetComponentsInChildren<PieceInfo>())
        {
            piece.CurrentTile.PieceOccupied = null;
            Destroy(piece.gameObject);
        }

        // setting each parts of the FEN using split
        string[] board_info = FEN.Split(" "); // split the FEN into substrings for parsing

        string Piece = board_info[0];
        string WhiteTurn = board_info[1];
        string Castling = board_info[2];
        string EnPassant = board_info[3];
        string HalfMoves = board_info[4];
        string FullMoves = board_info[5];

        // Filtering castling rights depending on the colour
        Regex whiteReg = new Regex("(K?)(Q?)");
        Regex blackReg = new Regex("(k?)(q?)");
        this.castlingRights = Castling;
        MatchCollection mBlack = blackReg.Matches(this.castlingRights);
        MatchCollection mWhite = whiteReg.Matches(this.castlingRights);
        foreach (Match castle in mBlack)
        {
            if (castle.Value != "")
            {
                this.CastlingRightsBlack = castle.Value;
            }
        }
        foreach (Match castle in mWhite)
        {
            if (castle.Value != "")
            {
                this.CastlingRightsWhite = castle.Value;
            }
        }
        // a colour with no castling rights in the FEN (or "-" for both) has none
        this.CastlingRightsBlack = Castling.Any(char.IsLower) ? this.CastlingRightsBlack : "";
        this.CastlingRightsWhite = Castling.Any(char.IsUpper) ? this.CastlingRightsWhite : "";

        this.enPassantTile = EnPassant;
        this.FullMoves = int.Parse(FullMoves);
        this.HalfMoves = int.Parse(HalfMoves);
        this.WhiteTurn = WhiteTurn;
        string[] FenMatches = Piece.Split("/"); // split the first part of the FEN into substrings for parsing
        string LetterGrid = "ABCDEFGH"; // define a reference grid for the piece spawn using the FEN
        string NumberGrid = "12345678"; // define a reference grid for the piece spawn using the FEN
        Regex PieceFenRegex = new Regex(@"\d");
        // FEN lists rank 8 first, so rows 7 reads FenMatches[0] and labels its tiles with rank
        // "8".
        for (int rows = 7; rows >= 0; rows--) // Loop for every rows
        {
            //row label
            string GridNumber = NumberGrid[rows].ToString(); // reference of the row

            //read the rows of the FEN
            // i.e rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 : first row on the FEN : rnbqkbnr
            string FenRow = FenMatches[7 - rows];
            
            int colNum = 0;
            for (int i = 0; i <= FenRow.Length - 1; i++)
            {
                string cell = FenRow[i].ToString();
                // A bare "8" is a fully empty rank, so the rest of the row is skipped.
                if (cell == "8")
                { 
                    break;
                }// FEN have colletion of 8 pieces by rows, safe guard preventing infinate loop
                else if (PieceFenRegex.Match(cell).Success)
                {
                    // A digit skips that many files: in "4P3", the 4 moves colNum from 0 to 3, the
                    // shared increment makes it 4, and P lands on file E.
                    int EmptyTileAmount = Convert.ToInt32(cell);
                    colNum += EmptyTileAmount - 1;
                }
                else
                {
                    string GridLetters = LetterGrid[colNum].ToString(); // reference of the column
                                                                        // get the position of the tile in the board using the reference grid
                    TileInfo gridTileInfo = GameObject.Find("/Board/" + GridLetters + GridNumber).GetComponent<TileInfo>();
                    if (gridTileInfo != null) // check if the grid spot is empty
                    {
                        addPiece(gridTileInfo, cell); // add the piece to the respective grid spot
                    }
                }
                colNum += 1;
            }
        }
    }

    /// <summary>
    /// Spawns the prefab for one FEN letter onto a tile, names it, sets its colour and links it to
    /// the tile; unknown letters throw.
    /// </summary>
    public void addPiece(TileInfo tile, string pieceString)
    {
        GameObject pieceToSpawn = PromotionConversion.GetValueOrDefault(pieceString);
        // Upper case means white, so "Q" is white and "q" black.
        bool isFenWhite = (pieceString == pieceString.ToUpper());
        if (pieceToSpawn != null)
        {
            PieceInfo PieceOfTile = Instantiate(pieceToSpawn, GameObject.Find("/Pieces").transform).GetComponent<PieceInfo>(); // spawn the corresponding piece
            PieceOfTile.transform.position = tile.transform.position + Vector3New(0, 0.075f, 0);   // move the spawned piece to the grid spot
            // Reverse lookup by letter, so "v" yields the name stored for it, "WildaBeest".
            string PieceName = PieceNameConversion.FirstOrDefault(x => x.Value == pieceString.ToLower()).Key; // retreive the name of the piece
            if (PieceName != null)
            {
                PieceOfTile.name = PieceName;
                PieceOfTile.isWhite = isFenWhite;
                PieceOfTile.Init();
                tile.PieceOccupied = PieceOfTile;
            }
            else
            {
                throw new Exception("PIECE NAME CONVERSION ERROR : \npiece string received : " + pieceString + "\nThis piece does not exists in the piece name conversion dictionnary.\nPlease add all missing dependencies for this piece.");
            }
        }
        else
        {
            throw new Exception("PROMOTION CONVERTION ERROR : \npiece string received : " + pieceString + "\nThis piece does not exists in the  promotion conversion dictionnary.\nPlease add all missing dependencies for this piece.");
        }
    }


    /// <summary>
    /// Non-blocking pause used by the async move handlers to space out board updates and engine
    /// calls.
    /// </summary>
    public async Task WaitAsync(int milliseconds)
    {
        await Task.Delay(milliseconds);
    }

    /// <summary>
    /// Replaces every piece's AvailibleMoves with the engine's legal moves; each move string gives
    /// a from and a to square.
    /// </summary>
    private void UpdateLegalMoves(List<string> Moves)
    {
        Regex searchGetMove = new Regex("([a-h]\\d)");
        foreach (TileInfo Tile in Tiles)
        {
            if (Tile.PieceOccupied)
            {
                Tile.PieceOccupied.AvailibleMoves.Clear();
            }
        }
        foreach (string Move in Moves)
        {
            // Only the first two squares are kept, so "e7e8q" adds e8 to the piece on e7 and drops
            // the promotion letter.
            string FromSquare = searchGetMove.Matches(Move)[0].Value;
            string GoToSquare = searchGetMove.Matches(Move)[1].Value;
            TileInfo FromInfo = GameObject.Find("/Board/" + FromSquare.ToUpper()).GetComponent<TileInfo>();
            TileInfo GoToInfo = GameObject.Find("/Board/" + GoToSquare.ToUpper()).GetComponent<TileInfo>();
            FromInfo.PieceOccupied.AvailibleMoves.Add(GoToInfo);
        }
    }

    /// <summary>
    /// Places one marker per reachable tile of the piece on Tile and records both tile and marker
    /// for HideLegalMoves.
    /// </summary>
    public void DisplayLegalMoves(TileInfo Tile)
    {
        foreach (TileInfo Legal in Tile.PieceOccupied.AvailibleMoves)
        {
            GameObject LegalIcon = Instantiate(LegalMovePrefab, Legal.transform.position + new Vector3(0, 0.076f, 0), Quaternion.identity);
            Legal.LegalDisplay = LegalIcon;
            DisplayedLegalMoves.Add(Legal);
            LegalMoves.Add(LegalIcon);
        }
    }

    public void HideLegalMoves()
    {
        foreach (TileInfo Displayed in DisplayedLegalMoves)
        {
            Destroy(Displayed.LegalDisplay);
            Displayed.LegalDisplay = null;
        }
        // Iterates a copy of the list.
        foreach (GameObject Move in LegalMoves.ToArray())
        {
            Destroy(Move);
        }
        DisplayedLegalMoves.Clear();
        LegalMoves.Clear();
    }

    /// <summary>
    /// Callers flip WhiteTurn only after this call, so "b" here means black has just moved and the
    /// full-move number goes up, e.g. from 1 to 2 after black's first move.
    /// </summary>
    public void movePieceToSquare(string tileName, string tileTo)
    {
        GameObject.Find("/Board/" + tileName.ToUpper()).GetComponent<TileInfo>().PieceOccupied.MovePieceToTile(tileTo);
        FullMoves = (WhiteTurn == "b" ? FullMoves + 1 : FullMoves);
    }

    /// <summary>
    /// Replaces the piece on the promotion tile with the prefab for a two-character key such as
    /// "bq", and names it from the key's letter.
    /// </summary>
    IEnumerator PromotePiece(string promotionTo, string tileOfPromotion)
    {

        // The swap runs one second after the move is registered; whatever then stands on the tile
        // is destroyed and replaced.
        yield return new WaitForSeconds(1);
        TileInfo tile = GameObject.Find("/Board/" + tileOfPromotion.ToUpper().Trim()).GetComponent<TileInfo>();
        Destroy(tile.PieceOccupied.gameObject);
        tile.PieceOccupied = null;
        Vector3 tilePos = tile.transform.position + new Vector3(0, 0.075f, 0);
        GameObject newPiece = Instantiate(PromotionConversion.GetValueOrDefault(promotionTo), tilePos, Quaternion.identity);
        newPiece.transform.parent = GameObject.Find("/Pieces").transform;
        PieceInfo pieceInfo = newPiece.GetComponent<PieceInfo>();
        pieceInfo.CurrentTile = tile;
        tile.PieceOccupied = pieceInfo;
        // The second character is the piece letter: "bq" gives "q", whose name is "Queen".
        string reverseSearch = String.Format("{0}", promotionTo[1]);//piece string
        string promotionRef = PieceNameConversion.FirstOrDefault(x => x.Value == reverseSearch).Key;
        pieceInfo.PieceName = promotionRef;
    }

    /// <summary>
    /// Builds a full FEN from the tiles, rank 8 down to rank 1, files A to H, and appends the turn,
    /// castling, en passant and counter fields.
    /// </summary>
    private string TransformBoardToFEN()
    {
        string letterGrid = "ABCDEFGH";
        string numberGrid = "12345678";
        string result = "";
        string fenResult = String.Format(" {0} {1} {2} {3} {4}", WhiteTurn, castlingRights, enPassantTile, HalfMoves, FullMoves);
        for (int rows = 7; rows >= 0; rows--)
        {
            string rowFen = "";
            int empty_tile_counter = 0;

            for (int cols = 0; cols < 8; cols++)
            {
                string currentTile = String.Format("{0}{1}", letterGrid[cols], numberGrid[rows]);
                TileInfo gridTile = GameObject.Find("/Board/" + currentTile).GetComponent<TileInfo>();
                if (gridTile.PieceOccupied != null)
                {
                    // A run of empty tiles is written as its count before the next piece, so a
                    // rank with only a white pawn on E reads "4P3".
                    if (empty_tile_counter != 0)
                    {
                        rowFen += String.Format("{0}", empty_tile_counter);
                        empty_tile_counter = 0;
                    }

                    string FENString = PieceNameConversion.GetValueOrDefault(gridTile.PieceOccupied.PieceName);//piece string
                    if (gridTile.PieceOccupied.isWhite)
                    {
                        FENString = FENString.ToUpper();
                    }
                    rowFen += FENString;
                }
                else
                {
                    empty_tile_counter += 1;
                }
            }
            if (empty_tile_counter != 0)
            {
                rowFen += String.Format("{0}", empty_tile_counter);
            }
            if (rows != 0)
            {
                rowFen += "/";
            }
            result += rowFen;
        }
        result += fenResult;
        return result;
    }
    /// <summary>
    /// Updates the FEN state for a move that has not been made yet: captures en passant, moves the
    /// rook when castling, trims castling rights, resets or advances the half-move clock, awards
    /// coins, then picks a sound.
    /// </summary>
    private async void UpdateFenParameters(string from, string GoTo)
    {
        string letterGrid = "ABCDEFGH";
        string numberGrid = "12345678";
        TileInfo fromTileInfo = GameObject.Find("/Board/" + from.ToUpper().Trim()).GetComponent<TileInfo>();
        TileInfo GoToTileInfo = GameObject.Find("/Board/" + GoTo.ToUpper().Trim()).GetComponent<TileInfo>();
        GoTo = GoTo.Trim();
        from = from.Trim();
        PieceInfo pieceToMove = fromTileInfo.PieceOccupied;
        PieceInfo pieceToCapture = GoToTileInfo.PieceOccupied;
        // If the from tile is empty, nothing is updated and no sound plays.
        if (pieceToMove != null)
        {
            string AudioOption = "move";
            // Sergeants follow pawn rules here for the clock, en passant and the promotion sound.
            if (pieceToMove.PieceName == "Pawn" || pieceToMove.PieceName == "Sergeant")
            {
                HalfMoves = 0; // if a pawn moves the half moves is restarted
                if (GoToTileInfo.name[1] == '8' || GoToTileInfo.name[1] == '1'){AudioOption = "promote";}
                if (GoToTileInfo.name.ToLower().Trim() == enPassantTile.Trim()) // if this tile is the en passant tile capture the opposition pawn.
                {
                    // White capturing en passant on e6 takes the pawn one rank lower: rank index 5
                    // plus -1 gives '5', so e5 is cleared.
                    int rankOffset = WhiteTurn == "w" ? -1 : 1;
                    string tileToCapture = String.Concat(GoTo[0].ToString(), numberGrid[numberGrid.IndexOf(GoTo[1]) + rankOffset].ToString());
                    TileInfo TileToCaptureTileInfo = GameObject.Find("/Board/" + tileToCapture.ToUpper()).GetComponent<TileInfo>();
                    PieceInfo pieceToPassantCapture = TileToCaptureTileInfo.PieceOccupied;
                    TileToCaptureTileInfo.PieceOccupied = null;
                    Destroy(pieceToPassantCapture.gameObject);
                }
                enPassantTile = "-"; // an en passant square lasts one move
                // change the en passant var to the skipped tile if this pawn is over two squares.
                int fromIndexNumber = numberGrid.IndexOf(from[1]) + 1;
                // A two-rank step, e.g. e2 to e4, makes the skipped tile the en passant square,
                // taken from the destination's Bottom neighbour for white and Up for black.
                if (System.Math.Abs((numberGrid.IndexOf(GoTo[1]) + 1) - fromIndexNumber) == 2)
                {
                    TileInfo EnpassantAvailible = pieceToMove.isWhite ? GoToTileInfo.Bottom : GoToTileInfo.Up;
                    enPassantTile = EnpassantAvailible.name.ToLower().Trim() ?? "";
                }
            }
            else if (pieceToMove.PieceName == "King") // if the piece moved if the castling kind
            {
                string FromCastling = String.Format("{0}", from[0]).ToUpper();
                string GoToCastling = String.Format("{0}", GoTo[0]).ToUpper();
                int FromIndex = letterGrid.IndexOf(FromCastling) + 1;
                // if the piece's index is equal to two squares after it was moved :
                if (Math.Abs((letterGrid.IndexOf(GoToCastling) + 1) - FromIndex) == 2)
                {
                    AudioOption = "castle";
                    if (pieceToMove.isWhite)
                    {
                        // if white color side
                        if (GoTo.ToUpper() == "G1")
                        {
                            GameObject.Find("/Board/H1").GetComponent<TileInfo>().PieceOccupied.MovePieceToTile("F1");
                        }
                        else if (GoTo.ToUpper() == "C1")
                        {
                            GameObject.Find("/Board/A1").GetComponent<TileInfo>().PieceOccupied.MovePieceToTile("D1");
                        }
                        CastlingRightsWhite = "";
                    }
                    else
                    {
                        if (GoTo.ToUpper() == "G8")
                        {
                            GameObject.Find("/Board/H8").GetComponent<TileInfo>().PieceOccupied.MovePieceToTile("F8");
                        }
                        else if (GoTo.ToUpper() == "C8")
                        {
                            GameObject.Find("/Board/A8").GetComponent<TileInfo>().PieceOccupied.MovePieceToTile("D8");
                        }
                        CastlingRightsBlack = "";

                    }
                }
                else if (pieceToMove.isWhite)
                {
                    CastlingRightsWhite = "";
                }
                else
                {
                    CastlingRightsBlack = "";
                }

                if (CastlingRightsBlack == "" && CastlingRightsWhite == ""){
                    castlingRights = "-";
                }else{
                    castlingRights = CastlingRightsWhite + CastlingRightsBlack;
                }
            }
            else if(pieceToMove.PieceName =="Rook"){
                // A rook leaving its home corner drops only that side's letter: A1 removes 'Q', H8
                // removes 'k'.
                if (pieceToMove.isWhite)
                {
                    if (from.ToUpper().Trim() == "A1"){
                        if (CastlingRightsWhite.Contains('Q')){
                            CastlingRightsWhite = CastlingRightsWhite.Replace("Q", "");
                        }
                    } else if (from.ToUpper().Trim() == "H1"){
                        if (CastlingRightsWhite.Contains('K')){
                            CastlingRightsWhite = CastlingRightsWhite.Replace("K", "");
                        }
                    }
                } else {
                    if (from.ToUpper().Trim() == "A8"){
                        if (CastlingRightsBlack.Contains('q')){
                            CastlingRightsBlack = CastlingRightsBlack.Replace("q", "");
                        }
                    } else if (from.ToUpper().Trim() == "H8"){
                        if (CastlingRightsBlack.Contains('k')){
                            CastlingRightsBlack = CastlingRightsBlack.Replace("k", "");
                        }
                    }
                }

                if (CastlingRightsBlack == "" && CastlingRightsWhite == ""){
                    castlingRights = "-";
                }else{
                    castlingRights = CastlingRightsWhite + CastlingRightsBlack;
                }
            }

            if (pieceToMove.PieceName != "Pawn" && pieceToMove.PieceName != "Sergeant"){enPassantTile = "-";}
            // Only captures of black pieces pay coins, by the captured piece's value.
            if (pieceToCapture != null){
                // If the captured piece is black :
                if (pieceToCapture.isWhite == false){
                    Coins += pieceToCapture.value;
                    updateCoinDisplay();
                }
                AudioOption = "capture";
                HalfMoves = 0;
                // Destroy Castle remaining part.
                if(pieceToCapture.PieceName == "Rook"){
                    if(pieceToCapture.isWhite){
                        if(GoTo.ToUpper() == "A1"){
                            if (CastlingRightsWhite.Contains('Q')){
                                CastlingRightsWhite = CastlingRightsWhite.Replace("Q", "");
                            }
                        } else if (GoTo.ToUpper() == "H1"){
                            if (CastlingRightsWhite.Contains('K')){
                                CastlingRightsWhite = CastlingRightsWhite.Replace("K", "");
                            }
                        }
                    } else{
                        if (GoTo.ToUpper() == "A8"){
                            if (CastlingRightsBlack.Contains('q')){
                                CastlingRightsBlack = CastlingRightsBlack.Replace("q", "");
                            }
                        } else if (GoTo.ToUpper() == "H8"){
                            if (CastlingRightsBlack.Contains('k')){
                                CastlingRightsBlack = CastlingRightsBlack.Replace("k", "");
                            }
                        }
                    }
                    if (CastlingRightsBlack == "" && CastlingRightsWhite == ""){
                        castlingRights = "-";
                    }else{
                        castlingRights = CastlingRightsWhite + CastlingRightsBlack;
                    }
                }
            } else if (pieceToMove.PieceName != "Pawn" && pieceToMove.PieceName != "Sergeant")
            {
                HalfMoves += 1;// update the half moves variable if no capture has occured.
            }
            // The sound becomes "check" when any legal move in this FEN lands on a tile holding a
            // King, which takes priority over capture and castle sounds.
            FEN = TransformBoardToFEN();
            await WaitAsync(100);
            List<String> legalMoves = await Stockfish.getAllLegalMoves(FEN);
            foreach (string move in legalMoves)
            {
                Regex goToAndFromFormat = new Regex("([a-h]\\d)");
                string GoToMove = goToAndFromFormat.Matches(move)[1].Value;
                TileInfo GoToMoveInfo = GameObject.Find("/Board/" + GoToMove.ToUpper()).GetComponent<TileInfo>();
                if (GoToMoveInfo.PieceOccupied != null && GoToMoveInfo.PieceOccupied.PieceName == "King"){
                    AudioOption = "check";
                }
            }
            pieceToMove.PlaySFX(AudioOption);
        }
    }
    /// <summary>
    /// Applies a move from the player in coordinate form such as "e2e4" or "e7e8q", then checks for
    /// repetition and hands the turn to the engine.
    /// </summary>
    public async void RegisterPlayerMove(string move)
    {
        Regex searchGetMove = new Regex("([a-h]\\d)");
        string fromMove = searchGetMove.Matches(move)[0].Value;
        string goToMove = searchGetMove.Matches(move)[1].Value;
        // A five-character move carries a promotion letter; with WhiteTurn "w" and "e7e8q" the key
        // is "wq".
        if (move.Trim().Length == 5)
        { // if the move is a promotion ( i.e pawn that is promoted sends this message : e2e1q )
            string promotionRef = String.Format("{0}{1}", WhiteTurn, move[4]);
            StartCoroutine(PromotePiece(promotionRef, goToMove));
        }

        // Must run before movePieceToSquare, since it reads the pieces on the from and to tiles as
        // they stand before the move.
        UpdateFenParameters(fromMove, goToMove);
        PieceInfo eventPiece = GameObject.Find("/Board/" + fromMove.ToUpper().Trim()).GetComponent<TileInfo>().PieceOccupied;
        PieceMovedTrigger(fromMove, goToMove, eventPiece);
        var piecesList = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
        // Every white piece's idle counter goes up on white's move.
        foreach (PieceInfo piece in piecesList)
        {
            if (piece.isWhite)
            {
                piece.AmountTurnIdle += 1;
            }
        }
        movePieceToSquare(fromMove, goToMove);
        while (!GEH.IsDoneWithWhiteTurn)
        {
            //wait until the event handler is flagged as done
        }
        WhiteTurn = (WhiteTurn == "w" ? "b" : "w"); // switch the turn.

        // Threefold detection
        FEN = TransformBoardToFEN();
        // Only piece placement is compared; side to move, castling and en passant are ignored.
        var onlyReptitionPart = FEN.Split(" ")[0];
        //Count if similare fen can be found 3 times
        int NumberOfApparition = 0;
        // The scan stops at two earlier matches: the position seen twice before is now on the
        // board a third time, which ends the round as a draw.
        foreach (string fenLog in FenLog){
            if (fenLog == onlyReptitionPart) {NumberOfApparition += 1;}
            if (NumberOfApparition == 2){break;}
        }
        if (NumberOfApparition == 2){
            Phase = "RoundDraw";
            RoundOver("Draw");
            return;
        }
        FenLog.Add(onlyReptitionPart);
        // Black's engine reply follows immediately.
        await RegisterStockfishMoveSkillLevel();
    }
    /// <summary>
    /// One engine move for whichever side is to move in spectate mode; returns true to keep the
    /// StartGame loop going and false to stop it.
    /// </summary>
    private async Task<bool> RegisterStockFishMove()
    {

        await WaitAsync(1000);//wait for the movement to take place
        // Check for 50 move Rules
        if (HalfMoves == 100)
        {
            return false;
        }
        FEN = TransformBoardToFEN();
        // The search uses the FEN returned by BlackTurnTrigger handlers, not the board's own.
        FEN = BlackTurnTrigger(FEN);
        List<string> moves = await Stockfish.getAllLegalMoves(FEN);

        // Check if Stockfish is checkmated
        if (moves.Count == 0)
        {
            // No legal moves sends play straight to the shop.
            GotoShop();
            return false;
        }

        // Every setting is picked by side to move, so the same routine plays both colours.
        int Depth = ((WhiteTurn == "w") ? WhiteDepth : BlackDepth);
        int Lines = ((WhiteTurn == "w") ? WhiteLines : BlackLines);
        int BestLineSelection = ((WhiteTurn == "w") ? WhiteBestLine : BlackBestLine);
        bool IsRandomMove = ((WhiteTurn == "w") ? WhiteRandomMoves : BlackRandomMoves);
        int BestMoveChance = ((WhiteTurn == "w") ? WhiteChanceBestMove : BlackChanceBestMove);
        bool IncludeBestMove = ((WhiteTurn == "w") ? WhiteIncludeBestMove : BlackIncludeBestMove);
        bool ForceMate = ((WhiteTurn == "w") ? WhiteForceMate : BlackForceMate);
        int EnemyElo = ((WhiteTurn == "w") ? WhiteLevel : BlackLevel);
        
        Dictionary<int, string> moveDict = await Stockfish.getMultipleBestMoves(FEN, Depth, Lines, EnemyElo);
        string move = "";
        if (IsRandomMove)
        {
            if (moveDict.Count > 1)
            {
                // Range with int bounds excludes its maximum, so the roll is 1 to 99;
                // BestMoveChance 0 never takes key 0.
                if (UnityEngine.Random.Range(1, 100) <= BestMoveChance){
                    move = moveDict.GetValueOrDefault(0);
                } else{
                    // if we want the best move too 
                    int randomPick = UnityEngine.Random.Range((IncludeBestMove ? 0 : 1), moveDict.Count);
                    move = moveDict.GetValueOrDefault(randomPick);
                }                
            }
            else
            {
                move = moveDict.GetValueOrDefault(0);
            }
        }
        else if (ForceMate)
        {
            // Plays the first line whose string starts with 'M'; when none does, the
            // BestLineSelection key is used.
            int MatingIndexNumber = BestLineSelection;
            foreach (KeyValuePair<int, string> line in moveDict)
            {
                if (line.Value[0] == 'M')
                {
                    MatingIndexNumber = line.Key;
                    break;
                }
            }
            move = moveDict.GetValueOrDefault(MatingIndexNumber);
        }
        else if (moveDict.Count < BestLineSelection && moveDict.Count > 0)
        {
            move = moveDict.GetValueOrDefault(moveDict.Count - 1);
        }
        else
        {
            move = moveDict.GetValueOrDefault(BestLineSelection);
        }
        // An absent key yields null; three lines with BestLineSelection 3 reach this and take the
        // first pair the dictionary enumerates.
        if (move == null)//BestLineSelection out of index or null
        {
            move = moveDict.FirstOrDefault().Value;
        }
        if (move == null)
        {
            Debug.Log("Stockfish could not find a move and declares that it is checkmated");
            return false; // Stopping
        }
        Regex searchGetMove = new Regex("([a-h]\\d)");
        string fromMove = searchGetMove.Matches(move)[0].Value;
        string goToMove = searchGetMove.Matches(move)[1].Value;

        if (move.Trim().Length == 5)
        { // Stockfish moved a promoted piece
            string promotionRef = String.Format("{0}{1}", WhiteTurn, move[4]); //piece references
            StartCoroutine(PromotePiece(promotionRef, goToMove));
        }

        // Same order as the player path: FEN state first, then the piece moves, then the turn
        // flips.
        UpdateFenParameters(fromMove, goToMove);
        movePieceToSquare(fromMove, goToMove);
        WhiteTurn = (WhiteTurn == "w" ? "b" : "w"); // switch the turn.

        // THREEFOLD DETECTION

        FEN = TransformBoardToFEN();
        string onlyReptitionPart = FEN.Split(" ")[0];
        //Count if similare fen can be found 3 times
        int NumberOfApparition = 0;
        foreach (string fenLog in FenLog){
            if (fenLog == onlyReptitionPart) {NumberOfApparition += 1;}
            if (NumberOfApparition == 2){break;}
        }
        // Third occurrence of the placement stops the loop without calling RoundOver.
        if (NumberOfApparition == 2){
            Debug.Log("Draw by repitition");
            return false;
        }
        FenLog.Add(onlyReptitionPart);

        // Outside spectate mode control goes back to the player.
        if (this.Spectate == false)
            AwaitPlayerInput();

        return true;
    }

    /// <summary>
    /// Black's reply during a played round: checks for a fifty-move draw and for black having no
    /// king or no moves, asks the engine for one best move at black's depth and level, applies it,
    /// then returns the turn to the player.
    /// </summary>
    private async Task<bool> RegisterStockfishMoveSkillLevel()
    {
        // A longer pause than spectate mode before the reply.
        await WaitAsync(1250);//wait for the movement to take place

        if (HalfMoves == 100)
        {
            Debug.Log("Draw by 50 move rule");
            Phase = "RoundDraw";
            RoundOver("Draw");
            return false;
        }
        FEN = TransformBoardToFEN();
        // Piece placement without a lower-case 'k' means black's king has been removed, which
        // counts as a round win.
        if (!FEN.Split(" ")[0].Contains("k")) {
            Debug.Log("Stockfish has been checkmated");
            Phase = "RoundWin";
            RoundOver("Win");
            return false; // its king is gone: black does not move on
        }

        List<string> moves = await Stockfish.getAllLegalMoves(FEN);
        // Zero legal moves for black ends the round as a win, whether or not its king is attacked.
        if (moves.Count == 0)
        {
            Debug.Log("Stockfish has been checkmated");
            Phase = "RoundWin";
            RoundOver("Win");
            return false;
        }

        int Depth = ((WhiteTurn == "w") ? WhiteDepth : BlackDepth);
        int Lines = ((WhiteTurn == "w") ? WhiteLines : BlackLines);
        int BestLineSelection = ((WhiteTurn == "w") ? WhiteBestLine : BlackBestLine);
        bool IsRandomMove = ((WhiteTurn == "w") ? WhiteRandomMoves : BlackRandomMoves);
        int BestMoveChance = ((WhiteTurn == "w") ? WhiteChanceBestMove : BlackChanceBestMove);
        bool IncludeBestMove = ((WhiteTurn == "w") ? WhiteIncludeBestMove : BlackIncludeBestMove);
        bool ForceMate = ((WhiteTurn == "w") ? WhiteForceMate : BlackForceMate);
        int EnemyElo = ((WhiteTurn == "w") ? WhiteLevel : BlackLevel);
        
        string move;
        move = await Stockfish.getBestMove(FEN, Depth.ToString(), EnemyElo);
        if (move == null){
            Debug.Log("Stockfish could not find a move and declares that it is checkmated");
            return false;
        }
        Regex searchGetMove = new Regex("([a-h]\\d)");
        string fromMove = searchGetMove.Matches(move)[0].Value;
        string goToMove = searchGetMove.Matches(move)[1].Value;
        PieceInfo eventPiece = GameObject.Find("/Board/" + fromMove.Trim().ToUpper()).GetComponent<TileInfo>().PieceOccupied;
        
        // Also promotes a black Pawn or Sergeant landing on a rank at or below 1 +
        // GEH.PromotionRankReduced; with a value of 1, ranks 1 and 2 promote. Pawns become queens
        // and Sergeants amazons.
        if (move.Trim().Length == 5 || (int.Parse(goToMove[1].ToString()) <= (1 + GEH.PromotionRankReduced) && (eventPiece.PieceName == "Pawn" || eventPiece.PieceName == "Sergeant") && eventPiece.isWhite == false))
        { // if the move is a promotion ( i.e pawn that is promoted sends this message : e2e1q ) or a black pawn reached the reduced promotion rank
            string promotionRef; //piece references
            if (eventPiece.PieceName == "Pawn"){
                promotionRef = WhiteTurn + 'q'; // pawn promoted to queen
            } else{
                promotionRef = WhiteTurn + 'a'; // non pawn promoted to amazon
            }
            StartCoroutine(PromotePiece(promotionRef, goToMove));
        }

        UpdateFenParameters(fromMove, goToMove);
        // The piece is still on the from tile, since movePieceToSquare has not run yet.
        eventPiece = GameObject.Find("/Board/" + fromMove.ToUpper().Trim()).GetComponent<TileInfo>().PieceOccupied;
        PieceMovedTrigger(fromMove, goToMove, eventPiece);
        var piecesList = GameObject.Find("/Pieces").GetComponentsInChildren<PieceInfo>();
        // Every black piece's idle counter goes up on black's move.
        foreach (PieceInfo piece in piecesList)
        {
            if (piece.isWhite == false)
            {
                piece.AmountTurnIdle += 1;
            }
        }
        movePieceToSquare(fromMove, goToMove);
        WhiteTurn = (WhiteTurn == "w" ? "b" : "w"); // switch the turn.

        // THREEFOLD DETECTION
        FEN = TransformBoardToFEN();
        string onlyReptitionPart = FEN.Split(" ")[0];
        int NumberOfApparition = 0;
        foreach (string fenLog in FenLog){
            if (fenLog == onlyReptitionPart) {NumberOfApparition += 1;}
            if (NumberOfApparition == 2){break;}
        }
        if (NumberOfApparition == 2){
            Debug.Log("Draw by repitition");
            Phase = "RoundDraw";
            RoundOver("Draw");
            return false;
        }
        FenLog.Add(onlyReptitionPart);
        if (this.Spectate == false)
            AwaitPlayerInput();

        return true;
    }
    /// <summary>
    /// Prepares white's turn: clears stale moves, ends the round on fifty moves, a lost white king
    /// or no legal moves, runs the pre-turn and turn events with a hint move, then fills legal
    /// moves.
    /// </summary>
    private async void AwaitPlayerInput()
    {
        foreach (TileInfo Tile in Tiles)
        {
            if (Tile.PieceOccupied != null)
            {
                Tile.PieceOccupied.AvailibleMoves.Clear();
            }
        }
        // CHECK HALFMOVES
        if (HalfMoves == 100)
        {
            Phase = "RoundDraw";
            RoundOver("Draw");
            return;
        }
        
        while (GEH.ExplosionsPending > 0) { await WaitAsync(100); } // a blast set off by black's move (Vestments) lands first
        await WaitAsync(250);
        //Retrieve King attacking status
        FEN = TransformBoardToFEN();
        // Piece placement without 'K' means white's king has been removed.
        if (!FEN.Split(" ")[0].Contains("K"))
        {
            Phase = "GameOver";
            RoundOver("GameOver");
            return;
        }

        // Check hidden castle right piece
        BeforeWhiteTurnTrigger();
        int hintSkillLevel = BeforeWhiteTurnTrigger(); // Yes its twice as ugly, but its twice as safe to work, this calls the event 2 times (needed)
        string bestmovesTrigger = await Stockfish.getBestMove(FEN, "12", hintSkillLevel); // getBestMove is 12x cheaper in time than the trigger so its best to insure using this one when we don't want specific lines
        // Handlers get the position and the engine's suggested move for white.
        WhiteTurnTrigger(FEN, bestmovesTrigger);

        // The FEN is rebuilt because the turn handlers may have changed the board.
        FEN = TransformBoardToFEN();
        //Check if player got checkmate

        List<String> moves = await Stockfish.getAllLegalMoves(FEN);// prevent sending move that are only used by black
        if (moves.Count == 0)
        {
            Phase = "GameOver";
            RoundOver("GameOver");
            return;
        }

        UpdateLegalMoves(moves);
        // Raised after the engine's legal moves are stored, so handlers work on freshly filled
        // AvailibleMoves lists.
        GetSpecialMovesTrigger();
    }
    public void updateCoinDisplay()
    {
        coinDisplay.text = $"<color=#ffffffff>{Coins}</color><size=50>G</size>";
    }
    public void updateRoundDisplay()
    {
        // The run lasts eight rounds, matching the Round >= 8 check in RoundOver.
        roundDisplay.text = $"Round\n{Round}/8";
    }
    public void updateSkillDisplay()
    {
        SkillDisplay.text = $"Skill\n{BlackLevel}/20";
    }
    /// <summary>
    /// Starts the next round from a seeded starting position, raising black's skill by one first;
    /// ignored while Phase is "Backpack".
    /// </summary>
    public void SelectAndStartRound()
    {
        if (Phase == "Backpack")
        {
            return;
        }
        GUI.SetActive(true);
        InventoryDisplay.SetActive(true);
        coinDisplay.transform.parent.gameObject.SetActive(true);
        roundDisplay.transform.parent.gameObject.SetActive(true);
        SkillDisplay.transform.parent.gameObject.SetActive(true);
        updateCoinDisplay();

        foreach (TileInfo Tile in Tiles){
            // Tile effects from the previous round are removed before the new position is set up.
            Tile.ClearAllEffect();
        }
        // The starting FEN depends on the seeded generator and the round number, so a seed repeats
        // the same openings.
        string fen_game = RoundsFENSetup.GetStartingPos(this, this.r, Round);
        fen_game = RoundStartTrigger(fen_game);




        // Skill goes up by one per round and is clamped to -20..20, so 20 stays 20.
        BlackLevel += 1;
        BlackLevel = Math.Clamp(BlackLevel, -20, 20);
        updateSkillDisplay();
        updateRoundDisplay();
        if (IsBossRound)
        {
            roundDisplay.text = $"<color=#ff0000>Round\n{Round}/8</color>";
        }
        StartGame(fen_game);
    }
    /// <summary>
    /// Reward uses the round just entered: winning round 1 moves to round 2 and pays 5 + 2 * 2 = 9
    /// coins.
    /// </summary>
    public void RoundWin()
    {
        GUI.SetActive(false);
        Phase = "Intermission Shop";
        Round += 1;
        updateRoundDisplay();
        int MoneyReward = 5 + (Round*2);
        Coins += MoneyReward;
        updateCoinDisplay();
        GotoShop();
    }

    /// <summary>
    /// A draw still advances the round but pays nothing.
    /// </summary>
    public void RoundDraw()
    {
        GUI.SetActive(false);
        Phase = "Intermission Shop";
        Round += 1;
        updateRoundDisplay();
        GotoShop();
    }
    /// <summary>
    /// Restarts the camera orbit, which lasts until StartGame sets Phase back to "Game".
    /// </summary>
    private void GotoShop()
    {
        Phase = "Shop";
        StartCoroutine(MainMenuIdle());
        shopController.enterShopping(3);
    }
    public void ExitShop()
    {
        if(Phase != "Shop"){return;}
        Phase = "Intermission Game";
        refreshCount = 0; // the next shop's refreshes start at the base price again; a Continue in this one keeps its count
        shopController.exitShopping();
    }

    /// <summary>
    /// Cost is base plus twice the refreshes already made, so successive refreshes cost base, base
    /// + 2, base + 4; the count goes up only after the coins are checked.
    /// </summary>
    public void RefreshShop()
    {
        if (Phase != "Shop") { return; };
        int TotalTransaction = (refreshCount * 2) + shopController.baseRefreshCost;
        if (Coins < TotalTransaction){ return; } // the more you refresh the more it costs use ressources wisely.
        refreshCount += 1;
        shopController.refreshShop();
        Coins -= TotalTransaction;
        updateCoinDisplay();
    }

    // START THE GAME :

    public async void StartGame(string fen)
    {
        FEN = fen;
        FenLog.Clear(); // repetitions count within this round only
        LoadFEN(FEN);
        // Castling letters in the FEN are trimmed where the kings and rooks are not on their home
        // squares.
        DoubleCheckBoard();
        Phase = "Game";
        if(Spectate){
            // The engine plays both sides until RegisterStockFishMove returns false.
            while(await RegisterStockFishMove()){}
        } else{
            // When PlayWhite is false and white is to move, nothing is started here.
            if (PlayWhite && WhiteTurn == "w")
            {
                AwaitPlayerInput();
            }
            else if (WhiteTurn == "b")
            {
                await RegisterStockfishMoveSkillLevel();
            }
        }
    }

    // MISCELLENAIOUS SUB FUNCTION

    public Vector3 Vector3New(float X, float y, float z = 0)
    {
        return new Vector3(X, y, z);
    }

    /// <summary>
    /// Maps a normalised position to the local coordinates of a RectTransform parent: x 0..1 runs
    /// left to right, y 0..1 top to bottom, plus Offset. In a 1920x1080 parent, scale (0, 1) with
    /// offset (25, 25) gives (-935, -515); values outside 0..1 move past the edges.
    /// </summary>
    public Vector3 V3Scale(Transform parent, Vector3 scale, Vector3 Offset)
    {
        float half_width = parent.GetComponent<RectTransform>().sizeDelta.x / 2;
        float half_height = parent.GetComponent<RectTransform>().sizeDelta.y / 2;
        float x = Mathf.LerpUnclamped(-half_width, half_width, scale.x);
        float y = Mathf.LerpUnclamped(half_height, -half_height, scale.y);
        return Vector3New(x, y, 0) + Offset;
    }
    // BUTTONS FUNCTIONS

    public void GotoNewGamMenu(){
        RectTransform Title = GameObject.Find("/MainMenu/Title").GetComponent<RectTransform>();
        RectTransform MainMenu = GameObject.Find("/MainMenu/MainMenu").GetComponent<RectTransform>();
        RectTransform BackBtn = GameObject.Find("/MainMenu/BackBtn").GetComponent<RectTransform>();
        RectTransform NewGameMenu = GameObject.Find("/MainMenu/NewGameMenu").GetComponent<RectTransform>();
        NewGameMenu.DOLocalMove(Vector3New(0,0,0), 0.5f);
        Title.DOLocalMove(Vector3New(0,250,0), 0.5f);
        MainMenu.DOLocalMove(Vector3New(0,-2000,0), 0.5f);
        BackBtn.DOLocalMove(V3Scale(BackBtn.parent.transform, Vector3New(0,1,0), Vector3New(25,25,0)), 0.5f);
    }
    /// <summary>
    /// Reverses GotoNewGamMenu: the new-game panel goes half a height above the parent and the main
    /// buttons return to centre.
    /// </summary>
    public void GotoMainMenu(){
        RectTransform Title = GameObject.Find("/MainMenu/Title").GetComponent<RectTransform>();
        RectTransform MainMenu = GameObject.Find("/MainMenu/MainMenu").GetComponent<RectTransform>();
        RectTransform BackBtn = GameObject.Find("/MainMenu/BackBtn").GetComponent<RectTransform>();
        RectTransform NewGameMenu = GameObject.Find("/MainMenu/NewGameMenu").GetComponent<RectTransform>();


        NewGameMenu.DOLocalMove(V3Scale(NewGameMenu.parent.transform, Vector3New(0.5f,1.5f,0), Vector3New(0,0,0)), 0.5f);
        Title.DOLocalMove(Vector3New(0,100,0), 0.5f);
        MainMenu.DOLocalMove(Vector3New(0,0,0), 0.5f);
        BackBtn.DOLocalMove(V3Scale(BackBtn.parent.transform, Vector3New(-0.5f,1,0), Vector3New(25,25,0)), 0.5f);

    }
    /// <summary>
    /// Sends every menu element off-screen and completes after 500 ms, matching the 0.5-second
    /// tweens, so callers can then deactivate the menu.
    /// </summary>
    public async Task LeaveUiBlank(){
        RectTransform Title = GameObject.Find("/MainMenu/Title").GetComponent<RectTransform>();
        RectTransform MainMenu = GameObject.Find("/MainMenu/MainMenu").GetComponent<RectTransform>();
        RectTransform BackBtn = GameObject.Find("/MainMenu/BackBtn").GetComponent<RectTransform>();
        RectTransform NewGameMenu = GameObject.Find("/MainMenu/NewGameMenu").GetComponent<RectTransform>();
        
        shopController.leaveLog();
        BackBtn.DOLocalMove(V3Scale(BackBtn.parent.transform, Vector3New(-0.5f,0,0), Vector3New(25,25,0)), 0.5f);

        MainMenu.DOLocalMove(Vector3New(0,-2000,0), 0.5f);
        NewGameMenu.DOLocalMove(V3Scale(NewGameMenu.parent.transform, Vector3New(0.5f,2,0), Vector3New(0,0,0)), 0.5f);
        Title.DOLocalMove(V3Scale(NewGameMenu.parent.transform, Vector3New(0.5f,-2,0), Vector3New(0,0,0)), 0.5f);
        await WaitAsync(500);
    }

    /// <summary>
    /// Reads the seed field, falls back to a random seed when it is empty or invalid, hides the
    /// menu and opens the starting trinket selection.
    /// </summary>
    public async void NewGameBtnFunction()
    {
        
        InputField SeedInput = GameObject.Find("/MainMenu/NewGameMenu/SeedInput").GetComponent<InputField>();
        if (SeedInput.text.Length == 0){
            seed = GenerateRandomSeed();
            r = new System.Random(ParseSeed(seed));
        } else{
            try{
                // Input is upper-cased first, so "abc" is read as "ABC"; characters outside 0-9
                // and A-Z throw and reach the catch.
                seed = SeedInput.text.ToUpper();
                r = new System.Random(ParseSeed(seed));
            }catch{
                seed = GenerateRandomSeed();
                r = new System.Random(ParseSeed(seed));
            }
        }
        GameObject MainMenu = GameObject.Find("/MainMenu");
        await LeaveUiBlank();
        MainMenu.SetActive(false);
        Phase = "Starting Selection";
        shopController.enterStarting(3);

        
    }

    /// <summary>
    /// The saved state is applied before the menu slides away.
    /// </summary>
    public async void ContinueGameFromSave()
    {
        LoadState();
        await LeaveUiBlank();
        GameObject.Find("/MainMenu").SetActive(false);
    }
    public void clickSFX(){
        transform.Find("SFX2").GetComponent<AudioSource>().Play();
    }
    /// <summary>
    /// Handles clicking a trinket card: in the shop it charges the rarity cost and refuses when
    /// coins are short, in other phases it is free; the card then moves to the inventory, and in
    /// the starting selection the first round begins.
    /// </summary>
    public UnityAction OnTrinketPurchase(TrinketGUI btnPressed)
    {
        if (Phase == "Backpack")
        {
            return null;
        }
        //What the button does when clicked
        RectTransform TrinketTransform = btnPressed.GetComponent<RectTransform>();
        string TrinketRef = btnPressed.Trinket_ID;
        // The price comes from the trinket's rarity name, mapped to a rarity number and then to
        // that rarity's cost.
        string TrinketRarity = TriketsInfo.Trinkets.GetValueOrDefault(TrinketRef).GetValueOrDefault("Rarity");
        int RarityNumber = TrinketsRarities.keys.GetValueOrDefault(TrinketRarity);
        int moneyToRemove = (int)TrinketsRarities.Rarities.GetValueOrDefault(RarityNumber).GetValueOrDefault("Cost");

        if (Phase == "Shop" && Coins >= moneyToRemove)
        {
            Coins -= moneyToRemove;
            PlaySFX("Money");
            updateCoinDisplay();
        }
        else if (Phase == "Shop") { return null; } // not enough gold: the card stays
        TrinketInv.Add(TrinketRef);
        shopController.trinkets.Remove(TrinketTransform);
        TrinketTransform.DOLocalMove(Vector3New(TrinketTransform.localPosition.x, 2000, 0), 0.5f);
        // The card is destroyed after 0.6 seconds, just after its 0.5-second slide ends.
        StartCoroutine(destroyObject(btnPressed.gameObject, 0.6f));
        shopController.AddTrinketToInventory(TrinketRef);
        if (Phase == "Starting Selection")
        {
            StartCoroutine(waitAndStart());
        }
        return null;
    }

    /// <summary>
    /// Closes the starting selection, then starts the round 1.5 seconds later.
    /// </summary>
    IEnumerator waitAndStart()
    {
        yield return new WaitForSeconds(0.3f);
        shopController.exitStarting();
        yield return new WaitForSeconds(1.5f);
        SelectAndStartRound();
    }
    public IEnumerator destroyObject(GameObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        Destroy(obj);
    }
    /// <summary>
    /// Saves, then marks the save as done so the quit handler does not save again.
    /// </summary>
    public void CloseApp()
    {
        SaveState();
        FailSafeToSave = true;
        Application.Quit();
    }

    public void ReturnToMainMenu()
    {
        SaveState();
        FailSafeToSave = true;
        SceneManager.LoadScene(0);
    }
    void OnDestroy()
    {
        Application.wantsToQuit -= FailSafeSave; // the event is static: a scene loaded again must not keep this handler
    }
    /// <summary>
    /// Returning true lets the quit go ahead; the save is skipped when one was already made.
    /// </summary>
    public bool FailSafeSave()
    {
        if (FailSafeToSave == false)
        {
            SaveState();
        }
        return true;
    }
    /// <summary>
    /// Fills in and opens the result panel; State "Win" and "Draw" preview the next round, anything
    /// else keeps the game-over texts.
    /// </summary>
    public void RoundOver(string State)
    {
        string title = "Game Over";
        string desc = "You got checkmated!";
        string btnText = "Main Menu";
        PlaySFX("Mate");
        if (State == "Win")
        {
            title = "Round Win!";
            int MoneyReward = 5 + ((Round+1)*2); // RoundWin pays it after moving to the next round
            desc = $"Onto the next round!\n\nRound : {Round+1}\nReward :\n{MoneyReward}<color=#FFB40D>G</color>";
            btnText = "Next Round";
        }
        else if (State == "Draw")
        {
            title = "Draw!";
            desc = $"You could've done better :/\n\n Round : {Round+1}\n Reward :\n<color=#00FF00>No rewards on draws</color>";
            btnText = "Next Round";
        }
        // After round 8 any win or draw becomes the final victory, and Phase "GameOver" sends the
        // button back to the main menu.
        if (Round >= 8 && State != "GameOver")
        {
            desc = "You win!!!!";
            btnText = "Main Menu";
            Phase = "GameOver";
        }
        shopController.GameOverText(title, desc, btnText);
        shopController.enterWL();
    }
    /// <summary>
    /// Acts on Phase as set by the round end: a win pays out and goes to the shop, a draw goes to
    /// the shop, and game over deletes the save and reloads the first scene.
    /// </summary>
    public void NextRoundBtn()
    {
        shopController.exitWL();
        if (Phase == "RoundWin")
        {
            PlaySFX("Money");
            RoundWin();
        }
        else if (Phase == "GameOver")
        {
            // The save file sits one folder above Application.dataPath.
            string filePath = Application.dataPath + "/../save.json";

           // Delete the file
           if (System.IO.File.Exists(filePath))
           {
               System.IO.File.Delete(filePath);
           }
            // Marks saving as handled, so FailSafeSave does not write the run again.
            FailSafeToSave = true; 
            SceneManager.LoadScene(0);
        }
        else if (Phase == "RoundDraw")
        {
            RoundDraw();
        }
        
    }
    /// <summary>
    /// Only "Mate" and "Money" select a clip, matched case-sensitively; any other option plays with
    /// no clip.
    /// </summary>
    public void PlaySFX(string option)
    {
        switch (option)
        {
            case "Mate":
                SFX.clip = Checkmate;
                break;
            case "Money":
                SFX.clip = money;
                break;
            default:
                SFX.clip = null;
                break;
        }
        SFX.Play();
    }
}
