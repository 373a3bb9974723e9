/*
 * Turns mouse input into camera rotation and chess moves while GameHandler.Phase is "Game".
 * Holding the right button locks the cursor, and LateUpdate then steers the Cinemachine follow
 * target. A left click raycasts to a tile or piece, and PlayerTurnInput runs a select-then-target
 * flow, keeping the chosen tile in PieceSelected between clicks. It finally sends a lowercase move
 * string such as e2e4 to GameHandler.RegisterPlayerMove. A middle click offers a white pawn to the
 * pawn shop through the static OnPawnShop event, and OnCloseApp toggles the shop's quick menu.
 */
using Cinemachine;
using System.Collections.Generic;
using StarterAssets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;

public class PlrControls : MonoBehaviour
{
    public GameHandler GameHandler;
    public GameEventsHandler GameEventsHandler;
    public LayerMask RaycastLayerMask;

    /// <summary>
    /// Raised by SellPiece with the pawn that was middle-clicked; being static, listeners need no
    /// reference to this component.
    /// </summary>
    public static PawnShopEvent OnPawnShop;

    [Header("Player")]
    public Camera Camera;
    public CinemachineVirtualCamera VirtualCamera;
    public bool LockCameraPosition = false;
    public GameObject CinemachineCameraTarget;
    [Tooltip("Additional degress to override the camera. Useful for fine tuning camera position when locked")]
    public float CameraAngleOverride = 0.0f;
    [Tooltip("How far in degrees can you move the camera up")]
    public float TopClamp = 70.0f;
    [Tooltip("How far in degrees can you move the camera down")]
    public float BottomClamp = -30.0f;

    public ShopUI shopUI;
    // cinemachine
    private float _cinemachineTargetYaw;
    private float _cinemachineTargetPitch;

    // player
    private StarterAssetsInputs _input;
    private PlayerInput _playerInput;
    public Vector2 MousePos = Vector2.zero;

    /// <summary>
    /// Mouse look deltas are already per frame, so CameraRotation scales only other control schemes
    /// by Time.deltaTime.
    /// </summary>
    private bool IsCurrentDeviceMouse
    {
        get
        {
            return _playerInput.currentControlScheme == "KeyboardMouse";
        }
    }


    /// <summary>
    /// Compared with the squared look magnitude, so any look input shorter than 0.1 is ignored.
    /// </summary>
    private const float _threshold = 0.01f;

    /// <summary>
    /// True from the frame the right button goes down until it is released, and the cursor stays
    /// locked for that span.
    /// </summary>
    bool isRotatingCamera = false;

    Vector2 cursorPos;

    /// <summary>
    /// The tile holding the selected piece, or null when nothing is selected; it persists across
    /// clicks so the second click can form a move.
    /// </summary>
    TileInfo PieceSelected;

    void Start()
    {

        _input = GetComponent<StarterAssetsInputs>();

        // Starting the yaw from the target's current rotation avoids a jump on the first drag; the
        // pitch starts at zero.
        _cinemachineTargetYaw = CinemachineCameraTarget.transform.rotation.eulerAngles.y;


        _playerInput = GetComponent<PlayerInput>();

    }

    private void LateUpdate()
    {       
        // update mouse positon
        MousePos = Mouse.current.position.ReadValue();
        // MousePos is refreshed before this check, so it stays current in every phase, while
        // camera control works only in the game phase.
        if(GameHandler.Phase != "Game") { return; }
        if (Input.GetMouseButtonDown(1) && !LockCameraPosition)
        {
            Cursor.lockState = CursorLockMode.Locked;
            isRotatingCamera = true;
        }
        else if (Input.GetMouseButtonUp(1))
        {
            // Releasing the button unlocks the cursor even when LockCameraPosition is set.
            Cursor.lockState = CursorLockMode.None;
            isRotatingCamera = false;
        }

        if (isRotatingCamera && !LockCameraPosition)
        {
            CameraRotation();
        }
    }

    private void CameraRotation()
    {
        // if there is an input
        if (_input.look.sqrMagnitude >= _threshold && !LockCameraPosition)
        {
            //Don't multiply mouse input by Time.deltaTime;
            float deltaTimeMultiplier = IsCurrentDeviceMouse ? 1.0f : Time.deltaTime;

            _cinemachineTargetYaw += _input.look.x * deltaTimeMultiplier;
            _cinemachineTargetPitch += _input.look.y * deltaTimeMultiplier;
        }

        // clamp our rotations so our values are limited 360 degrees
        _cinemachineTargetYaw = ClampAngle(_cinemachineTargetYaw, float.MinValue, float.MaxValue);
        // Yaw only gets ClampAngle's one-step wrap, so 370 becomes 10. Pitch is also clamped, so
        // 85 with TopClamp 70 becomes 70.
        _cinemachineTargetPitch = ClampAngle(_cinemachineTargetPitch, BottomClamp, TopClamp);

        // Cinemachine will follow this target
        CinemachineCameraTarget.transform.rotation = Quaternion.Euler(_cinemachineTargetPitch + CameraAngleOverride, _cinemachineTargetYaw, 0.0f);
    }

    /// <summary>
    /// Wraps by at most one 360 step before clamping: -400 becomes -40, but -800 only becomes -440,
    /// which lfMin then decides.
    /// </summary>
    private static float ClampAngle(float lfAngle, float lfMin, float lfMax)
    {
        if (lfAngle < -360f) lfAngle += 360f;
        if (lfAngle > 360f) lfAngle -= 360f;
        return Mathf.Clamp(lfAngle, lfMin, lfMax);
    }

    void OnClick(InputValue value)
    {
        if (GameHandler.Phase != "Game") { return; }

        // OnClick arrives as an Input System message, but this legacy button check limits it to
        // the frame the left button is pressed.
        if (Input.GetMouseButtonDown(0))
        {
            // query click
            cursorPos = Mouse.current.position.ReadValue();

            // Only colliders on RaycastLayerMask count. A hit resolves to a tile first, else to a
            // piece mapped to its CurrentTile, so clicking a piece or its square has the same
            // effect.
            if (Physics.Raycast(Camera.main.ScreenPointToRay(cursorPos), out RaycastHit hit, Mathf.Infinity, RaycastLayerMask))
            {
                TileInfo tile = hit.collider.GetComponent<TileInfo>();
                PieceInfo piece = hit.collider.GetComponentInParent<PieceInfo>();
                if (tile != null)
                {
                    PlayerTurnInput(tile);
                }
                else if (piece != null)
                {
                    tile = piece.CurrentTile;
                    PlayerTurnInput(tile);
                }
            }
        }
    }

    void OnMiddleClick(InputValue val)
    {       
        // Selling needs both the game phase and GameEventsHandler.CanPawnShop; the raycast below
        // mirrors OnClick, but for the middle button.
        if(GameHandler.Phase != "Game" || !GameEventsHandler.CanPawnShop) { return; }
        
        if (Input.GetMouseButtonDown(2))
        {
            // query click
            cursorPos = Mouse.current.position.ReadValue();

            if (Physics.Raycast(Camera.main.ScreenPointToRay(cursorPos), out RaycastHit hit, Mathf.Infinity, RaycastLayerMask))
            {
                TileInfo tile = hit.collider.GetComponent<TileInfo>();
                PieceInfo piece = hit.collider.GetComponentInParent<PieceInfo>();
                if (tile != null)
                {
                    SellPiece(tile);
                }
                else if (piece != null)
                {
                    tile = piece.CurrentTile;
                    SellPiece(tile);
                }
            }
        }
    }

    /// <summary>
    /// Tracks whether the quick menu is open, so each OnCloseApp call alternates between enterQM
    /// and exitQM.
    /// </summary>
    bool QMToggle = false;
    public void OnCloseApp()
    {
        // These are substring checks, so any phase name containing Game or Shop allows the toggle.
        if (GameHandler.Phase.Contains("Game") || GameHandler.Phase.Contains("Shop"))
        {
            if (QMToggle)
            {
                shopUI.exitQM();
                QMToggle = !QMToggle;
            }
            else
            {
                shopUI.enterQM();
                QMToggle = !QMToggle;
            }
        }
    }


    //input logic

    void PlayerTurnInput(TileInfo tile)
    {
        // Spectators get no input, nor does the side not to move: WhiteTurn holds w or b and is
        // compared with the side the player controls.
        if (!GameHandler.Spectate)
        {
            if (GameHandler.WhiteTurn == (GameHandler.PlayWhite ? "w" : "b"))
            {
                #region Player clicks a piece
                //DECIDING ON CLICKED PIECE TILE 
                if (tile.PieceOccupied)
                {
                    PieceInfo p = tile.PieceOccupied;
                    if (GameHandler.PlayWhite == p.isWhite)
                    {
                        // Own pieces with no moves are ignored completely, so clicking them
                        // neither selects nor clears.
                        if (p.AvailibleMoves.Count > 0)
                        {
                            if (PieceSelected == null)
                            {
                                // First click: remember the tile and show its legal destinations.
                                PieceSelected = tile;
                                GameHandler.DisplayLegalMoves(tile);
                            }
                            else
                            {
                                // The tile names are joined and lowercased, so selecting E2 and
                                // then clicking E4 gives e2e4.
                                var PlayerMove = (PieceSelected.name + tile.name).ToLower();
                                bool IsIlVanticanoMove = false;
                                // A click on a second own piece counts as a move only if
                                // specialMoveList maps this exact string to a value containing
                                // IlVanticano.
                                foreach (KeyValuePair<string, string> kvp in GameEventsHandler.specialMoveList)
                                {
                                    if (kvp.Key == PlayerMove)
                                    {
                                        if (kvp.Value.Contains("IlVanticano"))
                                            IsIlVanticanoMove = true;
                                    }
                                }
                                // The tile must also carry a LegalDisplay, as ordinary moves
                                // require; otherwise the click just switches the selection to the
                                // new piece.
                                if (IsIlVanticanoMove && tile.LegalDisplay != null)
                                {
                                    if (PieceSelected.PieceOccupied.PieceName == "Pawn" || PieceSelected.PieceOccupied.PieceName == "Sergeant")
                                    {
                                        // Promotion is read from the digit in the tile name. With
                                        // PromotionRankReduced 1, ranks 7 and 8 qualify. A Pawn
                                        // appends q and a Sergeant appends a, so e7e8 becomes
                                        // e7e8q.
                                        if (int.Parse(tile.name[1].ToString()) >= 8 - GameEventsHandler.PromotionRankReduced)
                                        {
                                            PlayerMove = PlayerMove + (PieceSelected.PieceOccupied.PieceName == "Pawn" ? "q" : "a");
                                        }
                                    }
                                    // Highlights and selection are cleared before the move is
                                    // registered, so the next click starts fresh.
                                    GameHandler.HideLegalMoves();
                                    PieceSelected = null;
                                    GameHandler.RegisterPlayerMove(PlayerMove);
                                }
                                else
                                {
                                    PieceSelected = tile;
                                    GameHandler.HideLegalMoves();
                                    GameHandler.DisplayLegalMoves(tile);
                                }
                            }
                        }
                    }
                    //player clicks enemy piece after selecting others piece
                    else if (PieceSelected != null)
                    {
                        // Capturing an enemy piece needs the tile to carry a LegalDisplay;
                        // otherwise the click is ignored and the selection stays.
                        if (tile.LegalDisplay != null)
                        {
                            var PlayerMove = (PieceSelected.name + tile.name).ToLower();
                            if (PieceSelected.PieceOccupied.PieceName == "Pawn" || PieceSelected.PieceOccupied.PieceName == "Sergeant")
                            {
                                if (int.Parse(tile.name[1].ToString()) >= 8 - GameEventsHandler.PromotionRankReduced)
                                {
                                    PlayerMove = PlayerMove + (PieceSelected.PieceOccupied.PieceName == "Pawn" ? "q" : "a");
                                }
                            }
                            GameHandler.HideLegalMoves();
                            PieceSelected = null;
                            GameHandler.RegisterPlayerMove(PlayerMove);
                        }
                    }
                }
                //empty tile
                else if (!tile.PieceOccupied)
                {
                    if (PieceSelected != null)
                    {
                        if (tile.LegalDisplay != null)
                        {
                            //And THEN move the piece:
                            var PlayerMove = (PieceSelected.name + tile.name).ToLower();
                            if (PieceSelected.PieceOccupied.PieceName == "Pawn" || PieceSelected.PieceOccupied.PieceName == "Sergeant")
                            {
                                if (int.Parse(tile.name[1].ToString()) >= 8 - GameEventsHandler.PromotionRankReduced)
                                {
                                    PlayerMove = PlayerMove + (PieceSelected.PieceOccupied.PieceName == "Pawn" ? "q" : "a");
                                }
                            }
                            GameHandler.HideLegalMoves();
                            PieceSelected = null;
                            GameHandler.RegisterPlayerMove(PlayerMove);
                        }
                        else
                        {
                            // Clicking an empty square without a LegalDisplay cancels the
                            // selection.
                            PieceSelected = null;
                            GameHandler.HideLegalMoves();
                        }


                    }
                }
                #endregion
            }


        }
    }

    void SellPiece(TileInfo tile)
    {
        // Uses the same spectate and turn guards as PlayerTurnInput.
        if (!GameHandler.Spectate)
        {
            if (GameHandler.WhiteTurn == (GameHandler.PlayWhite ? "w" : "b"))
            {
                PieceInfo p = tile.PieceOccupied;
                if (p != null)
                {
                    // Only pawns flagged isWhite are offered, whichever side PlayWhite selects.
                    if (p.PieceName == "Pawn" && p.isWhite == true)
                    {
                        OnPawnShop(p);
                    }
                }
            }
        }
    }

}
