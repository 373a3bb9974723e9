/*
 * Checks the main menu and the first path into a game, with the player run from typed commands.
 * The first test compares a run without a save against one with a save. The second starts a new
 * game from a seed, buys the first shop card and enters round one. It then checks a pawn's move
 * markers, opens and closes the quick menu and looks into the backpack.
 */
using Xunit;

// The start: the player's own scene 0, played from typed commands.
public class PlayerStartTests
{
    [Fact]
    public void StartsOnTheMainMenuWithContinueOnlyWhenThereIsASave()
    {
        // With no save, pressing the disabled Continue leaves the main menu in place, so the
        // second show still lists New Game.
        PlayerRun.Result fresh = PlayerRun.Play("wait 2; show; press ContinueBtn; show");
        Assert.Contains("[button] /MainMenu/MainMenu/ContinueBtn: Continue (not interactable)", fresh.Show(0).Output);
        Assert.Contains("[button] /MainMenu/MainMenu/NewGameBtn: New Game", fresh.Show(1).Output);
        PlayerRun.Result saved = PlayerRun.Play("wait 2; show", PlayerRun.Save("Shop", "8/8/8/8/8/8/8/8 w - - 0 1"));
        // The trailing newline rules out the "(not interactable)" suffix.
        Assert.Contains("[button] /MainMenu/MainMenu/ContinueBtn: Continue\n", saved.Output);
    }

    [Fact]
    public void NewGameReachesRoundOneWhereAPawnShowsItsMoves()
    {
        PlayerRun.Result run = PlayerRun.Play("wait 1; press NewGameBtn; show; type SeedInput ABC; press StartBtn; wait 4; show; " +
            "press Trinket(Clone)#1; wait 5; show; click e2; show; key esc; show; key esc; show; press BackpackBtn; show");
        Assert.Contains("[input] /MainMenu/NewGameMenu/SeedInput", run.Show(0).Output);
        Assert.Contains("/Shop/Trinkets/Trinket(Clone)#3: Dragon hoard", run.Show(1).Output);
        Assert.Contains("Trinket(Clone)#1: Friend From the Desert", run.Show(1).Output);
        PlayerRun.Result round = run.Show(2);
        Assert.Contains("/HUD/Round/Text: Round / 1/8", round.Output);
        Assert.Matches(@"/GUI/Evaluation: -?\d", round.Output); // the engine's hint search evaluated the position
        Assert.Matches(@"\[bar\] /GUI/EvalBlack/EvalWhite: \d+", round.Output);
        // The bought card's piece C stands on b1, in place of the queenside knight.
        Assert.Equal(new[] { "rnbqkbnr", "pppppppp", "........", "........", "........", "........", "PPPPPPPP", "RCBQKBNR" }, round.Board);
        // Clicking the e2 pawn marks its one- and two-square pushes with "*".
        Assert.Equal("e3 e4", run.Show(3).Markers('*'));
        // The first esc opens the quick menu and the second closes it again.
        Assert.Contains("[button] /Shop/QuickMenu/Resume", run.Show(4).Output);
        Assert.DoesNotContain("QuickMenu", run.Show(5).Output);
        Assert.Contains("[icon] /Shop/Backpack/Grid/TrinketIcon(Clone)\n", run.Show(6).Output);
        // The card bought as "Friend From the Desert" is saved under the key From_Desert.
        Assert.Contains("\"TrinketInv\": [\n    \"From_Desert\"\n  ]", run.Save);
    }
}
