/*
 * Checks trinket effects in the player. Each test loads a save that owns the trinkets and plays
 * until the effect is due. NextRound continues a shop save into the next round and shows the fresh
 * board. Count tallies one piece letter across all board rows. Uppercase letters are white,
 * lowercase letters are black, and rows run from rank 8 down.
 */
using System.Linq;
using Xunit;
using static PlayerRun;

// Each trinket owned in the player's game until its effect is due.
public class TrinketTests
{
    const string Start = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";
    /// <summary>
    /// Continue, then the shop's Next Round button. The round is laid out from the game's own setup
    /// plus the trinkets, not from the empty FEN in the save.
    /// </summary>
    const string NextRound = "press ContinueBtn; wait 3; press /Shop/NextRound; wait 5; show";
    static int Count(string[] board, char piece) => string.Concat(board).Count(c => c == piece);

    [Fact]
    public void RoundStartTrinketsReplaceTheirPieces()
    {
        // After a2-a4 and black's reply, a middle click on h2 empties that square and the coins
        // then read 2G.
        Result run = Play(NextRound + "; click a2; click a4; wait 4; show; middle h2; wait 1; show", Save("Shop", "8/8/8/8/8/8/8/8 w - - 0 1",
            trinkets: new[] { "Amazon", "From_Desert", "Field_Promotion", "The_Senate", "Dragon_Egg", "Super_Pawnian", "PawnShop", "Wazir_Upgrade" }));
        string[] board = run.Show(0).Board;
        // The a-rook, the b-knight and the queen become E, C and A, and exactly one of the two
        // bishops becomes Z. The e2 pawn becomes M, and one S appears among the pieces.
        Assert.Matches("^EC[BZ]AK[BZ]NR$", board[7]);
        Assert.Equal(1, Count(board, 'Z'));
        Assert.Equal('M', board[6][4]);
        Assert.Equal(1, Count(board, 'S'));
        Assert.Contains("/HUD/Skill/Text: Skill / 5/20", run.Show(0).Output); // one more for the round, three for the Amazon
        Assert.Equal('W', run.Show(1).Board[6][0]);
        Assert.Equal('.', run.Show(2).Board[6][7]);
        Assert.Contains("/HUD/Coins/Text: 2G", run.Show(2).Output);
        // White's queenside right is gone, matching the E now standing on a1.
        Assert.Contains("\"castlingRights\": \"Kkq\"", run.Save);
        Result ferz = Play(NextRound, Save("Shop", "8/8/8/8/8/8/8/8 w - - 0 1", trinkets: new[] { "Ferz_Curse", "From_Desert", "Double_Trouble" }));
        // Both queens show as F or f, and both white knights show as V.
        Assert.Equal("rnbfkbnr", ferz.Board[0]);
        Assert.Equal("RVBFKBVR", ferz.Board[7]);
        Result eggs = Play(NextRound, Save("Shop", "8/8/8/8/8/8/8/8 w - - 0 1", trinkets: Enumerable.Repeat("Dragon_Egg", 11).Append("Holy_Light").ToArray()));
        // With eleven eggs but only ten bishops and pawns (2 + 8), the Z and H total stops at 10.
        Assert.Equal(10, Count(eggs.Board, 'Z') + Count(eggs.Board, 'H')); // more eggs than bishops and pawns: all of them hatch
    }

    [Fact]
    public void HolyLightTurnsTheDragonBishopIntoAnArchbishop()
    {
        // Four white pawn moves, each followed by a five-second wait for black's reply.
        string moves = "click h2; click h3; wait 5; click h3; click h4; wait 5; click a2; click a3; wait 5; click a3; click a4; wait 5; ";
        Result run = Play(NextRound + "; " + moves + "show", Save("Shop", "8/8/8/8/8/8/8/8 w - - 0 1", trinkets: new[] { "Dragon_Egg", "Holy_Light" }));
        Assert.Equal(1, Count(run.Show(0).Board, 'Z'));
        Assert.Equal(0, Count(run.Show(1).Board, 'Z'));
        Assert.Equal(1, Count(run.Show(1).Board, 'H'));
    }

    [Fact]
    public void HolyTilesTurnDragonBishopsAndClearAtTheNextRound()
    {
        // Moving the archbishop from c1 to b2 leaves a "^" holy tile on c1. The Z moving from d2
        // onto that tile then reads as H.
        Result run = Play("press ContinueBtn; wait 6; click c1; click b2; wait 6; show; click d2; click c1; wait 6; show",
            Save("Game", "4k3/pppppppp/8/8/8/8/3Z4/2H1K3 w - - 0 1", trinkets: new[] { "HolyTile" }));
        Assert.Equal("c1", run.Show(0).Markers('^'));
        Assert.Equal("..H.K...", run.Show(1).Board[7]);
        // The holy tile saved on C1 is gone once the round is won and the next one starts from the
        // plain back rank.
        Result next = Play("press ContinueBtn; wait 4; click h1; click h8; wait 4; press /Shop/WinLose/NextRound; wait 4; press /Shop/NextRound; wait 6; show",
            Save("Game", "k7/8/1K6/8/8/8/8/7R w - - 0 1", trinkets: new[] { "HolyTile" }, holyTiles: new[] { "C1" }));
        Assert.Equal("RNBQKBNR", next.Board[7]);
        Assert.Equal("", next.Markers('^'));
    }

    [Fact]
    public void BeadsShowTheHintAndClearIt()
    {
        Result anal = Play("press ContinueBtn; wait 5; show; click g1; click f3; wait 1; show",
            Save("Game", "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 3", trinkets: new[] { "Anal_Beads" }));
        // The trinket marks the hint move with "+" on two squares, and the markers clear after
        // white moves. The EvilBeads run below does the same with "~" at full move 8.
        Assert.Equal(2, anal.Show(0).Markers('+').Split(' ').Length);
        Assert.Equal("", anal.Show(1).Markers('+'));
        Result evil = Play("press ContinueBtn; wait 5; show; click g1; click f3; wait 6; show",
            Save("Game", "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 8", trinkets: new[] { "EvilBeads" }));
        Assert.Equal(2, evil.Show(0).Markers('~').Split(' ').Length);
        Assert.Equal("", evil.Show(1).Markers('~'));
    }

    [Fact]
    public void IcbmQueenExplodesOnTurnEight()
    {
        // At full move 8 the queen takes on d7, and the blast empties c8, d8, e8, c7 and e7. The
        // queen stays on d7.
        Result run = Play("press ContinueBtn; wait 5; click d1; click d7; wait 5; show",
            Save("Game", "rnbqkbnr/pppppppp/8/8/8/8/PPP1PPPP/RNBQKBNR w KQkq - 0 8", trinkets: new[] { "ICBM" }));
        Assert.Equal("rn...bnr", run.Board[0]);
        Assert.Equal("pp.Q.ppp", run.Board[1]);
        Assert.Contains("/Shop/WinLose/Title/Title: Round Win!", run.Output); // the black king was in the blast
    }

    [Fact]
    public void MinefieldExplodesTheCaptureAndChainsFurther()
    {
        // exd5 with seed 2D, starting from eight pieces, leaves only two letters on the board and
        // raises the coins from 0G to 1G.
        Result run = Play("press ContinueBtn; wait 5; click e4; click d5; wait 5; show",
            Save("Game", "7k/2ppp3/3n4/3p4/4P3/8/8/4K3 w - - 0 2", seed: "2D", trinkets: new[] { "Minefield", "chainReaction" }));
        Assert.Equal(2, string.Concat(run.Board).Count(char.IsLetter)); // the chain took c7, d7 and e7 too
        Assert.Contains("/HUD/Coins/Text: 1G", run.Output);
    }

    [Fact]
    public void ExplosionsSpareTheImmune()
    {
        // The g7 pawn takes on h8 and promotes, which sets off the blast.
        Result entrance = Play("press ContinueBtn; wait 5; click g7; click h8; wait 4; show",
            Save("Game", "4k1qr/6Ph/8/8/8/8/8/4K3 w - - 0 1", trinkets: new[] { "ExplosiveEntrance", "ArchBlessing" }));
        Assert.Equal(1, Count(entrance.Board, 'q')); // black's queen is immune to the promotion blast
        Assert.Equal(1, Count(entrance.Board, 'h')); // so are archbishops
        Assert.Equal(0, Count(entrance.Board, 'r') + Count(entrance.Board, 'P'));
        // The save has black to move, so the first show comes after black's reply, and white then
        // plays e1-f1.
        Result vestments = Play("press ContinueBtn; wait 6; show; click e1; click f1; wait 1; show",
            Save("Game", "4k3/8/8/8/8/3p4/4H3/3RKQ2 b - - 0 2", skill: 20, trinkets: new[] { "Vestments" }));
        Assert.Equal(2, string.Concat(vestments.Show(0).Board).Count(char.IsLetter)); // the pawn that took the archbishop blew up with it
        Assert.Equal("....K...", vestments.Show(0).Board[7]); // but the king stays
        Assert.Equal(".....K..", vestments.Board[7]); // and white's moves are read after the blast: the king goes to f1, where the queen stood
    }

    [Fact]
    public void EasierPromotionBringsThePromotionRankDown()
    {
        // Skill 20 answers the same each time: d5, then c6; the knight's capture on the seventh rank then counts as a promotion.
        Result run = Play(NextRound + "; click b1; click c3; wait 5; click c3; click b5; wait 5; click b5; click a7; wait 3; show",
            Save("Shop", "8/8/8/8/8/8/8/8 w - - 0 1", skill: 19, trinkets: new[] { "EasierPromotion", "ExplosiveEntrance" }));
        // After b1-c3-b5-a7, a8 and b8 are empty while the knight survives on a7.
        Assert.StartsWith("..", run.Show(1).Board[0]);
        Assert.Equal('N', run.Show(1).Board[1][0]);
    }

    [Fact]
    public void CapturesSpawnPiecesAndPayMore()
    {
        // After a trip to the main menu, so that the trinkets of the scene before act no more
        Result king = Play("press ContinueBtn; wait 4; key esc; press /Shop/QuickMenu/MainMenu; wait 2; press ContinueBtn; wait 5; click e1; click e2; wait 4; show",
            Save("Game", "4k3/8/8/8/8/8/4n3/4K3 w - - 0 1", trinkets: new[] { "KingWill", "moreGold" }));
        // The king takes the e2 knight, and a white N appears on e3, since Board[5] is rank 3. The
        // coins go from 0G to 4G.
        Assert.Equal("....N...", king.Board[5]);
        Assert.Contains("/HUD/Coins/Text: 4G", king.Output);
        Result cleric = Play("press ContinueBtn; wait 5; click b3; click d5; wait 4; show",
            Save("Game", "4k3/8/8/3p4/8/1H6/8/4K3 w - - 0 1", seed: "01", trinkets: new[] { "ClericError" }));
        // With seed 01, the archbishop's capture on d5 adds a white pawn on e2.
        Assert.Equal('P', cleric.Board[6][4]);
        Result kingless = Play("press ContinueBtn; wait 5; click b3; click d5; wait 4; show",
            Save("Game", "4k3/8/8/3p4/8/1H6/8/4K3 w - - 0 10", seed: "01", trinkets: new[] { "ClericError", "DragonInvasion", "HolyTile" }));
        Assert.Equal('H', kingless.Board[3][3]); // the invasion took the king this turn: no pawn, but the capture stands
    }

    [Fact]
    public void DragonsHoardGoldAndInvade()
    {
        Result run = Play("press ContinueBtn; wait 6; show",
            Save("Game", "4k3/pppppppp/8/8/8/8/PPPPPPPP/RNBQKZNR w - - 0 10", trinkets: new[] { "DragonHoard", "DragonInvasion" }));
        // At full move 10, the single Z on f1 becomes two Z pieces, and the coins rise from 0G to
        // 2G.
        Assert.Equal(2, Count(run.Board, 'Z'));
        Assert.Contains("/HUD/Coins/Text: 2G", run.Output);
    }

    [Fact]
    public void IlVanticanoSwapsTheBishopsTakingThePawns()
    {
        Result run = Play("press ContinueBtn; wait 6; click e5; show; click b5; wait 2; show",
            Save("Game", "4k3/pppppppp/8/1BppB3/8/8/8/4K3 w - - 0 2", coins: 3, trinkets: new[] { "IlVanticano" }));
        // Clicking the e5 bishop marks b5 as a target. Moving there clears the c5 and d5 pawns,
        // leaves bishops on b5 and e5 and pays 7G, from 3G to 10G. With the BOOM trinket added,
        // both bishops vanish instead and the gain is 3G.
        Assert.Contains("b5", run.Show(0).Markers('*'));
        Assert.Equal("B..B", run.Show(1).Board[3].Substring(1, 4));
        Assert.Contains("/HUD/Coins/Text: 10G", run.Show(1).Output);
        Result boom = Play("press ContinueBtn; wait 6; click b5; click e5; wait 2; show",
            Save("Game", "4k3/pppppppp/8/1BppB3/8/8/8/4K3 w - - 0 2", coins: 3, trinkets: new[] { "IlVanticano", "IlVanticanoBOOM" }));
        Assert.Equal(0, Count(boom.Board, 'B'));
        Assert.Contains("/HUD/Coins/Text: 6G", boom.Output);
    }

    [Fact]
    public void RoyalAffairProducesAPawnAfterTenTurns()
    {
        Result run = Play("press ContinueBtn; wait 5; click a1; click a2; wait 4; click a2; click a3; wait 4; click a3; click a4; wait 4; click a4; click a5; wait 4; show; click a5; click a6; wait 5; show",
            Save("Game", "7k/8/8/8/8/8/8/R2QK3 w - - 0 1", trinkets: new[] { "Royal_Affair" }));
        // Four rook moves up the a-file still leave no pawn. After the fifth, a P stands on f1
        // beside the king.
        Assert.Equal(0, Count(run.Show(0).Board, 'P'));
        Assert.Equal("...QKP..", run.Show(1).Board[7]);
    }

    [Fact]
    public void SuperPawnIsTakenEnPassant()
    {
        // The S pawn double-steps from d2 to d4 beside black's e4 pawn, which takes it en passant
        // on d3.
        Result run = Play("press ContinueBtn; wait 5; click d2; click d4; wait 4; show",
            Save("Game", "k7/2K5/1B6/8/4p3/4P3/3S4/8 w - - 0 1", trinkets: new[] { "Super_Pawnian" }));
        Assert.Equal("...pP...", run.Board[5]);
        Assert.Equal(0, Count(run.Board, 'S'));
    }
}
