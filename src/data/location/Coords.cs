/*
 * Row and column position on a hex grid whose odd rows sit half a tile east of even rows.
 * Neighboor steps a position one tile in any of six directions, and ToString gives "row,col".
 */
using UnityEngine;

namespace meldenex.data.location{
    public struct Coords {
        public int row;
        public int col;
        /// <summary>
        /// The default separator character.
        /// </summary>
        private const string SEPARATOR = ",";

        public Coords(int row, int col){
            this.row = row;
            this.col = col;
        }

        public static void Neighboor(ref int row, ref int col , Direction direction){
            // Rows grow northward: NE and NW add 1 to row, and SE and SW subtract 1. For negative
            // odd rows, row % 2 is -1 in C#, which still takes the odd branch. For example, NE of
            // (2,3) is (3,3) and NE of (3,3) is (4,4).
            if(row % 2 == 0){
                switch(direction){
                    case Direction.E:
                        col ++;
                        break;
                    
                    case Direction.NE:
                        row ++;
                        break;
                    
                    case Direction.SE:
                        row --;
                        break;

                    case Direction.W:
                        col --;
                        break;
                    
                    case Direction.SW:
                        row --;
                        col--;
                        break;
                    
                    case Direction.NW:
                        row ++;
                        col--;
                        break;
                }
            }else{
                switch(direction){
                    case Direction.E:
                        col ++;
                        break;
                    
                    case Direction.NE:
                        row ++;
                        col ++;
                        break;
                    
                    case Direction.SE:
                        row --;
                        col ++;
                        break;

                    case Direction.W:
                        col --;
                        break;
                    
                    case Direction.SW:
                        row --;
                        break;
                    
                    case Direction.NW:
                        row ++;
                        break;
                }
            }
        }

        public override string ToString()
        {
            // Row 3 and col -4 give "3,-4".
            return row + SEPARATOR + col;
        }
    }

}
