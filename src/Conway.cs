using VBXSE;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft;
using Microsoft.Xna;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace CellularWarfare
{
    // Rules of Cellular Warfare
    // 
    // 1. Each cell with one or no neighbors dies, as if by loneliness.
    // 
    // 2. Each cell with four or more neighbors dies, as if by overcrowding.
    // 
    // 3. Each cell with two or three neighbors survives.
    // 
    // 4. Each cell with three neighbors becomes populated.

    public static class Conway
    {
        /// <summary>
        /// Work out every cell's next state from the unchanged grid before applying any of them.
        /// Changing cells during the scan would alter the neighbour counts of cells scanned later.
        /// The grid is changed in place, and the same array passed in is returned.
        /// </summary>
        public static Cell[,] SimulateIteration(Cell[,] cells)
        {
            // determine the new 'state of life' for each cell
            CellLifeState[,] nextState = CalculateCellLifeStates(cells);

            // (for each row...)
            for (int y = 0; y < Main.map.height; y++)
            {
                // (for each column in this row...)
                for (int x = 0; x < Main.map.width; x++)
                {
                    // check what will be the next life state of the cell and act accordingly
                    Cell itsCell = cells[x, y];

                    if (itsCell.cellType == CellType.Normal)
                    {
                        if (itsCell.isAlive)
                        {
                            // A living cell acts only on Death. Survival leaves it untouched.
                            if (nextState[x, y] == CellLifeState.Death)
                            {
                                Main.KillCell(x, y, true);
                            }
                        }
                        else
                        {
                            if (nextState[x, y] == CellLifeState.Birth)
                            {
                                Main.BirthCell(x, y);
                            }
                            else if (itsCell.recentlyDied)
                            {
                                SpriteEngine.EraseGObject(itsCell.sprite);
                                itsCell.recentlyDied = false;
                            }
                        }
                    }
                    else
                    {
                        // Only enemy cells are handled. Other non-normal types are left unchanged.
                        switch (itsCell.cellType)
                        {
                            case CellType.Enemy:
                                // An enemy gets Birth when it has exactly three living normal
                                // neighbours. It never gets Death, because the living branch of
                                // the state calculation needs a Normal cell.
                                if (nextState[x, y] == CellLifeState.Birth)
                                {
                                    itsCell.isAlive = false;
                                    SpriteEngine.EraseGObject(itsCell.sprite); // erase it so we can add a sprite with a new size as necessary
                                    itsCell.sprite = Main.CreateCellSprite(x, y, "cell_kill");
                                    // Setting recentlyDied means the kill sprite is erased on the
                                    // next step, unless the cell is born then.
                                    itsCell.recentlyDied = true;

                                    // Enemies become normal cells once killed
                                    itsCell.cellType = CellType.Normal;

                                    Audio.PlaySound("kill");
                                }
                                break;
                        }
                    }
                }
            }

            // reset the death timer since we've updated all of our cells
            Main.deathTimer_current = 0.0f;

            return cells;
        }

        /// <summary>
        /// Counts only living Normal neighbours, so enemies never count towards births or deaths.
        /// Edges do not wrap: a corner cell has at most 3 neighbours and an edge cell at most 5.
        /// </summary>
        public static CellLifeState[,] CalculateCellLifeStates(Cell[,] cells)
        {
            // declaring variables for the loop
            CellLifeState[,] result = new CellLifeState[Main.map.width, Main.map.height];

            // (for each row...)
            for (int y = 0; y < Main.map.height; y++)
            {
                // (for each column in this row...)
                for (int x = 0; x < Main.map.width; x++)
                {
                    // get the current cell
                    Cell currentCell = cells[x, y];

                    // we'll need the number of living neighbors later
                    int neighbors = 0;

                    // check all of the cell's 8 neighbors
                    // (offsets -1, 0 and 1 in both directions, relative to the cell)

                    // (for each row of neighbors...)
                    for (int cellY = -1; cellY < 2; cellY++)
                    {
                        // (for each column of neighbors in this row...)
                        for (int cellX = -1; cellX < 2; cellX++)
                        {
                            // find neighbor in that row and column
                            int neighborX = x + cellX;
                            int neighborY = y + cellY;

                            // in case there is no neighbor in the current row - column combination,
                            // or is the combination is for the cell itself... skip this iteration
                            if (neighborX <= -1 || neighborX >= Main.map.width)
                            {
                                continue;
                            }
                            if (neighborY <= -1 || neighborY >= Main.map.height)
                            {
                                continue;
                            }
                            // Skip the cell itself so that it is not counted as its own neighbour.
                            if ((cellX == 0) && (cellY == 0))
                            {
                                continue;
                            }

                            // finally, retrieve that neighbor
                            Cell neighbor = cells[neighborX, neighborY];

                            // if this cell exists, make sure it's alive, before tallying it up
                            if (neighbor.cellType == CellType.Normal)
                            {
                                if (neighbor.isAlive)
                                {
                                    neighbors++;
                                }
                            }
                        }
                    }

                    // OK! All of the cell's neighbors (in this loop iteration) have been checked.
                    // Now we can use the information collected to determine what the life state of the cell should be next

                    // set the default to going to the next iteration dead (remaining dead)
                    CellLifeState finalState = CellLifeState.RemainDead;
                    
                    // calculate the result depending on whether the cell is dead or alive
                    if (currentCell.isAlive && currentCell.cellType == CellType.Normal)
                    {
                        // if the cell is alive (Rules 1, 2, and 3)
                        if (neighbors < 2)
                        {
                            // death due to loneliness
                            finalState = CellLifeState.Death;
                        }
                        else
                        {
                            // Only a count of 2 or 3 reaches Survival.
                            if (neighbors > 3)
                            {
                                // death due to overcrowding
                                finalState = CellLifeState.Death;
                            }
                            else
                            {
                                // cell survives
                                finalState = CellLifeState.Survival;
                            }
                        }
                    }
                    else
                    {
                        // if the cell is dead and has three neighbors, then it with become populated (Rule 4)
                        if (neighbors == 3)
                        {
                            // This branch covers dead normal cells and every non-normal cell,
                            // alive or not. With 3 neighbours, a living cell gets Survival while a
                            // dead one gets Birth.
                            finalState = CellLifeState.Birth;
                        }
                    }

                    // store the final state and continue the loop
                    result[x, y] = finalState;
                }
            }

            // we'll return our results now
            return result;
        }
    }
}
