// Launcher for the real Fairy-Stockfish (npm package fairy-stockfish-nnue.wasm), started by the game as
// src/FairyStockfish/Fairy-Stockfish.exe: passes UCI lines from stdin to the engine and its output to stdout.
// The wasm cannot read the disk, so the file that "setoption name VariantPath value F" names is copied into its memory first.
const fs = require("fs");
const path = require("path");
const readline = require("readline");

require("fairy-stockfish-nnue.wasm/stockfish.js")().then((engine) => {
  readline.createInterface({ input: process.stdin }).on("line", (line) => {
    const variantPath = line.match(/^\s*setoption name VariantPath value (.+)$/);
    if (variantPath) {
      engine.FS.writeFile("/variants.ini", fs.readFileSync(path.resolve(variantPath[1].trim())));
      line = "setoption name VariantPath value /variants.ini";
    }
    engine.postMessage(line);
    if (line.trim() === "quit") process.exit(0);
  }).on("close", () => process.exit(0));
});
