/*
 * Runs a Fairy-Stockfish engine as a child process and talks UCI to it over redirected standard
 * input and output, set up for the stockmate variant loaded from a variants.ini file. Each public
 * request writes its commands through SendCommand and then awaits one of three readers, which
 * consume output lines until that request's end marker. Readers that see score lines turn them
 * into white's-view numbers and keep the best one for the side to move in Eval and EvalNum. They
 * then animate the evaluation bar and text through UpdateEval. All requests share one output
 * stream, so a request must finish before the next starts, and IsReady turns true only after the
 * startup handshake has been read.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using TMPro;

using UnityEngine;
using DG.Tweening;
using System;
using System.Linq;
using Unity.Mathematics;

public class Stockfish : MonoBehaviour{

    /// <summary>
    /// Set at the end of InitStockfish; a request sent before then would be read from the same
    /// stream as the handshake replies.
    /// </summary>
    public bool IsReady;
    /// <summary>
    /// Text of the best score for the side to move from the last search: a white's-view centipawn
    /// number such as "-35", or "M3" for a mate, with no sign.
    /// </summary>
    public string Eval = "0";
    /// <summary>
    /// Key under which Eval was stored: centipawns from white's view, or about ±99999 for a mate.
    /// </summary>
    double EvalNum;
    /// <summary>
    /// Bar heights at the ends of the centipawn scale: +500 or more from white's view maps to 25,
    /// and −500 or less maps to 483.
    /// </summary>
    int minBottom = 25;
    int maxBottom = 483;
    /// <summary>
    /// Scores substituted for mates: a positive mate key uses maxScore (−500) so t becomes 0, and a
    /// negative one uses minScore (500) so t becomes 1.
    /// </summary>
    int minScore = 500;
    int maxScore = -500;
    /// <summary>
    /// Mate bar ends: t = 1 picks BlackMate (508), and WhiteMate is never assigned, so t = 0 gives
    /// 0.
    /// </summary>
    int BlackMate = 508;
    int WhiteMate;
    private List<TileInfo> Tiles = new List<TileInfo>();
    TextMeshProUGUI EvalTxt;
    GameObject EvalBar;
    GameHandler gameHandler;
    string pathExe;
    string pathVariants;

    /// <summary>
    /// Set once by StartStockfish; every command and every reader goes through this one process and
    /// its two redirected streams.
    /// </summary>
    Process stockfishProcess;
    StreamWriter stockfishInput;
    StreamReader stockfishOutput;
    /// <summary>
    /// Resolves the engine and variants paths in the folder above the data folder, finds the
    /// evaluation text and bar, then starts the engine without waiting for it.
    /// </summary>
    void Start()
    {
        gameHandler = GetComponent<GameHandler>();
        pathExe = Application.dataPath + "/../FairyStockfish/Fairy-Stockfish.exe";
        pathVariants = Application.dataPath + "/../FairyStockfish/src/variants.ini";
        EvalTxt = GameObject.Find("/GUI/Evaluation").GetComponent<TextMeshProUGUI>();
        EvalBar = GameObject.Find("/GUI/EvalBlack/EvalWhite");
        foreach (TileInfo t in GameObject.Find("Board").GetComponentsInChildren<TileInfo>())
        {
            Tiles.Add(t);
        }
        InitStockfish();
    }
    /// <summary>
    /// Handshake order: uci waits for uciok, isready waits for readyok, and after the two options
    /// the reader stops at the engine's info string variant line. Being async void, it lets Start
    /// return at once, and no caller can await it.
    /// </summary>
    private async void InitStockfish(){
        StartStockfish();

        SendCommand("uci");
        await GetStockfishResponse();

        SendCommand("isready");
        await GetStockfishResponse();

        // VariantPath is sent first so the variants it loads can be chosen by the UCI_Variant line
        // that follows.
        SendCommand($"setoption name VariantPath value {pathVariants}");
        SendCommand("setoption name UCI_Variant value stockmate");
        await GetStockfishResponse();

        IsReady = true;
        await WaitAsync(200);
        GameObject.Find("/GUI").SetActive(false);
    }

    void OnDestroy()
    {
        StopStockfish();
    }

    private void StartStockfish()
    {
        stockfishProcess = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = pathExe,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            }
        };

        stockfishProcess.Start();
        stockfishInput = stockfishProcess.StandardInput;
        stockfishOutput = stockfishProcess.StandardOutput;
    }

    /// <summary>
    /// Acts only on a running process: it sends quit, then Close frees the Process object's
    /// resources.
    /// </summary>
    private void StopStockfish()
    {
        if (stockfishProcess != null && !stockfishProcess.HasExited)
        {
            SendCommand("quit");
            stockfishProcess.Close();
        }
    }

    /// <summary>
    /// Writes are dropped silently if the process never started or has exited; Flush pushes each
    /// command to the engine at once instead of leaving it buffered.
    /// </summary>
    private void SendCommand(string command)
    {
        if (stockfishProcess == null || stockfishProcess.HasExited)
            return;

        stockfishInput.WriteLine(command);
        stockfishInput.Flush();
    }

    /// <summary>
    /// For centipawns, t = clamp(score + 500, 0, 1000) / 1000 and the height is Lerp(483, 25, t). A
    /// score of 300 gives t 0.8 and height 116.6, applied as a sizeDelta y of −116.6 by a 0.5 s
    /// DOTween tween.
    /// </summary>
    void UpdateEval(string eval, double score){
        int c = (int)score;
        int r = c;
        // Mate keys lie near ±99999, far past the clamp, so they are replaced by ±500 before the
        // same formula, and the text keeps its M form.
        if(eval[0] =='M'){
            if(c>0){
                r = maxScore;
            }
            else if(c<0){
                r = minScore;
            }
            float t = Mathf.Clamp(r+500,0,1000)/1000f;
            float a = Mathf.Lerp(WhiteMate, BlackMate, t);
            EvalBar.GetComponent<RectTransform>().DOSizeDelta(new Vector2(35f, (-1*a)), 0.5f);
            EvalTxt.text = $"{eval}";
        }
        else{
            float t = Mathf.Clamp(r+500,0,1000)/1000f;
            float a = Mathf.Lerp(maxBottom, minBottom, t);
            EvalBar.GetComponent<RectTransform>().DOSizeDelta(new Vector2(35f, (-1*a)), 0.5f);
            double b = double.Parse(eval);
            // Shown in pawns to one decimal: 137 → 13.7 → 14 → 1.4. MathF.Round rounds halves to
            // even, so 125 shows 1.2.
            EvalTxt.text = $"{MathF.Round((float)(b/10))/10}";
        }
    }

    /// <summary>
    /// Reads until bestmove, readyok, uciok or the info string variant line, so one reader serves
    /// both the handshake and best-move searches. Score lines are stored under their white's-view
    /// value, keeping the first text for a repeated key. Returns the best move, or null for
    /// handshake replies.
    /// </summary>
    private async Task<string> GetStockfishResponse(){
        string? output =null;
        Dictionary<double,string> Evals = new Dictionary<double, string>();
        while(true){
            string? lineRead = await stockfishOutput.ReadLineAsync();
            if(lineRead != null){
                int whiteSide = (gameHandler.WhiteTurn == "w") ? 1 : -1;
                if(lineRead.Contains("cp")){
                    Regex eval = new Regex(@"(cp -?\d+)");
                    string EvalString = eval.Match(lineRead).Value;
                    EvalString = (whiteSide * int.Parse(EvalString.Split(" ")[1])).ToString(); // from white's side, as the mates below
                    if(!Evals.ContainsKey(Convert.ToDouble(EvalString))){
                        Evals.Add(Convert.ToDouble(EvalString), EvalString);
                    }
                }
                else if(lineRead.Contains("mate") && !lineRead.Contains("stockmate") && !lineRead.Contains("knightmate")){
                    Regex eval = new Regex(@"(mate -?\d+)");
                    string EvalString = eval.Match(lineRead).Value;
                    double amountMoves = Convert.ToDouble(EvalString.Split(" ")[1]);
                    double mateBase = (amountMoves>0) ? 99999 : -99999;
                    EvalString = $"M{math.abs(amountMoves)}";
                    if(!Evals.ContainsKey((mateBase-amountMoves)*whiteSide)){
                        Evals.Add((mateBase-amountMoves)*whiteSide, EvalString);
                    }   
                }

                if (lineRead.StartsWith("bestmove"))
                {
                    // The first alternative takes a fifth non-space character for promotions, so
                    // "bestmove e7e8q" yields e7e8q. In "bestmove e2e4 ponder e7e5" the space
                    // stops it, and the second alternative yields e2e4.
                    Regex chessMove = new Regex(@"((.\d)(.\d)(\S))|((.\d)(.\d))");
                    MatchCollection moveMatches = chessMove.Matches(lineRead);
                    output = moveMatches.Count > 0 ? moveMatches[0].Value : null; // "bestmove (none)" when there is no move
                }
                if (lineRead.StartsWith("bestmove") || lineRead.Contains("readyok") || lineRead.Contains("uciok") || lineRead.Contains("info string variant"))
                    break;
                
            }
            
        }
        // Keys are all from white's view, so the highest is best for white to move and the lowest
        // for black. This is the best value seen across every depth of the search, not only the
        // last one.
        if(Evals.Count>0){
            Eval =  (gameHandler.WhiteTurn == "w") ? Evals.GetValueOrDefault(Evals.Keys.Max()) : Evals.GetValueOrDefault(Evals.Keys.Min());
            EvalNum = (gameHandler.WhiteTurn == "w") ? Evals.Keys.Max() : Evals.Keys.Min();
            UpdateEval(Eval, EvalNum);
        }
        return output;
    }
    /// <summary>
    /// Collects moves from the perft 1 output: each line with a coordinate move adds its first such
    /// move, and the line starting with Nodes ends the list. The promotion alternative comes first
    /// so e7e8q is kept whole.
    /// </summary>
    private async Task<List<string>> GetStockfishMoves(){
        List<string> LegalMoves = new List<string>();
        while(true){
            string? lineRead = await stockfishOutput.ReadLineAsync();
            if(lineRead == null){
                break;
            }
            var legalMove = Regex.Match(lineRead, @"([a-h][1-8][a-h][1-8][qrbn])|([a-h][1-8][a-h][1-8])");
            if(legalMove.Success)
            {
                LegalMoves.Add(legalMove.Value);
            }
            if(lineRead.StartsWith("Nodes")){
                break;
            }
        }
        return LegalMoves;
    }
    /// <summary>
    /// Groups scored info lines by their multipv number, each group mapping a white's-view score
    /// key to the first move of the line that gave it. The result maps 1 to Lines to each group's
    /// best move and omits numbers that never appeared.
    /// </summary>
    private async Task<Dictionary<int,string>> GetStockfishLines(int Lines){
        Dictionary<string,Dictionary<int,string>> AllMoves = new Dictionary<string, Dictionary<int, string>>();
        Dictionary<double,string> Evals = new Dictionary<double, string>();

        Dictionary<int,string> BestMoves = new Dictionary<int, string>();    
       
        int amountOfMates = 0;
        while(true){
            string? lineRead = await stockfishOutput.ReadLineAsync();
            if(lineRead == null || lineRead.Contains("bestmove")){
                break;
            }
            int whiteSide = (gameHandler.WhiteTurn == "w") ? 1 : -1;
            if(lineRead.Contains("cp")){
                Regex eval = new Regex(@"(cp -?\d+)");
                string EvalString = eval.Match(lineRead).Value;
                EvalString = (whiteSide * int.Parse(EvalString.Split(" ")[1])).ToString(); // from white's side, as the mates below
                if(!Evals.ContainsKey(Convert.ToDouble(EvalString))){
                    Evals.Add(Convert.ToDouble(EvalString), EvalString);
                }
            }
            else if(lineRead.Contains("mate")){
                Regex eval = new Regex(@"(mate -?\d+)");
                string EvalString = eval.Match(lineRead).Value;
                double amountMoves = Convert.ToDouble(EvalString.Split(" ")[1]);
                double mateBase = (amountMoves>0) ? 99999 : -99999;
                EvalString = $"M{math.abs(amountMoves)}";
                if(!Evals.ContainsKey((mateBase-amountMoves)*whiteSide)){
                    Evals.Add((mateBase-amountMoves)*whiteSide, EvalString);
                }   
            }
            if(!lineRead.Contains("NNUE")){
                if(lineRead.Contains("depth")){
                    Regex MoveRegex = new Regex(@"(([a-z]+) ([-]?\d+))");
                    Regex chessMove = new Regex(@"([a-h]\d[a-h]\d[qrnb]?)");

                    // The first five characters, "info ", are dropped, then every word-number pair
                    // such as depth 12, multipv 2, cp -40 or mate 3 is pulled out. The first
                    // coordinate move left is the first move of that line's pv.
                    lineRead = lineRead.Substring(5);
                    MatchCollection searchMatch = MoveRegex.Matches(lineRead);
                    string nextMove = chessMove.Match(lineRead).Value;
                    int? Evaluation = null;
                    bool IsMateIn = false;
                    Dictionary<int,string> OneLine = null;
                    foreach(Match match in searchMatch){
                        string[] kvp = match.Value.Split(" ");
                        string Key = kvp[0];
                        int Value = Int32.Parse(kvp[1]);
                        // Field order does not matter, since the key is built only after all pairs
                        // are read; a line without multipv or a score is not stored.
                        if(Key == "multipv"){
                            if(AllMoves.ContainsKey($"multipv {Value}")){
                                OneLine = AllMoves.GetValueOrDefault($"multipv {Value}");
                            }
                            else{
                                OneLine = new Dictionary<int, string>();
                                AllMoves.Add($"multipv {Value}", OneLine);
                            }
                        }
                        else if(Key=="cp" || Key=="mate"){
                            if(Key=="mate"){
                                amountOfMates -=1;
                                IsMateIn = true;
                                Evaluation = Value;
                            }
                            else{
                                Evaluation = Value;
                            }
                        }
                    }
                    if(OneLine != null)
                        if(Evaluation!=null)
                            if(IsMateIn){
                                int mateBase = Evaluation>0 ? 199999 : -99999; // a shorter mate ranks higher; only one for the side to move passes 99999 (the mate prefix)
                                // White to move and mating in 3 gives 199996; black to move and
                                // mating in 3 gives −199996. Either side being mated in 2 stays
                                // within ±99999.
                                if(!OneLine.ContainsKey((mateBase-(int)Evaluation)*whiteSide)){
                                    OneLine.Add((mateBase-(int)Evaluation)*whiteSide, nextMove);
                                }    
                            }
                            else{
                                // Equal scores keep the first move seen for them.
                                if(!OneLine.ContainsKey((int)Evaluation*whiteSide))
                                    OneLine.Add((int)Evaluation*whiteSide, nextMove);                                        
                            }
                                
                        
                            
                }
            }
        }
        if(Evals.Count>0){
            Eval =  (gameHandler.WhiteTurn == "w") ? Evals.GetValueOrDefault(Evals.Keys.Max()) : Evals.GetValueOrDefault(Evals.Keys.Min());
            EvalNum = (gameHandler.WhiteTurn == "w") ? Evals.Keys.Max() : Evals.Keys.Min();
            UpdateEval(Eval, EvalNum);
        }
        
        // Max or min picks the best for the side to move, as with Eval; a key past ±99999 is a
        // mate found for that side, so its move gets the M prefix.
        for (int i=1; i <=Lines;i++){
            Dictionary<int,string> OneLine = AllMoves.GetValueOrDefault($"multipv {i}");
            if(OneLine != null){
                if(OneLine.Count>0){
                    int BestScore = gameHandler.WhiteTurn == "w" ? OneLine.Keys.Max() : OneLine.Keys.Min();
                    string Move = OneLine.GetValueOrDefault(BestScore);
                    if(Math.Abs(BestScore) > 99999){
                        Move = "M " + Move;
                    }
                    BestMoves.Add(i,Move);
                }
                
            }
            
        }
        return BestMoves;
    } 

    /// <summary>
    /// The commands are only queued on stdin, and the awaited reader consumes the whole search up
    /// to bestmove. MultiPV is reset to 1 because UCI options persist in the engine and
    /// getMultipleBestMoves changes it.
    /// </summary>
    public async Task<string> getBestMove(string FEN, String depth, int SkillLevel){
        SendCommand($"setoption name Skill Level value {SkillLevel}");
        SendCommand("setoption name MultiPV value 1");   
        SendCommand("position fen " + FEN);
        SendCommand("go depth " + depth);
        return await GetStockfishResponse();
    }

    /// <summary>
    /// perft 1 lists each legal move of the position with its count, which GetStockfishMoves reads.
    /// Skill Level and MultiPV stay as the last request set them.
    /// </summary>
    public async Task<List<string>> getAllLegalMoves(string FEN){
        SendCommand("position fen " + FEN);
        SendCommand("go perft 1");
        return await GetStockfishMoves();
    }

    /// <summary>
    /// MultiPV makes the engine report that many lines, tagged multipv 1 to lines, which
    /// GetStockfishLines groups.
    /// </summary>
    public async Task<Dictionary<int,string>> getMultipleBestMoves(string FEN, int depth, int lines, int SkillLevel){
        SendCommand($"setoption name Skill Level value {SkillLevel}");
        SendCommand($"setoption name MultiPV value {lines}");
        SendCommand("position fen "+ FEN);
        SendCommand($"go depth {depth}");
        return await GetStockfishLines(lines);
    }
    private async Task WaitAsync(int milliseconds)
    {
        await Task.Delay(milliseconds);
    }
}
