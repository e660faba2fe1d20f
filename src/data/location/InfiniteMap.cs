/*
 * Endless map with no area grid. All tiles share one explored area, which GetArea and GetAreaId
 * return for any argument. Land appears as ExpandTile fills missing tiles in a square around a
 * given tile. A single metropolis goes on the first newly created tile whose id reaches
 * METROPOLIS_SPAWN.
 */
using UnityEngine;
using meldenex.industry;
using meldenex.control;

namespace meldenex.data.location{
    public class InfiniteMap : Map
    {
        const int EXPAND_RANGE = 6;
        const int METROPOLIS_SPAWN = 100;
        const int LAUNCHPAD_SPAWN = 250;

        public bool hasMetropolis;
        public Metropolis metropolis;
        Area infiniteArea;
        public InfiniteMap(int seed, Planet planet): base(seed, planet)
        {
            infiniteArea = new Area(AreaType.InfiniteArea,1, new Coords(0,0));
            infiniteArea.map = this;
            infiniteArea.explored = true;
        }

        public override void InitMap()
        {
            // The wood tile at (2,0) is set before the first expansion, which only fills missing
            // positions, so it is kept.
            SetTile(CreateTile(TileType.ForestPlants,new Coords(2,0), ResourceType.RawWood));
            ExpandTile(GetTile(0,0));
        }

        public override Area GetArea(int row, int col)
        {
            return infiniteArea;
        }
        public override Area GetAreaId(int aid)
        {
            return infiniteArea;
        }

        public override void AddBuilding(Tile tile, Building building){
            base.AddBuilding(tile,building);
            if(!tile.hasBuilding && !loading){
                ExpandTile(tile);
            }
        }

        public void ExpandTile(Tile tile){
            int crow = tile.coords.row;
            int ccol = tile.coords.col;

            // The bounds are inclusive, so around (0,0) rows and columns run from -6 to 6, a 13 by
            // 13 square.
            int sr = crow - EXPAND_RANGE;
            int er = crow + EXPAND_RANGE;
            int sc = ccol - EXPAND_RANGE;
            int ec = ccol + EXPAND_RANGE;

            for (int i = sr; i <= er; i++)
            {
                for (int j = sc; j <= ec; j++)
                {

                    if(!GetRow(i).ContainsKey(j)){
                        Tile newTile = CreateTile(mapValues.RandomAreaTileType(seed,i,j), new Coords(i,j));
                        newTile.area = infiniteArea;
                        // Once the flag is set, no further metropolis is placed here. The building
                        // goes straight onto the tile rather than through the map's AddBuilding.
                        if(!hasMetropolis && newTile.id >= METROPOLIS_SPAWN){
                            hasMetropolis = true;
                            metropolis = new Metropolis(newTile);
                            infiniteArea.AddMetropolis(metropolis);
                            metropolis.LoadTask(true);
                            newTile.AddBuilding(metropolis);
                        }
                        SetTile(newTile);
                    }
                }
            }
        }
    }
}
