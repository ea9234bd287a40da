/*
 * Flags for one map square: movable, food and bonus, all initially false.
 */
namespace SoltaDex.map
{
    public class mapPiece
    {
        public bool legalMove;
        public bool food;
        public bool bonus;

        public mapPiece()
        {
        }
    }
}
