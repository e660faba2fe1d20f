using System;
using System.Collections.Generic;
using UnityEngine;
using meldenex.assets;
using meldenex.control;
using meldenex.industry;
using meldenex.reports;
using meldenex.resources;
using meldenex.serialize;

namespace meldenex.data.location {
  public class StoryMap : Map {
    public const short AREA_WIDTH = 13;
    public const short AREA_HEIGHT = 13;

    public static short AREA_HWIDTH = (short)Mathf.FloorToInt(AREA_WIDTH * 0.5f);
    public static short AREA_HHEIGHT = (short)Mathf.FloorToInt(AREA_HEIGHT * 0.5f);

    public StoryMap(int seed, MapAreaType mapArea) : base(seed, mapArea) {
      switch (mapArea) {
        case MapAreaType.Earth: mapValues = GameControl.game.values.earthValues; break;
        case MapAreaType.Mars: mapValues = GameControl.game.values.marsValues; break;
      }

      lastSpecialLimit = mapValues.TechGoldCost * 1000;
    }

    public override void InitMap() {
      AddArea(AreaType.StartArea, 1, 0, 0);

      Area area = GetArea(0, 0);
      ExploreArea(area);
    }

    public void ExploreArea(Area area) {
      if (area.explored) {
        return;
      }

      area.explored = true;

      int i, j;

      // remove all the buildings on the edges
      UnlockBuilding building;
      if (area.unlockBuildings != null) {
        for (i = 0; i < 4; i++) {
          building = area.unlockBuildings[i];
          if (building != null) {
            building.tile.DeleteBuilding();
          }
        }
      }

      int hrow = area.coords.row * AREA_WIDTH;
      int hcol = area.coords.col * AREA_HEIGHT;

      int startRow = hrow - AREA_HWIDTH;
      int endRow = hrow + AREA_HWIDTH + 1;

      int startCol = hcol - AREA_HHEIGHT;
      int endCol = hcol + AREA_HHEIGHT + 1;

      Tile tile;
      Dictionary<int, Tile> rows;
      for (i = startRow; i < endRow; i++) {
        for (j = startCol; j < endCol; j++) {
          rows = GetRow(i);
          if (!rows.ContainsKey(j)) {
            // set the proper tile type
            TileType tileType = GetTileType(i, j);
            if (area.type == AreaType.StartArea) {
              ResourceType resourceType = mapValues.GetRandomPlainResource();

              tile = CreateTile(tileType, new Coords(i, j), new TileResource(resourceType, 1));
              mapValues.SetBaseResource(tile, resourceType);
            } else {
              tile = CreateTile(tileType, new Coords(i, j));
            }

            area.AddTile(tile);

            SetTile(tile);
          }
        }
      }

      // get the metropolis tile and load
      int prow = area.coords.row * AREA_WIDTH;
      int pcol = area.coords.col * AREA_HEIGHT;
      tile = GetTile(prow, pcol);

      if (!area.hasMetropolis) {
        area.AddMetropolis(new Metropolis(tile));
        area.metropolis.LoadTask(true);

        tile.friendlinessLevel = 0;
        AddBuilding(tile, area.metropolis, false);
      }

      // set the surrounding areas
      switch (area.type) {
        case AreaType.StartArea:
          AddArea(AreaType.MetropolisArea, 2, area.coords.row, area.coords.col - 1);
          AddArea(AreaType.MetropolisArea, 2, area.coords.row, area.coords.col + 1);
          AddArea(AreaType.MetropolisArea, 2, area.coords.row - 1, area.coords.col);
          AddArea(AreaType.MetropolisArea, 2, area.coords.row + 1, area.coords.col);
          area.metropolis.friendliness = 2;
          break;
        default:
          AddArea(AreaType.MetropolisArea, area.level + 1, area.coords.row, area.coords.col - 1);
          AddArea(AreaType.MetropolisArea, area.level + 1, area.coords.row, area.coords.col + 1);
          AddArea(AreaType.MetropolisArea, area.level + 1, area.coords.row - 1, area.coords.col);
          AddArea(AreaType.MetropolisArea, area.level + 1, area.coords.row + 1, area.coords.col);
          break;
      }

      // update all unexplored area levels
      foreach (KeyValuePair<int, Area> iter in idAreas) {
        if (iter.Value == area) {
          continue;
        }

        if (iter.Value.level == area.level) {
          iter.Value.level = area.level + 1;
        }
      }

      area.AreaUpdated();
    }

    public override void SetArea(Area area) {
      GetAreaRow(area.coords.row)[area.coords.col] = area;
      idAreas[area.id] = area;
      area.map = this;
    }

    public void SetUnlockBuildings(Area area) {
      if (area.unlockBuildings == null) {
        area.unlockBuildings = new UnlockBuilding[4];
      }

      int hrow = area.coords.row * AREA_WIDTH;
      int hcol = area.coords.col * AREA_HEIGHT;

      int startRow = hrow - AREA_HWIDTH;
      int endRow = hrow + AREA_HWIDTH;

      int startCol = hcol - AREA_HHEIGHT;
      int endCol = hcol + AREA_HHEIGHT;

      Tile tile;
      TileType tileType;
      Area nextArea = GetArea(area.coords.row, area.coords.col - 1);
      if (nextArea != null && nextArea.explored) {
        tile = GetTile(hrow, startCol);
        if (tile == null) {
          tileType = GetTileType(hrow, startCol);
          tile = CreateTile(tileType, new Coords(hrow, startCol));
          SetTile(tile);
          area.AddTile(tile);
        }

        if (tile.hasBuilding && tile.building is UnlockBuilding) {
          area.unlockBuildings[0] = tile.building as UnlockBuilding;
        } else {
          area.unlockBuildings[0] = new UnlockBuilding(tile);
          AddBuilding(tile, area.unlockBuildings[0], true);
        }
      }

      nextArea = GetArea(area.coords.row, area.coords.col + 1);
      if (nextArea != null && nextArea.explored) {
        tile = GetTile(hrow, endCol);
        if (tile == null) {
          tileType = GetTileType(hrow, endCol);
          tile = CreateTile(tileType, new Coords(hrow, endCol));
          SetTile(tile);
          area.AddTile(tile);
        }

        if (tile.hasBuilding && tile.building is UnlockBuilding) {
          area.unlockBuildings[1] = tile.building as UnlockBuilding;
        } else {
          area.unlockBuildings[1] = new UnlockBuilding(tile);
          AddBuilding(tile, area.unlockBuildings[1], true);
        }
      }

      nextArea = GetArea(area.coords.row - 1, area.coords.col);
      if (nextArea != null && nextArea.explored) {
        tile = GetTile(startRow, hcol);
        if (tile == null) {
          tileType = GetTileType(startRow, hcol);
          tile = CreateTile(tileType, new Coords(startRow, hcol));
          SetTile(tile);
          area.AddTile(tile);
        }

        if (tile.hasBuilding && tile.building is UnlockBuilding) {
          area.unlockBuildings[2] = tile.building as UnlockBuilding;
        } else {
          area.unlockBuildings[2] = new UnlockBuilding(tile);
          AddBuilding(tile, area.unlockBuildings[2], true);
        }
      }

      nextArea = GetArea(area.coords.row + 1, area.coords.col);
      if (nextArea != null && nextArea.explored) {
        tile = GetTile(endRow, hcol);
        if (tile == null) {
          tileType = GetTileType(endRow, hcol);
          tile = CreateTile(tileType, new Coords(endRow, hcol));
          SetTile(tile);
          area.AddTile(tile);
        }

        if (tile.hasBuilding && tile.building is UnlockBuilding) {
          area.unlockBuildings[3] = tile.building as UnlockBuilding;
        } else {
          area.unlockBuildings[3] = new UnlockBuilding(tile);
          AddBuilding(tile, area.unlockBuildings[3], true);
        }
      }
    }

    #region Map functions
    public override Area GetArea(int row, int col) {
      Dictionary<int, Area> rows = GetAreaRow(row);
      if (!rows.ContainsKey(col)) {
        return null;
      }

      return GetAreaRow(row)[col];
    }

    public override Area GetAreaId(int aid) {
      return idAreas[aid];
    }

    public override Area GetAreaByLevel(int level) {
      Area area;
      foreach (KeyValuePair<int, Area> iter in idAreas) {
        area = iter.Value;
        if (area.level == level) {
          return area;
        }
      }

      return null;
    }

    public void AddArea(AreaType type, int level, int row, int col) {
      Area area = GetArea(row, col);
      if (area != null) {
        if (!area.explored) {
          SetUnlockBuildings(area);
        }

        return;
      }

      area = new Area(type, level, new Coords(row, col));
      SetArea(area);

      SetUnlockBuildings(area);
    }

    public override Tile CreateTile(TileType type, Coords coords, TileResource manualResource = null) {
      Tile tile = base.CreateTile(type, coords, manualResource);
      tile.friendlinessLevel = UnityEngine.Random.Range(1, 6);
      return tile;
    }
    #endregion

    #region Helper functions
    TileType GetTileType(int row, int col) {
      return mapValues.RandomAreaTileType(seed, row, col);
    }

    protected Dictionary<int, Area> GetAreaRow(int row) {
      if (!areas.ContainsKey(row)) {
        areas[row] = new Dictionary<int, Area>();
      }

      return areas[row];
    }
    #endregion

    #region ISerializable
    public override void Deserialize(Dictionary<string, object> data) {
      int i, j, row, col;
      Tile tile;
      Dictionary<string, object> item, mdata;
      object value;
      List<object> avalue;
      Area area;

      if (data.TryGetValue(Fields.Areas, out value)) {
        avalue = value as List<object>;
        for (i = 0, j = avalue.Count; i < j; i++) {
          item = avalue[i] as Dictionary<string, object>;

          AreaType type = (AreaType)Convert.ToInt32(item[Fields.AreaType]);
          row = Convert.ToInt32(item[Fields.Row]);
          col = Convert.ToInt32(item[Fields.Col]);

          area = new Area(type, 0, new Coords(row, col));
          area.Deserialize(item);

          SetArea(area);
        }
      }

      base.Deserialize(data);

      if (data.TryGetValue(Fields.Areas, out value)) {
        avalue = value as List<object>;

        int areaLevel = unlockedAreas + 1;
        for (i = 0, j = avalue.Count; i < j; i++) {
          item = avalue[i] as Dictionary<string, object>;

          area = GetAreaId(Convert.ToInt32(item[Fields.Id]));

          if (!area.explored) {
            area.level = areaLevel;
            SetUnlockBuildings(area);
          }

          if (item.TryGetValue(Fields.Metropolis, out value)) {
            mdata = value as Dictionary<string, object>;

            tile = idTiles[Convert.ToInt32(mdata[Fields.TileId])];
            Metropolis metropolis = new Metropolis(tile);

            metropolis.Deserialize(mdata);

            area.AddMetropolis(metropolis);

            metropolis.LoadTask(false);
            AddBuilding(tile, metropolis, true);
            area.UpdateBoost();

            idBuildings[metropolis.id] = metropolis;
          }

          area.FriendlinessChanged();
        }
      }

      DeserializeFinalize(data);
    }

    public override Dictionary<string, object> Serialize() {
      Dictionary<string, object> data = base.Serialize();

      List<object> avalue = new List<object>();
      foreach (KeyValuePair<int, Area> iter in idAreas) {
        avalue.Add(iter.Value.Serialize());
      }

      data[Fields.Areas] = avalue;

      return data;
    }
    #endregion
  }
} // namespace meldenex.data.location
