/*
 * Represents one piece on the board. It binds itself to the TileInfo beneath it and keeps that
 * tile's PieceOccupied in step with its own CurrentTile. Start must run first, since it fills the
 * sound table and caches the AudioSource that PlaySFX uses. Init or GetTileForPiece then binds the
 * tile, and MovePieceToTile later rebinds it, destroying any piece already on the destination.
 */
using System.Collections.Generic;
using System.Data.Common;
using DG.Tweening;
using UnityEngine;

public class PieceInfo : MonoBehaviour
{
    public TileInfo CurrentTile;
    public string PieceName;
    public bool isWhite;
    public bool doAutoAssign;
    AudioSource SFX;
    public AudioClip moveSelf;
    public AudioClip moveCapture;
    public AudioClip moveCheck;
    public AudioClip moveCastle;
    public AudioClip movePromote;
    /// <summary>
    /// Holds the keys move, check, castle, capture and promote, added once in Start.
    /// </summary>
    private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    public int value;
    public List<TileInfo> AvailibleMoves = new List<TileInfo>();

    public int AmountTurnIdle = 0;

    PieceInfo Self;

    void Start()
    {
        clips.Add("move", moveSelf);
        clips.Add("check", moveCheck);
        clips.Add("castle", moveCastle);
        clips.Add("capture", moveCapture);
        clips.Add("promote", movePromote);

        SFX = GetComponent<AudioSource>();
        Self = this;
        if (doAutoAssign)
        {
            Init();
        }
    }

    public void Init()
    {
        if (CurrentTile == null)
        {
            GetTileForPiece();
        }
        if (CurrentTile != null)
        {
            CurrentTile.PieceOccupied = Self;
        }
    }

    public void PlaySFX(string option)
    {
        // An option that is not a key gives a null clip here rather than an exception.
        SFX.clip = clips.GetValueOrDefault(option);
        SFX.Play();
        Debug.Log("Playing " + option + ".mp3");
    }

    public void GetTileForPiece()
    {
        if (CurrentTile != null) { return; }
        // The ray starts 0.2 units above the piece and points straight down, so the first collider
        // below is taken as the tile.
        Vector3 startPos = transform.position + new Vector3(0, 0.2f, 0);
        if (Physics.Raycast(startPos, Vector3.down, out RaycastHit hit, Mathf.Infinity))
        {
            CurrentTile = hit.collider.GetComponent<TileInfo>();
            hit.collider.GetComponent<TileInfo>().PieceOccupied = Self;
            transform.position = CurrentTile.transform.position + new Vector3(0, 0.075f, 0);
        }
    }


    public void MovePieceToTile(string TileName)
    {
        // Tiles are found by hierarchy path with the name upper-cased, so "e4" looks up /Board/E4.
        var NewTileGO = GameObject.Find("/Board/" + TileName.ToUpper());

        if (CurrentTile != null)
        {
            CurrentTile.PieceOccupied = null;
        }

        var NewTile = NewTileGO.GetComponent<TileInfo>();
        if (NewTile.PieceOccupied != null)
        {
            Debug.Log(this.PieceName + " on " + CurrentTile?.name + " takes " + NewTile.PieceOccupied.PieceName + " on " + NewTile.name);
            // Any piece already on the destination is captured by destroying its GameObject; no
            // colour check is made here.
            Destroy(NewTile.PieceOccupied.gameObject);
        }
        NewTile.PieceOccupied = Self;
        CurrentTile = NewTile;
        // Occupancy changes at once while the piece glides over one second, ending 0.075 above the
        // tile, the same offset GetTileForPiece uses.
        transform.DOMove(NewTile.transform.position + new Vector3(0, 0.075f, 0), 1f, false);
    }

}
