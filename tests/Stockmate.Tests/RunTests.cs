/*
 * Plays whole runs through the player. Each test starts from a hand-built save and checks the
 * printed HUD texts, board rows and the save left behind. The two helpers read the shop cards and
 * the saved seed out of a Result. Board rows are indexed rank 8 first, so Board[7] is white's back
 * rank and Board[r][f] is file a+f on rank 8-r. For example, Board[4][4] is e4.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static PlayerRun;

// A whole run in the player: new game, rounds, round ends, shop, backpack and menus, Continue, view and spectating.
public class RunTests
{
    /// <summary>
    /// Each card is the text after "Trinket(Clone)#n: " up to the first "|", which is its title.
    /// Joining the three gives a string that compares whole shops.
    /// </summary>
    static string Cards(Result r) => string.Join("\n", Regex.Matches(r.Output, @"Trinket\(Clone\)#\d: [^|]*").Select(m => m.Value));
    /// <summary>
    /// Pulls the Seed value out of the indented JSON save. When no Seed is found the group value is
    /// an empty string.
    /// </summary>
    static string SeedOf(Result r) => Regex.Match(r.Save, "\"Seed\": \"([^\"]*)\"").Groups[1].Value;

    [Fact]
    public void SeedsDrawTheSameCardsAndBadOrEmptySeedsAreRandom()
    {
        string newGame = "press NewGameBtn; type SeedInput {0}; press StartBtn; wait 4; show";
        Result first = Play(string.Format(newGame, "K3Y"));
        // The seeds K3Y and k3y draw the same three cards, and the save keeps the seed
        // upper-cased.
        Result again = Play(string.Format(newGame, "k3y"));
        Assert.Equal(3, Regex.Matches(Cards(first), "#").Count);
        Assert.Equal(Cards(first), Cards(again));
        Assert.Equal("K3Y", SeedOf(again));
        // A seed containing "!" is not kept: the save holds a random six-character seed from 0-9
        // and A-Z instead. An empty seed also gets a random one, and the two random seeds must
        // differ.
        Result bad = Play(string.Format(newGame, "k3y!"));
        Assert.Matches("^[0-9A-Z]{6}$", SeedOf(bad));
        Assert.Equal(3, Regex.Matches(Cards(bad), "#").Count);
        Result empty = Play("press NewGameBtn; press StartBtn; wait 4; show");
        Assert.Matches("^[0-9A-Z]{6}$", SeedOf(empty));
        Assert.NotEqual(SeedOf(bad), SeedOf(empty));
    }

    [Fact]
    public void MovesCapturesCastlingEnPassantAndPromotionChangeTheBoard()
    {
        Result capture = Play("press ContinueBtn; wait 5; click e4; click d5; wait 4; show",
            Save("Game", "rnbqkbnr/ppp1pppp/8/3p4/4P3/8/PPPP1PPP/RNBQKBNR w KQkq - 0 2", coins: 2));
        // e4 is left empty by the pawn that took on d5, and the capture raised the coins from 2G
        // to 3G.
        Assert.Equal('.', capture.Board[4][4]);
        Assert.Contains("/HUD/Coins/Text: 3G", capture.Output);
        // The save records white to move again, so black's reply has been made and saved.
        Assert.Contains("\"WhiteTurn\": \"w\"", capture.Save); // the engine answered
        Result castle = Play("press ContinueBtn; wait 5; click e1; click g1; wait 1; show", Save("Game", "r3k2r/pppppppp/8/8/8/8/PPPPPPPP/R3K2R w KQkq - 0 1"));
        // After castling, rank 1 has the king on g1, the h1 rook on f1 and the a1 rook untouched.
        Assert.Equal("R....RK.", castle.Board[7]);
        Result enPassant = Play("press ContinueBtn; wait 5; click e5; click d6; wait 1; show", Save("Game", "rnbqkbnr/ppp1pppp/8/3pP3/8/8/PPPP1PPP/RNBQKBNR w KQkq d6 0 3"));
        // d5 is where black's pawn stood before the e5 pawn took it by moving to d6.
        Assert.Equal('.', enPassant.Board[3][3]); // the pawn taken en passant
        Result promotion = Play("press ContinueBtn; wait 5; click e7; click e8; wait 5; show", Save("Game", "k7/4P3/8/8/8/8/8/4K3 w - - 0 1"));
        // With no piece chosen, the pawn reaching e8 becomes a queen.
        Assert.Equal('Q', promotion.Board[0][4]);
        Assert.Contains(" w - - 1 2\"", promotion.Save); // the pawn's move restarted the half-move clock, the king's answer counts one
    }

    [Fact]
    public void MatingBlackPaysTheRewardAndOpensTheShop()
    {
        // Rh8 mates the a8 king, which is boxed in by white's b6 king. The 3G saved plus the shown
        // reward of 9 make the 12G seen in round 2's shop.
        Result run = Play("press ContinueBtn; wait 5; click h1; click h8; wait 4; show; press /Shop/WinLose/NextRound; wait 4; show",
            Save("Game", "k7/8/1K6/8/8/8/8/7R w - - 0 1", round: 1, coins: 3));
        Assert.Contains("/Shop/WinLose/Title/Title: Round Win!", run.Show(0).Output);
        Assert.Contains("Reward : / 9", run.Show(0).Output);
        Assert.Contains("/HUD/Coins/Text: 12G", run.Show(1).Output);
        Assert.Contains("/HUD/Round/Text: Round / 2/8", run.Show(1).Output);
        Assert.Contains("[button] /Shop/Refresh: Refresh : 3G", run.Show(1).Output);
    }

    [Fact]
    public void FiftyMovesWithoutCaptureOrPawnMoveIsADrawWithoutReward()
    {
        // The half-move clock at 99 makes the quiet rook move the hundredth. The coins stay at 5G
        // while the round still advances from 3 to 4.
        Result run = Play("press ContinueBtn; wait 5; click h1; click h2; wait 4; show; press /Shop/WinLose/NextRound; wait 4; show",
            Save("Game", "k7/8/1K6/8/8/8/8/7R w - - 99 60", round: 3, coins: 5)); // the 100th half-move
        Assert.Contains("/Shop/WinLose/Title/Title: Draw!", run.Show(0).Output);
        Assert.Contains("/HUD/Coins/Text: 5G", run.Show(1).Output);
        Assert.Contains("/HUD/Round/Text: Round / 4/8", run.Show(1).Output);
    }

    [Fact]
    public void LosingEndsTheRunAndDeletesTheSave()
    {
        // White's g1 king is already mated by the a1 rook behind its own f2, g2 and h2 pawns, so
        // the game ends on load. After Next Round, Continue is disabled and no save remains.
        Result mated = Play("press ContinueBtn; wait 3; show; press /Shop/WinLose/NextRound; wait 2; show", Save("Game", "k7/8/8/8/8/8/5PPP/r5K1 w - - 0 1"));
        Assert.Contains("/Shop/WinLose/Title/Title: Game Over", mated.Show(0).Output);
        Assert.Contains("ContinueBtn: Continue (not interactable)", mated.Show(1).Output);
        Assert.Null(mated.Save);
        // A position with no white king also ends the run with Game Over.
        Result kingGone = Play("press ContinueBtn; wait 3; show", Save("Game", "k7/8/8/8/8/8/8/R7 w - - 0 1"));
        Assert.Contains("/Shop/WinLose/Title/Title: Game Over", kingGone.Output);
    }

    [Fact]
    public void WinningRoundEightWinsTheRun()
    {
        // This is the same mate as the reward test but in round 8. The dialog offers the main
        // menu, and the run's save is deleted.
        Result run = Play("press ContinueBtn; wait 5; click h1; click h8; wait 4; show; press /Shop/WinLose/NextRound; wait 2; show",
            Save("Game", "k7/8/1K6/8/8/8/8/7R w - - 0 1", round: 8));
        Assert.Contains("/Shop/WinLose/Text: You win!!!!", run.Show(0).Output);
        Assert.Contains("[button] /Shop/WinLose/NextRound: Main Menu", run.Show(0).Output);
        Assert.Contains("[button] /MainMenu/MainMenu/NewGameBtn", run.Show(1).Output);
        Assert.Null(run.Save);
    }

    [Fact]
    public void ShopSellsForGoldRefreshesAtItsPriceAndStartsTheNextRound()
    {
        Result run = Play("press ContinueBtn; wait 5; show; press Trinket(Clone)#1; wait 1; press Trinket(Clone)#1; wait 1; show; " +
            "press /Shop/Refresh; wait 6; show; key esc; press /Shop/QuickMenu/MainMenu; wait 2; press ContinueBtn; wait 4; show; press /Shop/NextRound; wait 4; show",
            Save("Shop", "8/8/8/8/8/8/8/8 w - - 0 1", round: 2, coins: 12, skill: 3));
        // Buying the 8G card leaves 4G. Refreshing at 3G leaves 1G and raises the refresh price to
        // 5G. Starting the next round lifts the saved skill from 3 to 4.
        Assert.Contains("Trinket(Clone)#1: Friend From the Desert | Round Start Trigger | Neigh... | - Replaces the a knight by a Camel. / - Prioritizes queenside knight. / - Camels move in a very big L shape (3,2) | 8G", run.Show(0).Output);
        Assert.Contains("/HUD/Coins/Text: 4G", run.Show(1).Output);
        Assert.Contains("Trinket(Clone)#1: Clerical Error", run.Show(1).Output); // 12G: too dear, it stays
        Assert.Contains("/HUD/Coins/Text: 1G", run.Show(2).Output);
        Assert.Contains("[button] /Shop/Refresh: Refresh : 5G", run.Show(2).Output);
        Assert.DoesNotContain("Clerical Error", run.Show(2).Output);
        Assert.Contains("[button] /Shop/Refresh: Refresh : 5G", run.Show(3).Output); // Continue keeps the refresh price
        Assert.Contains("/HUD/Skill/Text: Skill / 4/20", run.Show(4).Output);
        Assert.Contains("\"From_Desert\"", run.Save);
    }

    [Fact]
    public void ABossRoundIsShownInRedAndEvaluatedFromWhitesSide()
    {
        string looks = string.Concat(Enumerable.Repeat("; wait 0.2; show", 20)); // black's search (skill 20: its best move) is shown from its reply until the hint's
        // Seed B in round 2 lands on that round's fifth position, a boss round, so the round label
        // carries a red colour tag.
        Result run = Play("press ContinueBtn; wait 4; press /Shop/NextRound; wait 4; show; click a2; click a3" + looks, Save("Shop", "8/8/8/8/8/8/8/8 w - - 0 1", round: 2, skill: 19, seed: "B"));
        Assert.Contains("/HUD/Round/Text: [#ff0000]Round / 2/8", run.Show(0).Output);
        Assert.Equal("rnhqkbnr", run.Show(0).Board[0]); // round 2's fifth position
        Assert.Contains("\"WhiteTurn\": \"w\"", run.Save); // black replied
        Assert.All(Regex.Matches(run.Output, "/GUI/Evaluation: (.*)"), m => Assert.StartsWith("-", m.Groups[1].Value)); // black is ahead, whoever searched
    }

    [Fact]
    public void BackpackInfoLogAndQuickMenu()
    {
        // The two saved trinkets give two backpack icons. Hovering the first opens its info panel,
        // and closing the backpack removes both the icons and the panel.
        Result run = Play("press ContinueBtn; wait 3; press /Shop/BackpackBtn; hover TrinketIcon(Clone)#1; show; unhover; press /Shop/Backpack/Close; show; " +
            "press /Shop/LogBtn; press /Shop/LogBtn; show; key esc; press /Shop/QuickMenu/MainMenu; wait 2; show; press ContinueBtn; wait 3; key esc; press /Shop/QuickMenu/Quit",
            Save("Game", "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1", round: 2, coins: 7, trinkets: new[] { "Amazon", "moreGold" }));
        Assert.Contains("[icon] /Shop/Backpack/Grid/TrinketIcon(Clone)#2", run.Show(0).Output);
        Assert.Contains("/Shop/Info/Title: Amazon Prime", run.Show(0).Output);
        Assert.DoesNotContain("TrinketIcon", run.Show(1).Output);
        Assert.DoesNotContain("/Shop/Info", run.Show(1).Output);
        Assert.Contains("/Shop/Log/Text: Log", run.Show(2).Output);
        Assert.Contains("[button] /MainMenu/MainMenu/ContinueBtn: Continue\n", run.Show(3).Output);
        // Going to the main menu and continuing leaves the save with the same 7 coins.
        Assert.Contains("\"Coins\": 7", run.Save);
        Assert.DoesNotContain("> quit", run.Output); // Quit ended the program before the typed quit
    }

    [Fact]
    public void ContinueAfterARoundsEndShowsItsDialogAgain()
    {
        // A save in phase RoundWin reopens the win dialog on Continue, announcing round 5 after
        // round 4.
        Result run = Play("press ContinueBtn; wait 2; show; press /Shop/WinLose/NextRound; wait 4; show", Save("RoundWin", "8/8/8/8/8/8/8/8 w - - 0 1", round: 4, skill: 6));
        Assert.Contains("/Shop/WinLose/Title/Title: Round Win!", run.Show(0).Output);
        Assert.Contains("Round : 5", run.Show(0).Output);
        Assert.Contains("/HUD/Skill/Text: Skill / 6/20", run.Show(1).Output); // the shop shows the HUD with the saved skill
    }

    [Fact]
    public void RightDragTurnsTheViewAndSpectatingLetsTheEnginePlayBoth()
    {
        // "drag 30 10" turns the view, and the player prints the resulting yaw and pitch.
        Result drag = Play("press ContinueBtn; wait 5; drag 30 10; show", Save("Game", "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"));
        Assert.Contains("view: yaw 30, pitch 10", drag.Output);
        // With --spectate the engine also moves for white, so after five seconds neither side's
        // two starting ranks are intact.
        Result spectate = Play("press ContinueBtn; wait 5; show", Save("Game", "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"), "--spectate");
        Assert.NotEqual("PPPPPPPPRNBQKBNR", spectate.Board[6] + spectate.Board[7]);
        Assert.NotEqual("rnbqkbnrpppppppp", spectate.Board[0] + spectate.Board[1]);
    }
}
