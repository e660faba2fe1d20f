/*
 * Finds a route between two tiles using A* with six neighbour directions and a step cost of 1.
 * Every step after the start must land on a tile holding TrainTracks. FindPath seeds the open list
 * with the start node. It then repeatedly moves the lowest-F node to the closed list and expands
 * its neighbours, until the goal is closed or the open list empties. Nodes come from a static pool
 * in Node, and Clear returns the open and closed nodes to it after each search. The result runs
 * from start to end, or is null when no route exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using Random = UnityEngine.Random;

namespace meldenex.utils
{
    public class AStar
    {
        private List<Node> openList;
        /// <summary>
        /// Counts the entries in openList. Loops iterate by this counter, so it must stay in step
        /// with the list, which AddOpen and RemoveOpen keep.
        /// </summary>
        private int open;

        private List<Node> closedList;
        private int closed;

        private List<Node> neighboursList;
        /// <summary>
        /// Counts the entries in neighboursList and must match its length, because expansion
        /// indexes the list by this counter.
        /// </summary>
        private int neighboors;

        private Node start;
        private Node end;

        private Map map;

        public AStar(Map map)
        {
            this.map = map;
            openList = new List<Node>();
            closedList = new List<Node>();

            neighboursList = new List<Node>();
        }

        public List<Tile> FindPath(Tile startTile, Tile endTile)
        {
            neighboors = 0;

            start = Node.Get(startTile);
            end = Node.Get(endTile);

            AddOpen(start);

            // assume that a valid path exists until we learn otherwise
            bool needSearch = true;
            bool pathExists = true;

            while (needSearch && pathExists)
            {
                Node node = ExtractBestNodeFromOpenList();
                if (node == null)
                {
                    pathExists = false;
                    break;
                }

                // The node is closed before the goal test, so GetFinalPath can later find the goal
                // in the closed list.
                AddClosed(node);

                if (NodeIsGoal(node))
                {
                    needSearch = false;
                }
                else
                {
                    ClearNeigboors();
                    AddNeighboors(node);

                    Node neighbor;
                    Node existing;
                    // Walks backward because new tiles are removed from neighboursList inside the
                    // loop; going from the end keeps the indices still to visit valid.
                    for (int i = neighboors - 1; i >= 0; i--)
                    {
                        neighbor = neighboursList[i];

                        existing = FindInCloseList(neighbor);
                        if (existing != null) continue;

                        existing = FindInOpenList(neighbor);
                        // A tile not seen before joins the open list and leaves neighboursList, so
                        // the next ClearNeigboors does not discard it.
                        if (existing == null)
                        {
                            AddOpen(neighbor);
                            neighboursList.Remove(neighbor);
                            neighboors--;
                        }
                        else if (neighbor.G < existing.G)
                        {
                            // A cheaper route to an open tile takes over its cost and parent. For
                            // example, an open tile with G 5 reached now with G 3 gets G 3 and F
                            // equal to 3 plus H.
                            existing.G = neighbor.G;
                            existing.F = existing.G + existing.H;
                            existing.parent = node;
                        }
                    }
                }
            }

            if (pathExists)
            {
                return GetFinalPath();
            }
            else
            {
                Clear();
                return null;
            }
        }

        private void AddOpen(Node node)
        {
            // The Contains guard keeps duplicates out, so open counts distinct nodes.
            if (!openList.Contains(node))
            {
                openList.Add(node);
                open++;
            }
        }

        private void RemoveOpen(Node node)
        {
            if (openList.Contains(node))
            {
                openList.Remove(node);
                open--;
            }
        }

        private void AddClosed(Node node)
        {
            if (!closedList.Contains(node))
            {
                closedList.Add(node);
                closed++;
            }
        }

        private void RemoveClosed(Node node)
        {
            if (closedList.Contains(node))
            {
                closedList.Remove(node);
                closed--;
            }
        }

        /// <summary>
        /// Returns every open and closed node to the pool, then empties both lists and resets their
        /// counters for the next search.
        /// </summary>
        private void Clear()
        {
            int i;
            for (i = 0; i < open; i++)
            {
                Node.Store(openList[i]);
            }
            for (i = 0; i < closed; i++)
            {
                Node.Store(closedList[i]);
            }

            open = 0;
            openList.Clear();

            closed = 0;
            closedList.Clear();
        }

        private List<Tile> GetFinalPath()
        {
            List<Tile> finalPath = new List<Tile>();

            // Looks up the goal by coordinates, follows parent links back to the start (whose
            // parent is null), then reverses the list into start-to-end order.
            Node node = FindInCloseList(end);
            while (node != null)
            {
                finalPath.Add(node.tile);
                node = node.parent;
            }

            // Must come after the walk, because storing a node nulls its parent link.
            Clear();
            finalPath.Reverse();
            return finalPath;
        }

        private Node ExtractBestNodeFromOpenList()
        {
            // Linear scan for the lowest F, where ties keep the earliest node. An empty open list
            // returns null, which FindPath treats as no path.
            float bestF = float.MaxValue;
            Node nodef, bestNode = null;

            for (int i = 0; i < open; i++)
            {
                nodef = openList[i];
                if (nodef.F < bestF)
                {
                    bestF = nodef.F;
                    bestNode = nodef;
                }
            }

            if (bestNode != null)
            {
                RemoveOpen(bestNode);
            }
            return bestNode;
        }

        private bool NodeIsGoal(Node node)
        {
            // Compares coordinates because the node reached by expansion is a different instance
            // from end.
            return node.row == end.row && node.col == end.col;
        }

        private void ClearNeigboors()
        {
            neighboursList.Clear();
            neighboors = 0;
        }

        private void AddNeighboors(Node node)
        {
            // Direction values 0 to 5 are the six neighbours. Null tiles, the node's own tile and
            // tiles without TrainTracks are skipped.
            for (int d = 0; d < 6; d++)
            {
                Tile tileB = map.Neighboor(node.tile, (Direction)d);
                if (tileB != null && tileB != node.tile && tileB.hasBuilding && tileB.building is TrainTracks)
                {
                    Node nodeN = PrepareNewNodeFrom(node, tileB);
                    neighboursList.Add(nodeN);
                    neighboors++;
                }
            }
        }

        private Node PrepareNewNodeFrom(Node prevNode, Tile tileB)
        {
            Node node = Node.Get(tileB);
            // Every step costs 1, so G is the number of steps from the start.
            node.G = prevNode.G + 1;
            node.H = Heuristic(node);
            node.F = node.G + node.H;
            node.parent = prevNode;
            return node;
        }

        private float Heuristic(Node node)
        {
            int dx = end.col - node.col;
            int dy = end.row - node.row;
            // Hex distance from the column and row differences. For example, dx 3 and dy 1 give (3
            // + 1 + 2) / 2 = 3. The sum always equals an even number, so the integer division is
            // exact.
            return (Mathf.Abs(dx) + Mathf.Abs(dy) + Mathf.Abs(dx - dy)) / 2;
        }

        /// <summary>
        /// Matches by row and col rather than by reference, because neighbours arrive as fresh Node
        /// instances.
        /// </summary>
        private Node FindInCloseList(Node node)
        {
            Node nodeC;
            for (int c = 0; c < closed; c++)
            {
                nodeC = closedList[c];
                if (nodeC.row == node.row && nodeC.col == node.col)
                {
                    return nodeC;
                }
            }

            return null;
        }

        private Node FindInOpenList(Node node)
        {
            Node nodeO;
            for (int c = 0; c < open; c++)
            {
                nodeO = openList[c];
                if (nodeO.row == node.row && nodeO.col == node.col)
                {
                    return nodeO;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Search state for one tile: G is the steps from the start, H the estimated steps to the goal,
    /// F their sum, and parent the node it was reached from.
    /// </summary>
    internal class Node
    {
        public int row;
        public int col;

        public float G;
        public float H;
        public float F;

        public Node parent;

        public Tile tile;

        public Node()
        {
        }

        private void Setup(Tile tile)
        {
            if (tile == null)
            {
                Debug.Log("ERROR");
            }
            this.tile = tile;
            row = tile.coords.row;
            col = tile.coords.col;
            G = H = F = 0;
        }

        /// <summary>
        /// Shared by every AStar instance. Get takes the first pooled node and re-initialises it
        /// through Setup. Store clears tile and parent before pooling and ignores a node that is
        /// already pooled.
        /// </summary>
        private static List<Node> _pool = new List<Node>();

        public static Node Get(Tile tile)
        {
            Node node;
            if (_pool.Count > 0)
            {
                node = _pool[0];
                _pool.RemoveAt(0);
            }
            else
            {
                node = new Node();
            }
            node.Setup(tile);
            return node;
        }

        public static void Store(Node node)
        {
            node.parent = null;
            node.tile = null;
            if (!_pool.Contains(node))
            {
                _pool.Add(node);
            }
        }
    }
}
