/*
 * Formats type names for display and maps offsets between hex cells to compass directions.
 * CoordsToDirection reads a neighbour's column and row offset, with evenRow choosing which of the
 * two staggered row layouts applies. OppositeDirection pairs each direction with its reverse.
 */
using UnityEngine;
using System.Text.RegularExpressions;

namespace meldenex.utils
{
    using meldenex.data;

    public class TypeUtil
    {

        /// <summary>
        /// Matches runs of capitals that don't start a word and that end before a capital followed
        /// by a non-capital, or before a non-capital. For example, StartTileType becomes Start Tile
        /// Type.
        /// </summary>
        static string CamelSpaces = "(\\B[A-Z]+?(?=[A-Z][^A-Z])|\\B[A-Z]+?(?=[^A-Z]))";

        public static string GetTypeString(string type)
        {
            return Regex.Replace(type, CamelSpaces, " $1");
        }

        public static Direction CoordsToDirection(bool evenRow, int col, int row)
        {
            if (row == 0 && col == 0) return Direction.C;

            if (evenRow)
            {
                // On the same row, a negative column offset gives W and any other offset gives E.
                if (row == 0)
                {
                    return col < 0 ? Direction.W : Direction.E;
                }
                else if (row > 0)
                {
                    // In even rows, a vertical neighbour in the same column lies to the east and
                    // any other column lies to the west. For example, row 1, col -1 gives NW.
                    if (col == 0) return Direction.NE;
                    else return Direction.NW;
                }
                else
                {
                    if (col == 0) return Direction.SE;
                    else return Direction.SW;
                }
            }
            else
            {
                if (row == 0)
                {
                    return col < 0 ? Direction.W : Direction.E;
                }
                else if (row > 0)
                {
                    // Odd rows are staggered the other way, so a positive column is east. For
                    // example, row -1, col 1 gives SE.
                    if (col > 0) return Direction.NE;
                    else return Direction.NW;
                }
                else
                {
                    if (col > 0) return Direction.SE;
                    else return Direction.SW;
                }
            }
        }

        public static Direction OppositeDirection(Direction direction)
        {
            switch (direction)
            {
                case Direction.E:
                    return Direction.W;
                case Direction.NE:
                    return Direction.SW;
                case Direction.SE:
                    return Direction.NW;
                case Direction.W:
                    return Direction.E;
                case Direction.SW:
                    return Direction.NE;
                case Direction.NW:
                    return Direction.SE;
            }

            // C and any other value not listed fall through to E.
            return Direction.E;
        }


    }
}
