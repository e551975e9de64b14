/*
 * Draws a minimap of the generated level as a grid of cloned cell images, one per room cell, each
 * starting fully transparent. OnDataGenerated builds the grid and shows the start room. Each
 * Entered room event then reveals the rooms behind the entered room's doors and slides the grid to
 * that room. exploredRooms records visited cells and decides whether a neighbour is drawn in the
 * hidden or the revealed colour. The level data arrays are indexed [y, x], row first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;

public class LevelMiniMap : AppBase, IReactToRoom, IRecieveLevelData
{
    [SerializeField] private GridLayoutGroup gridLayout;
    [SerializeField] private DrawGenerationDebugData dataTemplate;
    private DrawGenerationDebugData[,] data;
    private IntVector2 gridSize;
    private RoomData[,] roomData;
    /// <summary>
    /// Set only by FocusLocation, so a cell counts as explored once it has been focused.
    /// </summary>
    private bool[,] exploredRooms;
    private RectTransform gridRect;

    public void OnRoomLoaded(Room _room, System.Random _rnd)
    {

    }

    public void OnRoomEvent(E.RoomEvent _event, IntVector2 _gridPos)
    {

        // Reveal runs before focus. If the entered room has a door back to the room just left,
        // that room is already explored, so it is recoloured to the revealed colour while the
        // entered room tweens to white.
        if (_event == E.RoomEvent.Entered)
        {
            RevealNeighboringRooms(_gridPos);
            FocusLocation(_gridPos);
        }
    }

    public void OnDataGenerated(RoomData[,] _roomData, System.Random _rnd, string _seed, IntVector2 _startLocation)
    {
        gridSize = new IntVector2(_roomData.GetLength(1), _roomData.GetLength(0));
        exploredRooms = new bool[gridSize.y, gridSize.x];
        gridRect = gridLayout.GetComponent<RectTransform>();
        // The grid rect is sized to fit every cell exactly. For example, 20 by 20 cells on a 5 by
        // 3 level give 100 by 60.
        gridRect.sizeDelta = new Vector2(gridLayout.cellSize.x * gridSize.x, gridLayout.cellSize.y * gridSize.y);
        data = new DrawGenerationDebugData[gridSize.y, gridSize.x];
        gridLayout.constraintCount = gridSize.x;
        roomData = _roomData;

        for (int y = 0; y < gridSize.y; y++)
        {
            for (int x = 0; x < gridSize.x; x++)
            {
                // Cells are added row by row, left to right, so the child order follows the [y, x]
                // array order.
                data[y, x] = Instantiate(dataTemplate, gridLayout.transform);
                data[y, x].gameObject.SetActive(true);
                data[y, x].image.color = new Color(0, 0, 0, 0);

                // Only these special room types get an icon; other types keep the template's
                // sprite.
                switch (_roomData[y, x].roomType)
                {
                    case RoomType.Start:
                        data[y, x].image.sprite = Assets.sprite_MinimapIconStart;
                        break;
                    case RoomType.Treasure:
                        data[y, x].image.sprite = Assets.sprite_MinimapIconTreasure;
                        break;
                    case RoomType.Gauntlet:
                        data[y, x].image.sprite = Assets.sprite_MinimapIconGauntlet;
                        break;
                    case RoomType.Boss:
                        data[y, x].image.sprite = Assets.sprite_MinimapIconBoss;
                        break;
                    case RoomType.Shop:
                        data[y, x].image.sprite = Assets.sprite_MinimapIconShop;
                        break;
                    default:
                        break;
                }
            }
        }

        
        RevealNeighboringRooms(_startLocation);
        FocusLocation(_startLocation, true);
    }

    private void FocusLocation(IntVector2 _location, bool _instant = false)
    {

        Vector2 targetPos;
        // Offsets the grid by the cell's centre. With 20-unit cells, x = 2 gives 20 * -3 + 10 =
        // -50, and y = 1 gives 20 * 2 - 10 = 30.
        targetPos.x = gridLayout.cellSize.x * -(_location.x + 1) + gridLayout.cellSize.x * 0.5f;
        targetPos.y = gridLayout.cellSize.y * (_location.y + 1) - gridLayout.cellSize.y * 0.5f;
        // A zero duration makes the start focus jump without animating.
        gridRect.DOAnchorPos(targetPos, _instant ? 0 : 0.15f);

        data[_location.y, _location.x].image.DOColor(Color.white, 0.15f);
        exploredRooms[_location.y, _location.x] = true;
    }

    private bool IsValidLocation(IntVector2 _location, bool _checkIfEmpty)
    {
        // Locations off the grid are rejected. With _checkIfEmpty, Empty cells are rejected too.
        if (_location.x < gridSize.x && _location.x >= 0 && _location.y < gridSize.y && _location.y >= 0)
        {
            if (_checkIfEmpty)
            {
                if (roomData[_location.y, _location.x].roomType != RoomType.Empty)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    public void RevealNeighboringRooms(IntVector2 _location)
    {
        bool[] doorArray = roomData[_location.y, _location.x].doors;

        // Door markers are set only on the cell being revealed from, so a room shows its doors
        // once it has been entered or is the start.
        for (int i = 0; i < 4; i++)
        {
            data[_location.y, _location.x].doorImages[i].gameObject.SetActive(roomData[_location.y, _location.x].doors[i]);
        }

        // Door index i maps to a neighbour: 0 is x - 1, 1 is y - 1, 2 is x + 1 and 3 is y + 1.
        for (int i = 0; i < doorArray.Length; i++)
        {
            if (doorArray[i])
            {
                if(i == 0)
                {
                    DisplayRoom(_location + new IntVector2(-1, 0), false);
                }
                if (i == 1)
                {
                     DisplayRoom(_location + new IntVector2(0, -1), false);
                }
                if (i == 2)
                {
                    DisplayRoom(_location + new IntVector2(1, 0), false);
                }
                if (i == 3)
                {
                    DisplayRoom(_location + new IntVector2(0, 1), false);
                }
            }
        }
    }

    public void DisplayRoom(IntVector2 _loc, bool _fully)
    {
        // Neighbours that are off the grid or Empty stay transparent. A neighbour not yet entered
        // gets the hidden colour, and a visited one gets the revealed colour.
        if (IsValidLocation(_loc, true))
        {
            if (!exploredRooms[_loc.y, _loc.x])
            {
                data[_loc.y, _loc.x].image.color = Config.minimapHiddenColor;
            }
            else
            {
                data[_loc.y, _loc.x].image.color = Config.minimapRevealedColor;
            }
        }
    }
}
