/*
 * Builds a map out of square areas of AREA_WIDTH by AREA_HEIGHT tiles, laid on a grid of area
 * coordinates, with area (r, c) centered on tile (r*AREA_WIDTH, c*AREA_HEIGHT). InitMap registers
 * the start area at (0,0) and explores it. Exploring an area fills its tiles, places a metropolis
 * on its center tile and registers its four orthogonal neighbors. Each unexplored area touching an
 * explored one gets an unlock building on the edge tile facing that neighbor, kept in a four-slot
 * array that exploring later clears. Areas are kept both in a row-then-column dictionary and in
 * idAreas by id, and SetArea keeps the two in step.
 */
using System.Collections.Generic;
using UnityEngine;
using meldenex.industry;
using meldenex.control;

namespace meldenex.data.location{
    public class AreasMap : Map
    {
        /// <summary>
        /// Tamaño del area cogiendo lo que hay por cada lado del centro.
        /// </summary>
        public  short AREA_HWIDTH;
        /// <summary>
        /// Tamaño del area cogiendo lo que hay por cada lado del centro.
        /// </summary>
        public short AREA_HHEIGHT;

        /// <summary>
        /// Full area size in tiles. The constructor re-sets these and derives the half sizes from
        /// them, so a subclass that changes them must recompute the halves too.
        /// </summary>
        public short AREA_WIDTH = 13;
        public short AREA_HEIGHT = 13;

        

        public AreasMap( int seed, Planet planet): base(seed, planet)
        {
            AREA_WIDTH = 13;
            AREA_HEIGHT = 13;

            // The integer division runs before FloorToInt, so 13 gives 6, and the center plus 6 on
            // each side covers 13 tiles.
            AREA_HWIDTH = (short) Mathf.FloorToInt(AREA_WIDTH/2);
            AREA_HHEIGHT = (short) Mathf.FloorToInt(AREA_HEIGHT/2);
            

            // Only Earth and Mars assign mapValues and starting cash of 2,000,000 here. For any
            // other planet, mapValues is not assigned in this constructor.
            switch(planet)
            {
                case Planet.Earth:
                    mapValues = GameControl.game.values.earthValues;
                    AddCash(2000000);
                    break;
                case Planet.Mars:
                    mapValues = GameControl.game.values.marsValues;
                    AddCash(2000000);
                    break;
            }
        }

        public override void InitMap()
        {
            // AsteroidMap's override of InitMap does not run this line, so it sets the limit in
            // its constructor instead.
            lastSpecialLimit = mapValues.TechGoldCost * 1000L;

            // AddArea only registers the level 1 start area, so it must then be fetched and
            // explored explicitly.
            AddArea(AreaType.StartArea, 1,0,0);
            Area a = GetArea(0,0);
            ExploreArea(a);
        }

        public void ExploreArea(Area area){
            // Exploring is one-way. A second call returns at once, so neighbors and levels are not
            // updated twice.
            if(area.explored){
                return;
            }
            area.explored = true;
            
            int i;
            
            // Slots 0 to 3 hold the left, right, up and down unlock buildings, and empty slots
            // stay null. Once the area is explored, these gates are removed from their tiles.
            if(area.unlockBuildings != null)
            {
                for (i = 0; i < 4; i++)
                {
                    UnlockBuilding unlockBuilding = area.unlockBuildings[i];
                    if (unlockBuilding != null)
                    {
                        unlockBuilding.tile.DeleteBuilding();
                    }
                }
            }

            // Worked example for area (1,-1) with 13 by 13 areas: the center tile is (13,-13), so
            // rows run from 7 to 19 and columns from -19 to -7. The end bounds are exclusive.
            int crow = area.coords.row * AREA_WIDTH;
            int ccol = area.coords.col * AREA_HEIGHT;
            
            int sr = crow - AREA_HWIDTH;
            int er = crow + AREA_HWIDTH + 1;
            int sc = ccol - AREA_HHEIGHT;
            int ec = ccol + AREA_HHEIGHT + 1;

            int j;

            for (i = sr; i < er; i++)
            {
                for (j = sc; j < ec; j++)
                {
                    // Tiles that already exist, such as a gate tile made by SetUnlockBuildings,
                    // are kept rather than replaced.
                    if (!GetRow(i).ContainsKey(j))
                    {
                        TileType type = GetTileType(i, j);
                        Tile newTile;
                        // Only the start area uses CreatePlainTile, which by default gives each
                        // tile a random plain resource from mapValues.
                        if(area.type == AreaType.StartArea){
                            newTile = CreatePlainTile(type, new Coords(i,j));
                        }else{
                            newTile = CreateTile(type, new Coords(i,j));
                        }
                        area.AddTile(newTile);
                        SetTile(newTile);
                    }
                }
            }

            // This must follow the fill loop, because AddMetropolis reads the center tile created
            // there.
            AddMetropolis(area);
            AddAreaNeighboors(area);

            // Every other area at the explored area's level moves up one level. For example,
            // exploring a level 2 area turns the other level 2 areas into level 3, the level its
            // new neighbors receive.
            foreach(var item in idAreas)
            {
                 if(item.Value == area){
                     continue;
                 }
                 if(item.Value.level == area.level){
                     item.Value.level = area.level + 1;
                 }
            }

            area.AreaUpdated();
            staticChanged = true;
            depositsChanged = true;
        }

        protected virtual Tile CreatePlainTile(TileType tileType, Coords coords){
            return CreateTile(tileType,coords, mapValues.GetRandomPlainResource());
        }

        /// <summary>
        /// Places a metropolis on the area's center tile, drops that tile's friendliness to 0 and
        /// registers the building with the map. An area that already has a metropolis is left
        /// alone.
        /// </summary>
        protected virtual void AddMetropolis(Area area){
            int row = area.coords.row * AREA_WIDTH;
            int col = area.coords.col * AREA_HEIGHT;
            Tile tile = GetTile(row, col);

            if(!area.hasMetropolis){
                area.AddMetropolis(new Metropolis(tile));
                area.metropolis.LoadTask(true);
                tile.friendlinessLevel = 0;
                AddBuilding(tile, area.metropolis);
            }
        }

        public void AddAreaNeighboors(Area area)
        {
            // Neighbors sit one area step left, right, up and down. The start area's neighbors are
            // level 2, and any other area's neighbors are one level above it. Coordinates that
            // already hold an area are not replaced.
            switch(area.type){
                case AreaType.StartArea:
                    AddArea(AreaType.MetropolisArea, 2, area.coords.row, area.coords.col -1);
                    AddArea(AreaType.MetropolisArea, 2, area.coords.row, area.coords.col +1);
                    AddArea(AreaType.MetropolisArea, 2, area.coords.row -1, area.coords.col);
                    AddArea(AreaType.MetropolisArea, 2, area.coords.row +1, area.coords.col);

                    // Only the start area's metropolis gets a friendliness floor of 2, and a
                    // higher value is kept.
                    if(area.metropolis.friendliness < 2){
                        area.metropolis.friendliness = 2;
                    }
                    break;
                default:
                    AddArea(AreaType.MetropolisArea, area.level +1, area.coords.row, area.coords.col -1);
                    AddArea(AreaType.MetropolisArea, area.level +1, area.coords.row, area.coords.col +1);
                    AddArea(AreaType.MetropolisArea, area.level +1, area.coords.row -1, area.coords.col);
                    AddArea(AreaType.MetropolisArea, area.level +1, area.coords.row +1, area.coords.col);            
                    break;
            }
        }



        public override void SetArea(Area area)
        {
            // GetArea reads the row dictionary, while GetAreaId, GetAreaByLevel and the level bump
            // in ExploreArea read idAreas, so both must be written.
            GetAreaRow(area.coords.row)[area.coords.col] = area;
            idAreas[area.id] = area;
            area.map = this;
        }

        /// <summary>
        /// Gates go only on areas that are neither explored nor holding a metropolis, and only on
        /// sides whose neighbor is explored. The slot array is created once and reused on later
        /// calls.
        /// </summary>
        public void SetUnlockBuildings(Area area){
            if(area.explored || area.hasMetropolis){
                return;
            }
            if(area.unlockBuildings == null){
                area.unlockBuildings = new UnlockBuilding[4];
            }

            // Gate tiles lie half an area from the center. For area (0,1) the center is (0,13), so
            // the left gate is (0,7), beside column 6 at the right edge of explored area (0,0).
            // Slot 0 is left, 1 right, 2 up (row -1) and 3 down (row +1).
            int crow = area.coords.row * AREA_WIDTH;
            int ccol = area.coords.col * AREA_HEIGHT;
            int uc = crow - AREA_HWIDTH;
            int dc = crow + AREA_HWIDTH;
            int lr = ccol - AREA_HHEIGHT;
            int rr = ccol + AREA_HHEIGHT;

            Area a;
            Tile tile;
            TileType type;

            // Left
            a = GetArea(area.coords.row, area.coords.col -1);
            if(a != null && a.explored){
                tile = GetTile(crow,lr);
                // The edge tile may not exist yet because the area is unexplored, so it is created
                // and registered in both the map and the area.
                if(tile == null){
                    type = GetTileType(crow, lr);
                    tile = CreateTile(type, new Coords(crow, lr));
                    SetTile(tile);
                    area.AddTile(tile);
                }
                // An unlock building already on the tile is reused, so repeat calls from AddArea
                // do not stack gates. Otherwise a new one is built.
                if(tile.hasBuilding && tile.building is UnlockBuilding){
                    area.unlockBuildings[0] = tile.building as UnlockBuilding;
                }else{
                    area.unlockBuildings[0] = new UnlockBuilding(tile);
                    AddBuilding(tile, area.unlockBuildings[0]);
                }
            }
            
            // Right
            a = GetArea(area.coords.row, area.coords.col +1);
            if(a != null && a.explored){
                tile = GetTile(crow,rr);
                if(tile == null){
                    type = GetTileType(crow, rr);
                    tile = CreateTile(type, new Coords(crow, rr));
                    SetTile(tile);
                    area.AddTile(tile);
                }

                if(tile.hasBuilding && tile.building is UnlockBuilding){
                    area.unlockBuildings[1] = tile.building as UnlockBuilding;
                }else{
                    area.unlockBuildings[1] = new UnlockBuilding(tile);
                    AddBuilding(tile, area.unlockBuildings[1]);
                }
            }
            
            // UP
            a = GetArea(area.coords.row -1, area.coords.col);
            if(a != null && a.explored){
                tile = GetTile(uc,ccol);
                if(tile == null){
                    type = GetTileType(uc, ccol);
                    tile = CreateTile(type, new Coords(uc, ccol));
                    SetTile(tile);
                    area.AddTile(tile);
                }

                if(tile.hasBuilding && tile.building is UnlockBuilding){
                    area.unlockBuildings[2] = tile.building as UnlockBuilding;
                }else{
                    area.unlockBuildings[2] = new UnlockBuilding(tile);
                    AddBuilding(tile, area.unlockBuildings[2]);
                }

            }
            
            // Down
            a = GetArea(area.coords.row+1, area.coords.col);
            if(a != null && a.explored){
                tile = GetTile(dc,ccol);
                if(tile == null){
                    type = GetTileType(dc, ccol);
                    tile = CreateTile(type, new Coords(dc, ccol));
                    SetTile(tile);
                    area.AddTile(tile);
                }
                if(tile.hasBuilding && tile.building is UnlockBuilding){
                    area.unlockBuildings[3] = tile.building as UnlockBuilding;
                }else{
                    area.unlockBuildings[3] = new UnlockBuilding(tile);
                    AddBuilding(tile, area.unlockBuildings[3]);
                }
            }
        }

        public override Area GetArea(int row, int col)
        {
            // GetAreaRow creates an empty row dictionary for an unseen row, so even a failed
            // lookup adds an entry to areas.
            Dictionary<int, Area> areaRow = GetAreaRow(row);
            if(!areaRow.ContainsKey(col)){
                return  null;
            }
            return GetAreaRow(row)[col];
        }
        public override Area GetAreaId(int aid)
        {
            // Unlike GetArea, this never returns null. An unknown id throws KeyNotFoundException.
            return idAreas[aid];
        }

        public override Area GetAreaByLevel(int level)
        {
            // Returns the first area with that level met while enumerating idAreas, or null if
            // there is none. With several matches, the result depends on dictionary order.
            foreach(var item in idAreas)
            {
                Area area = item.Value;
                if(area.level == level){
                    return area;
                }
            }
            return null;
        }

        public void AddArea(AreaType type, int level, int row, int col)
        {
            // For an existing area, only an unexplored one has its gates refreshed, and its type
            // and level are not changed.
            Area area =  GetArea(row, col);
            if(area != null){
                if(!area.explored){
                    SetUnlockBuildings(area);
                }
                return;
            }
            
            area = new Area(type, level, new Coords(row, col));
            SetArea(area);
            SetUnlockBuildings(area);
        
        }

        public override Tile CreateTile(TileType type, Coords coords, ResourceType manualResource = ResourceType.NULL){
            Tile t = base.CreateTile(type, coords, manualResource);
            // Unity's integer Random.Range excludes the upper bound, so friendliness is 1 to 5.
            t.friendlinessLevel = Random.Range(1,6);
            return t;
        }

        public TileType GetTileType(int row, int col){
            return mapValues.RandomAreaTileType(seed,row,col);
        }

        /// <summary>
        /// Creates the row dictionary on first use, so callers never see a missing row.
        /// </summary>
        protected Dictionary<int, Area> GetAreaRow(int row){
            if(!areas.ContainsKey(row)){
                areas[row] = new Dictionary<int, Area>();
            }
            return areas[row];
        }
    }
}
