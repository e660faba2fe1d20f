/*
 * Asteroid variant of the area map, with 29 by 29 areas of AsteroidTile, where building depends on
 * scaffolding called space frames. Each area's metropolis goes on the nearest void tile to its
 * center, found by a square spiral, and that tile is scaffolded. Scaffolding and building changes
 * call ScafoldChange, which updates canScafold on the six hex neighbors. spaceFrames counts
 * scaffolded tiles, prices the next one, and is rebuilt from the tiles after loading.
 */
using UnityEngine;
using meldenex.control;
using meldenex.industry;

namespace meldenex.data.location{
    public class AsteroidMap: AreasMap
    {
        public int spaceFrames;
        public AsteroidMap(int seed, Planet planet): base(seed, planet)
        {
            // The base constructor has already run with 13 by 13 areas and its planet switch.
            // These lines overwrite the sizes, the halves (29 / 2 = 14) and the values.
            AREA_WIDTH = 29;
            AREA_HEIGHT = 29;
            AREA_HWIDTH = (short) Mathf.FloorToInt(AREA_WIDTH/2);
            AREA_HHEIGHT = (short) Mathf.FloorToInt(AREA_HEIGHT/2);
            mapValues = GameControl.game.values.asteroidValues;

            AddCash(5000000);
            lastSpecialLimit = mapValues.TechGoldCost * 1000L;
        }

        public override void InitMap()
        {
            AddArea(AreaType.StartArea, 1,0,0);
            Area a = GetArea(0,0);
            ExploreArea(a);
        }

        /// <summary>
        /// Passing no manual resource lets CreateTile roll a normal resource, so start-area tiles
        /// get no forced plain resource.
        /// </summary>
        protected override Tile CreatePlainTile(TileType tileType, Coords coords){
            return CreateTile(tileType, coords, ResourceType.NULL);
        }

        public override void SetLoading(bool value)
        {
            base.SetLoading(value);
            // When loading ends, each scaffolded tile raises spaceFrames and has its neighbors
            // recomputed. The casts expect every tile to be an AsteroidTile.
            if(!value){
                foreach(var item in idTiles)
                {
                    if((item.Value as AsteroidTile).hasScafolding){
                        spaceFrames++;
                        ScafoldChange(item.Value as AsteroidTile);
                    }
                }
            }
        }

        public override Tile CreateTile(TileType type, Coords coords, ResourceType manualResource = ResourceType.NULL){
            
           AsteroidTile a = new AsteroidTile(type, coords, manualResource);

            // Void tiles and tiles given a resource get no generated resource.
            if(type != TileType.AsteroidVoid && manualResource == ResourceType.NULL){
               mapValues.CreateResource(a);
            }
            
            // This replaces the friendliness of 10 that AsteroidTile gives void tiles, so every
            // tile made here ends with 1 to 5.
            a.friendlinessLevel = Random.Range(1,6);
            return a;
        }

        protected override void AddMetropolis(Area area){
            int row = area.coords.row * AREA_WIDTH;
            int col = area.coords.col * AREA_HEIGHT;
            

            // Moves row and col onto the nearest void tile. If none is found within the area's
            // tile count, they stay on the center.
            FindVoidTile(ref row , ref col);
            AsteroidTile tile = GetTile(row, col) as AsteroidTile;
            // The tile is scaffolded whether or not the area already has a metropolis.
            tile.hasScafolding = true;
            tile.DataChanged(SerializeType.Static);
            tile.area.tilesChanged = true;
    
            tile.OnTileUpdate();

            if(!area.hasMetropolis){
                area.AddMetropolis(new Metropolis(tile));
                area.metropolis.LoadTask(true);
                area.metropolis.SetWarning(WarningType.None);
                tile.friendlinessLevel = 0;
                AddBuilding(tile, area.metropolis);
            }
        }

        public void FindVoidTile(ref int row, ref int col){
            // Walks a square spiral of offsets, rows first and then columns, flipping direction x
            // and growing bound y on each turn: (0,0), (1,0), (1,1), (0,1), (-1,1), (-1,0),
            // (-1,-1), (0,-1), (1,-1), (2,-1) and so on. t caps the checks at
            // AREA_WIDTH*AREA_HEIGHT, which is 841 here.
            int x = 1; int y = 1;
			int t = 0;
			int l = AREA_WIDTH * AREA_HEIGHT;
            int r = 0; int c = 0;

            while(t < l){
                while(t < l && 2 * r * x < y){
                    Tile tile = GetTile(row + r, col + c);
                    if(tile.type == TileType.AsteroidVoid){
                        row += r; col += c;
                        return;
                    }
                    r += x; t++;
                }
                while(t < l && 2 * c * x < y){
                    Tile tile = GetTile(row + r, col + c);
                    if(tile.type == TileType.AsteroidVoid){
                        row += r; col += c;
                        return;
                    }
                    c += x; t++;
                }
               
                x *= -1;
                y += 1;
            }
        }

        public void CreateSpaceFrame(AsteroidTile tile){
            // The price argument is (spaceFrames + 1), tripled for a tile not next to scaffolding.
            // With 4 frames it is 5 if canScafold is set, otherwise 15. Nothing happens if
            // specialCash cannot cover the cost.
            double cost = GameControl.game.values.GetBuildBotsBaseCost((spaceFrames + 1) * (tile.canScafold?1:3));
            if(cost > specialCash){
                return;
            }
            specialCash-=cost;
            AddSpaceFrame(tile);
        }

        public void AddSpaceFrame(AsteroidTile tile){
            spaceFrames++;
            tile.hasScafolding = true;
            // Marking static data as changed makes AsteroidTile rebuild its cached string with the
            // new flag.
            tile.DataChanged(SerializeType.Static);
            tile.area.tilesChanged = true;
            tile.OnTileUpdate();
            ScafoldChange(tile);
        }

        public override void AddBuilding(Tile tile, Building building){
            base.AddBuilding(tile,building);
            ScafoldChange(tile as AsteroidTile);
        }

        public override void DeleteBuilding(Tile tile)
        {
            base.DeleteBuilding(tile);
            ScafoldChange(tile as AsteroidTile);
        }

        public void ScafoldChange(AsteroidTile tile){
            AsteroidTile at;
            for (int i = 0; i < 6; i++)
            {
                // Neighbors that come back missing or not as AsteroidTile arrive as null, which
                // UpdateScafolds skips.
                at = Neighboor(tile, (Direction) i) as AsteroidTile;
                UpdateScafolds(at);
            }
            
            tile.OnTileUpdate();
        }

        public void UpdateScafolds(AsteroidTile tile){

            if(tile == null){
                return;
            }

            // A tile already marked is left as is. This method only sets canScafold, and only when
            // a neighbor has scaffolding.
            if(tile.canScafold){
                return;
            }

            AsteroidTile at;
            for (int i = 0; i < 6; i++)
            {
                at = Neighboor(tile, (Direction) i) as AsteroidTile;
                if(at != null && at.hasScafolding){
                    tile.canScafold = true;
                    tile.OnTileUpdate();
                    return;
                }
            }

            tile.canScafold = false;
            tile.OnTileUpdate();
        }
    }
}
