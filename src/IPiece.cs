public interface IPiece
{
    void PieceAtGoal();
}
