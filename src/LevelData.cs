/*
 * Holds one level's settings: stage index, file name root, palette, and colouring mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelData
{
    public int stageIndex;
    public string filenameRoot;
    public List<Color> palette;
    public int numColors;
    public string levelname;
    public bool colouringMode;
}
