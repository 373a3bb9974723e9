public delegate void PawnShopEvent(PieceInfo pawn); // PlrControls.OnPawnShop, raised with the pawn being sold
