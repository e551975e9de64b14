/*
 * Draws a generated floor layout as a UI grid of tiles for debugging. When level data arrives,
 * FillGrid destroys the previous tiles and creates one template copy per room cell, labeled with
 * its coordinates. UpdateGrid then relabels occupied cells with their room type, shows door images
 * to match each room's door flags and colors tiles by type. FillGrid sets the data array and
 * gridSize that UpdateGrid and both tile setters rely on, so it must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class DrawGenerationDebug : MonoBehaviour, IRecieveLevelData {
    [SerializeField]
    private GridLayoutGroup gridLayout;
    [SerializeField]
    private DrawGenerationDebugData dataTemplate;

    private DrawGenerationDebugData[,] data;
    private IntVector2 gridSize;

    /// <summary>
    /// Draws each generated floor: the grid at its size, then the rooms.
    /// </summary>
    public void OnDataGenerated(RoomData[,] _roomData, System.Random _rnd, string _seed, IntVector2 _startLocation) {
        // Room arrays are indexed [row, column], so dimension 1 gives the width and dimension 0
        // the height: a 3 by 5 array yields a grid 5 wide and 3 tall.
        FillGrid(new IntVector2(_roomData.GetLength(1), _roomData.GetLength(0)));
        UpdateGrid(_roomData);
    }

    public void FillGrid(IntVector2 _gridSize) {
        //delete all children
        if (gridLayout.transform.childCount > 0) {
            // The search also returns nested RectTransforms such as labels and door images, so
            // every descendant is destroyed, not just direct children.
            RectTransform[] cs = gridLayout.GetComponentsInChildren<RectTransform>();
            for (int i = 0; i < cs.Length; i++) {
                if (cs[i].gameObject != gameObject) {
                    Destroy(cs[i].gameObject);
                }
            }
        }
        //make new data
        data = new DrawGenerationDebugData[_gridSize.y, _gridSize.x];

        //prepare grid layout to accepts a gridSize.x amt of children along first dimension
        gridLayout.constraintCount = _gridSize.x;
        // UpdateGrid loops over this stored size, so the room array passed to it must be at least
        // this large.
        gridSize = _gridSize;

        //draw the grid
        for (int i = 0; i < _gridSize.y; i++) {
            for (int j = 0; j < _gridSize.x; j++) {
                // Each copy is parented under the layout, which positions it, and is activated
                // explicitly so it shows even if the template object is inactive.
                data[i, j] = Instantiate(dataTemplate, gridLayout.transform);
                data[i, j].gameObject.SetActive(true);
                data[i, j].text.text = string.Format("x:{0} y:{1}", j, i);
            }
        }
    }

    public void UpdateGrid(RoomData[,] roomData) {
        for (int i = 0; i < gridSize.y; i++) {
            for (int j = 0; j < gridSize.x; j++) {
                //if the tile is occupied
                if (roomData[i, j].roomType != RoomType.Empty) {
                    data[i, j].text.text = roomData[i, j].roomType.ToString();
                } 
                //check what doors are enabled in case spawning interrupted
                for(int k = 0; k < 4; k++) {
                    // Door flags are read at indices 0 to 3, so each room's doors array and each
                    // tile's doorImages need at least four entries.
                    data[i, j].doorImages[k].gameObject.SetActive(roomData[i, j].doors[k]);
                }
                switch (roomData[i, j].roomType) {
                    case RoomType.Empty:
                        data[i, j].image.color = Color.white;
                        break;
                    case RoomType.Start:
                        data[i, j].image.color = Color.green;
                        break;
                    case RoomType.Battle:
                        data[i, j].image.color = Color.red;
                        break;
                    case RoomType.Treasure:
                        data[i, j].image.color = Color.yellow;
                        break;
                    case RoomType.Boss:
                        data[i, j].image.color = Color.grey;
                        break;
                    case RoomType.Gauntlet:
                        data[i, j].image.color = Color.cyan;
                        break;
                    case RoomType.Secret:
                        data[i, j].image.color = Color.magenta;
                        break;
                    case RoomType.Shop:
                        data[i, j].image.color = Color.blue;
                        break;
                    // A room type with no case keeps the color the tile already had.
                    default:
                        break;
                }
            }
        }
    }

    public void ColorGridTile(Color _color, IntVector2 _location) {
        // Locations are given as x, y but the array is indexed [y, x], matching FillGrid.
        data[_location.y, _location.x].image.color = _color;
    }

    public void NameGridTile(string _text, IntVector2 _location) {
        data[_location.y, _location.x].text.text = _text;
    }
}
