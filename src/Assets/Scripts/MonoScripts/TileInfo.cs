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
    private string ChessColumn = "12345678";
    public GameObject LegalDisplay;

    void Start(){
        if(TilePos == "")
            TilePos = null;
        if(name.Length>2)
            return;
        TilePos = this.gameObject.name;
        char r = TilePos[0];
        char k = TilePos[1];
        int o = ChessAlphabet.IndexOf(r);
        int t = ChessColumn.IndexOf(k);
        string UpRightPos = DoesPosExists(o-1, t+1);
        string UpPos = DoesPosExists(o     , t+1);
        string UpLeftPos = DoesPosExists(o+1, t+1);

        string BottomRightPos = DoesPosExists(o-1, t-1);
        string BottomPos = DoesPosExists(o     , t-1);
        string BottomLeftPos = DoesPosExists(o+1, t-1);

        string MiddleRightPos = DoesPosExists(o-1, t);
        string MiddleLeftPos = DoesPosExists(o+1, t);

        UpLeft = GetTile(UpRightPos);
        UpRight = GetTile(UpLeftPos);
        Up = GetTile(UpPos);

        BottomLeft = GetTile(BottomRightPos);
        BottomRight = GetTile(BottomLeftPos);
        Bottom = GetTile(BottomPos);   

        MiddleLeft = GetTile(MiddleRightPos);
        MiddleRight = GetTile(MiddleLeftPos);
        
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

    private string DoesPosExists(int x, int y){
        try{
            return $"{ChessAlphabet[x]}{ChessColumn[y]}";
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

    public void AddTileEffect(string EffectName){
        TileEffects.Add(EffectName);
        Instantiate(Resources.Load<GameObject>("TileEffects/" + EffectName), this.transform);
    }

    public void ClearAllEffect(){
        string[] effects = TileEffects.ToArray();
        foreach(string eff in effects){
            Destroy(gameObject.transform.Find(eff + "(Clone)").gameObject);
        }
        TileEffects.Clear();
    }
}
