/*
 * Holds one shared grid of map squares, each recording whether a move onto it is allowed and
 * whether it carries food or a bonus. Instance creates the grid on first use. addPiece fills
 * squares in, and isLegalSquare answers movement queries against them.
 */
using System.Collections.Generic;

namespace SoltaDex.map
{
    public class entireMap
    {
        static entireMap _instance;
        public static entireMap Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new entireMap();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Indexed [y][x]: 36 rows of 28 squares, with every flag false until addPiece sets it.
        /// </summary>
        List<List<mapPiece>> allPieces = new List<List<mapPiece>>();

        public entireMap()
        {
            for(int i = 0; i < 36; i++)
            {
                List<mapPiece> tempPieces = new List<mapPiece>();
                for (int j = 0; j < 28; j++)
                {
                    tempPieces.Add(new mapPiece());
                }
                allPieces.Add(tempPieces);
            }
        }

        public bool isLegalSquare(int x, int y)
        {
            if (x < 0)
            {
                return false;
            }
            if (y < 0)
            {
                return false;
            }
            // Out-of-range coordinates count as illegal. For example, x = 28 fails because each
            // row holds indexes 0 to 27.
            if (allPieces.Count - 1 < y)
            {
                return false;
            }
            if (allPieces[y].Count - 1 < x)
            {
                return false;
            }

            return allPieces[y][x].legalMove;
        }

        public void addPiece(bool isFood, bool isBonus, bool isLegal, int x, int y)
        {
            allPieces[y][x].legalMove = isLegal;
            allPieces[y][x].food = isFood;
            allPieces[y][x].bonus = isBonus;
        }
    }
}
