/*
 * Holds each round's starting positions as FEN strings and draws one at random per round.
 * GetStartingPos looks up the round's variations and picks one with the caller's System.Random. It
 * then counts the draw on the GameHandler and sets the GameHandler's IsBossRound flag, since
 * variation 5 is treated as the boss position.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoundsFENSetup : MonoBehaviour
{
    /// <summary>
    /// The outer key is the round, 1 to 8; the inner key is the variation, numbered from 1 with no
    /// gaps, which GetStartingPos relies on. Round 1 has only the standard opening, while rounds 2
    /// to 8 have five variations each. Every string gives White to move, and some use piece letters
    /// outside standard FEN.
    /// </summary>
    public static Dictionary<int, Dictionary<int, string>> Rounds = new Dictionary<int, Dictionary<int, string>>
    {
        //FEN Rounds
        {1, new Dictionary<int, string>{
            {1, "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
        }},

        {2, new Dictionary<int, string>{
            {1, "rnbqkb1r/pp2pppp/5n2/2pp4/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},

            {2, "rnbqk1nr/pppp1ppp/5b2/4p3/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},

            {3, "rnbqkbnr/pp1ppppp/2p5/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},

            {4, "rnbqkbnr/1pp1pppp/p7/3p4/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},

            {5, "rnhqkbnr/pp1ppppp/6p1/2p5/8/8/PPPPPPPP/RNBQKBNR w KQkq c6 0 1"}, 
        }},
        {3, new Dictionary<int, string>{
            {1, "rnbq1rk1/pppp1ppp/5n2/4p3/3P4/8/PP1P1PPP/RNBQKBNR w KQ - 0 1"},
			{2, "rnb1kbnr/ppppqppp/8/4p3/3P4/8/PPP2PPP/RNBQKBNR w KQkq - 0 1"},
			{3, "rn1qkbnr/pp2pppp/2pb4/3p4/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{4, "rnbqk1nr/1pp2ppp/p3p3/3pb3/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{5, "rnZqkbnr/pp1pSppp/8/3p4/2p5/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
        }},
        {4, new Dictionary<int, string>{
			{1, "r1bqkbnr/1pp2ppp/p1np4/4p3/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{2, "rnbqk1nr/pp3ppp/2p1p3/3p4/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{3, "r1bqkbnr/pppp1ppp/2n5/4p3/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{4, "rnb1kbnr/pp2pppp/2pq4/3p4/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{5, "rnbqkwnr/cpp2ppp/3p4/4p3/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
        }},
        {5, new Dictionary<int, string>{
            {1, "rnbq1rk1/pppp1ppp/3b1n2/4p3/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{2, "2kr1bnr/pppqpppp/2n1b3/3p4/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{3, "r1bq1rk1/pp1n1ppp/2pbpn2/3p4/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{4, "r3kbnr/pppq1ppp/2np4/4pb2/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{5, "2kr1bn1/pp1z1epp/2pp4/4p1s1/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
        }},
        {6, new Dictionary<int, string>{
            {1, "r1bq1rk1/pp1nbppp/2p1pn2/3p4/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{2, "2kr1bnr/pppq1ppp/2npb3/3p4/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{3, "r1bq1rk1/pppnbppp/4pn2/3p4/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{4, "rn1q1rk1/pppbbppp/3p1n2/4p3/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{5, "r1ba1rk1/ppp2pvp/2np4/3p4/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
        }},
        {7, new Dictionary<int, string>{
            {1, "r2q1rk1/pp1n1ppp/2pb1n2/3p1b2/4p3/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{2, "2kr1bnr/pppq1ppp/2np4/4pb2/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{3, "r1b2rk1/pppnqppp/3p1n2/2b1p3/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{4, "2kr1bnr/ppbq1ppp/2np4/3p4/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
			{5, "rnb1kwnr/ppfc1ppp/3p1a2/3p4/8/8/PPPPPPPP/RNBQKBNR w KQ - 0 1"},
        }},
        {8, new Dictionary<int, string>{
            {1, "rnb1kbnr/p1cz1ppp/2p1hf2/3p4/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{2, "r1b1kbnr/pwp1mspp/2n2a2/3p4/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{3, "rnb1kwnr/pf1z1spp/2ap4/3p4/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{4, "rnb1kbnr/p1wc1ppp/3pf3/3p4/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
			{5, "r1bakwnr/pppavsp1/2n5/3p4/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1"},
        }},
    };



    public static string GetStartingPos(GameHandler gh, System.Random r, int round)
    {
        // A round number missing from Rounds gives null here, so callers must pass 1 to 8.
        var Round_FENs = Rounds.GetValueOrDefault(round);

        // The upper bound of Next is exclusive, so this yields 1 to Count. That is always 1 in
        // round 1, and 1 to 5 in rounds 2 to 8, a one-in-five boss chance there.
        var Position = r.Next(1, Round_FENs.Count + 1);
        // Incremented once per draw from r.
        gh.randomCount++;

        //boss fight = position 5
        if(Position == 5)
        {
            gh.IsBossRound = true;
        }
        else
        {
            gh.IsBossRound = false;
        }

        // Position is always a key of Round_FENs, so the default is never returned.
        return Round_FENs.GetValueOrDefault(Position);
    }
}
