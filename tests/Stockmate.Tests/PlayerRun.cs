/*
 * Drives the Player program as a separate dotnet process, feeds it commands on standard input and
 * captures everything it prints. Before each run it swaps the project's src/save.json for the
 * given save, or deletes it when there is none. Afterwards it restores whatever was there before,
 * so a Result carries both the output and the save the run left behind. Result slices the output
 * into show blocks and parses the last board printed in its text. Save builds a JSON save whose
 * turn, castling and clock fields are split out of one FEN.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

// Runs the player (stubs/Player) as a user would, with typed commands, and keeps the user's save.json as it was.
static class PlayerRun
{
    public record Result(string Output, string Save)
    {
        // What the k-th `show` printed (0 is the first, -1 the last).
        public Result Show(int k)
        {
            // Splitting on the echoed "> show" drops everything before the first show, and each
            // piece is cut at the next echoed prompt. With three shows, Show(-1) picks index 2.
            // The returned Result holds only that block, so its Board and Markers read that show.
            string[] shows = Output.Split("> show").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
            return new Result(shows[k < 0 ? shows.Length + k : k], Save);
        }

        // The last `show`'s board lines, rank 8 first: a marker and a letter a square.
        IEnumerable<string> BoardLines => Output.Split('\n').Where(l => l.Length > 24 && "12345678".Contains(l[0]) && l[1] == ' ' && l[2] == ' ').TakeLast(8);
        // The board, one letter a square ('.' empty), with markers dropped.
        public string[] Board => BoardLines.Select(l => string.Concat(Enumerable.Range(0, 8).Select(i => l[4 + 3 * i]))).ToArray();
        /// <summary>
        /// A board line starts with the rank digit and two spaces, then three characters per file.
        /// Column 3+3i holds the marker and column 4+3i holds the letter, so file h's marker sits
        /// at column 24. The found squares, such as e3 and e4, are sorted as strings and joined
        /// with spaces.
        /// </summary>
        public string Markers(char marker) => string.Join(" ", BoardLines.SelectMany(l => Enumerable.Range(0, 8).Where(i => l[3 + 3 * i] == marker).Select(i => $"{(char)('a' + i)}{l[0]}")).OrderBy(s => s));
    }

    static readonly string Root = FindRoot();
    /// <summary>
    /// Walks up from the test binary folder until it reaches a directory containing
    /// src/Stockmate.csproj.
    /// </summary>
    static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "src", "Stockmate.csproj"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
        return dir;
    }
    public static readonly string SavePath = Path.Combine(Root, "src", "save.json");

    /// <summary>
    /// Extra args go straight to Player.dll after its path, for example --spectate.
    /// </summary>
    public static Result Play(string commands, string save = null, params string[] args)
    {
        // When no save existed beforehand, kept is null and the finally deletes any save the run
        // wrote.
        string kept = File.Exists(SavePath) ? File.ReadAllText(SavePath) : null;
        try
        {
            if (save != null) File.WriteAllText(SavePath, save);
            else File.Delete(SavePath);
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
            foreach (string a in args) start.ArgumentList.Add(a);
            using Process p = Process.Start(start);
            // Each "; " becomes a newline, so "wait 2; show" is two commands. A final quit ends
            // the session, and closing the input tells the player that no more commands follow.
            p.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
            p.StandardInput.Close();
            // Output is read asynchronously before waiting, so a full stdout pipe cannot stall the
            // child. After 150 seconds the whole process tree is killed, and whatever it printed
            // is still returned.
            var output = p.StandardOutput.ReadToEndAsync();
            if (!p.WaitForExit(150_000)) p.Kill(true);
            // The run's save is read here, before the finally block puts back the kept one.
            return new Result(output.Result, File.Exists(SavePath) ? File.ReadAllText(SavePath) : null);
        }
        finally
        {
            if (kept != null) File.WriteAllText(SavePath, kept);
            else File.Delete(SavePath);
        }
    }

    // A save as GameHandler.SaveState writes it.
    public static string Save(string phase, string fen, int round = 1, int coins = 0, string[] trinkets = null, int skill = 1, string seed = "ABC", string[] holyTiles = null) =>
        JsonConvert.SerializeObject(new
        {
            Seed = seed, Phase = phase, Round = round, refreshCount = 0, randomCount = 0, FEN = fen, WhiteTurn = fen.Split(' ')[1],
            CastlingRightsBlack = new string(fen.Split(' ')[2].Where(char.IsLower).ToArray()),
            CastlingRightsWhite = new string(fen.Split(' ')[2].Where(char.IsUpper).ToArray()),
            castlingRights = fen.Split(' ')[2], enPassantTile = fen.Split(' ')[3], HalfMoves = int.Parse(fen.Split(' ')[4]),
            FullMoves = int.Parse(fen.Split(' ')[5]), TrinketInv = trinkets ?? new string[0], Coins = coins, PlayWhite = true,
            HolyTiles = holyTiles ?? new string[0], BlackELO = skill, BlackDepth = 6, BlackLines = 5, BlackBestLine = 3, BlackForceMate = false,
            BlackRandomMoves = false, BlackChanceBestMove = 0, BlackIncludeBestMove = false,
        });
}
