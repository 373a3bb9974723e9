using System.Linq;
using Xunit;

// The real Fairy-Stockfish with the stockmate variant, started by the game's own Stockfish object in the player.
public class EngineTests
{
    [Fact]
    public void EveryFairyPieceGetsItsLegalMovesFromTheEngine()
    {
        string[] squares = { "a1", "h1", "b2", "f2", "b6", "g6", "b4", "f4", "g3", "d3" };
        // Each click is followed by a show, so show i lists the moves of squares[i], and expected
        // must keep the same order as squares.
        PlayerRun.Result run = PlayerRun.Play("wait 3; press ContinueBtn; wait 4; " + string.Join("; ", squares.Select(s => "click " + s + "; show")),
            PlayerRun.Save("Game", "k7/8/1W4M1/8/1Z3H2/3A2E1/1S3F2/C3K2V w - - 0 1"));
        string[] expected =
        {
            "d2", // camel
            "e2 g4", // wildebeest
            "a3 b3 c3", // sergeant
            "e3 g1", // ferz
            "a6 b5 b7 c6", // wazir
            "e5 e7 f5 f6 f7 f8 g5 g7 h4 h5 h6 h7 h8", // general
            "a3 a4 a5 b3 b5 c3 c4 c5 d2 d6 e7 f8", // dragon bishop
            "b8 c1 c7 d2 d5 d6 e2 e3 e5 e6 g2 g5 h3 h5 h6", // archbishop
            "e2 e3 e4 f1 f3 f5 g1 g2 g4 g5 h3 h5", // chancellor
            "a3 a6 b1 b3 b5 c1 c2 c3 c4 c5 d1 d2 d4 d5 d6 d7 d8 e2 e3 e4 e5 f1 f3 f5", // amazon
        };
        // Markers sorts the squares it finds, so each expected string is written in sorted order.
        for (int i = 0; i < squares.Length; i++) Assert.Equal(expected[i], run.Show(i).Markers('*'));
    }
}
