/*
 * Each board square reads its two-character name, a file letter A to H and a rank 1 to 8, and
 * links to its up to eight neighbouring squares by finding their objects by name. It also keeps a
 * list of effect prefabs spawned as its children, which can all be removed together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TileInfo : MonoBehaviour
{
    public string TilePos;
    public PieceInfo PieceOccupied;
    public TileInfo UpLeft, Up, UpRight, MiddleLeft, MiddleRight, BottomLeft, Bottom, BottomRight;
    public List<TileInfo> AdjacentTiles = new List<TileInfo>();
    public List<string> TileEffects = new List<string>();
    private string ChessAlphabet = "ABCDEFGH";
    private string ChessRanks = "12345678";
    public GameObject LegalDisplay;

    /// <summary>
    /// Neighbours are found with GameObject.Find by name, so they resolve whatever order the tiles'
    /// Start runs in. Off-board neighbours come back null and are removed: A1 keeps A2, B2 and B1,
    /// an edge square keeps five and an inner square eight.
    /// </summary>
    void Start(){
        // Objects with longer names return after this, so TilePos keeps its inspector value, with
        // empty turned into null.
        if(TilePos == "")
            TilePos = null;
        if(name.Length>2)
            return;
        TilePos = this.gameObject.name;
        char fileLetter = TilePos[0];
        char rankNumber = TilePos[1];
        int file = ChessAlphabet.IndexOf(fileLetter);
        int rank = ChessRanks.IndexOf(rankNumber);
        string UpLeftPos = DoesPosExists(file-1, rank+1);
        string UpPos = DoesPosExists(file     , rank+1);
        string UpRightPos = DoesPosExists(file+1, rank+1);

        string BottomLeftPos = DoesPosExists(file-1, rank-1);
        string BottomPos = DoesPosExists(file     , rank-1);
        string BottomRightPos = DoesPosExists(file+1, rank-1);

        string MiddleLeftPos = DoesPosExists(file-1, rank);
        string MiddleRightPos = DoesPosExists(file+1, rank);

        UpLeft = GetTile(UpLeftPos);
        UpRight = GetTile(UpRightPos);
        Up = GetTile(UpPos);

        BottomLeft = GetTile(BottomLeftPos);
        BottomRight = GetTile(BottomRightPos);
        Bottom = GetTile(BottomPos);   

        MiddleLeft = GetTile(MiddleLeftPos);
        MiddleRight = GetTile(MiddleRightPos);
        
        AdjacentTiles.Add(Up);
        AdjacentTiles.Add(UpRight);
        AdjacentTiles.Add(UpLeft);
        AdjacentTiles.Add(Bottom);
        AdjacentTiles.Add(BottomRight);
        AdjacentTiles.Add(BottomLeft);
        AdjacentTiles.Add(MiddleRight);
        AdjacentTiles.Add(MiddleLeft);

        Predicate<TileInfo> IsNull = tile => tile == null;
        AdjacentTiles.RemoveAll(IsNull);
    }

    /// <summary>
    /// Builds a name like B3 from zero-based file and rank; an index below 0 or above 7 throws in
    /// the string indexer and yields null.
    /// </summary>
    private string DoesPosExists(int x, int y){
        try{
            return $"{ChessAlphabet[x]}{ChessRanks[y]}";
        }catch(IndexOutOfRangeException e){
            Debug.Log(e);
            return null;
        }
    }

    private TileInfo GetTile(string tileName){
        if(tileName == null)
            return null;
        GameObject tile = GameObject.Find(tileName);
        if(tile != null)
            return tile.GetComponent<TileInfo>();
        return null;
    }

    /// <summary>
    /// The prefab is loaded from Resources/TileEffects by name and spawned as a child; Unity names
    /// the copy with a "(Clone)" suffix, which ClearAllEffect relies on.
    /// </summary>
    public void AddTileEffect(string EffectName){
        TileEffects.Add(EffectName);
        Instantiate(Resources.Load<GameObject>("TileEffects/" + EffectName), this.transform);
    }

    /// <summary>
    /// Each recorded name is looked up as a child named name + "(Clone)" and destroyed, then the
    /// list is emptied.
    /// </summary>
    public void ClearAllEffect(){
        string[] effects = TileEffects.ToArray();
        foreach(string eff in effects){
            Destroy(gameObject.transform.Find(eff + "(Clone)").gameObject);
        }
        TileEffects.Clear();
    }
}
