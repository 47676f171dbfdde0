/*
 * Lays out a sizeX by sizeY board. Start fills a GridModel where each cell is Tower, Road or
 * Chest. Generate instantiates one cell prefab per position under a child named "grid". AddPrefabs
 * must run after Generate: it finds cells by their "(x,y)" names and places a road prefab or a
 * random tower prefab on each.
 */
using System.Collections.Generic;
using UnityEngine;

public class Grid : MonoBehaviour
{
    public int sizeX = 0;
    public int sizeY = 0;
    public GameObject cellPrefab;
    public GameObject roadPrefab;
    public List<GameObject> towerPrefabs;
    public GridModel gridModel;

    private GameObject grid;
    // Start is called before the first frame update
    void Start()
    {
        // The road rule here is repeated in Generate, so any path change has to be made in both
        // places. Otherwise the model and the scene disagree.
        gridModel = new GridModel();
        gridModel.sizeX = sizeX;
        gridModel.sizeY = sizeY;
        gridModel.layout = new GridModel.GridObject[sizeX, sizeY];
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                gridModel.layout[x, y] = GridModel.GridObject.Tower;
                // Border rows and the right column are road, as is the left column except y 1. Row
                // 2 is road for x below sizeX minus 2, along with (3,4), (4,4) and (4,3). With
                // sizeY above 2, (0,1) is the one left-column cell left as Tower.
                if (y == 0 || y == sizeY - 1 || x == sizeX - 1 || (x == 0 && y != 1) || (y == 2 && x < sizeX - 2) || (y == 4 && x > 2 && x < 5) || ((y == 3 && x == 4)))
                {
                    gridModel.layout[x, y] = GridModel.GridObject.Road;
                }
                // This runs after the road rule, so (2,4) becomes the chest even if the road rule
                // matched it.
                if (y == 4 && x == 2)
                {
                    gridModel.layout[x, y] = GridModel.GridObject.Chest;
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Generate()
    {
        // DestroyImmediate removes the previous board at once, so calling Generate again does not
        // leave two "grid" children.
        if (grid != null)
        {
            DestroyImmediate(grid);
        }

        grid = new GameObject("grid");
        grid.transform.parent = transform;

        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                GameObject cellObject = Instantiate(cellPrefab);
                
                // AddPrefabs looks each cell up by this exact "(x,y)" name, so the format must
                // match there.
                cellObject.name = "(" + x.ToString() + "," + y.ToString() + ")";
                
                cellObject.transform.parent = grid.transform;

                cellObject.transform.localPosition = new Vector3(x,  y, 0.0f);

                Cell cell = cellObject.GetComponent<Cell>();
                cell.x = x;
                cell.y = y;
                // Cells not matched here keep whatever type the cell prefab sets, and AddPrefabs
                // gives towers only to cells of type Free.
                if (y == 0 || y == sizeY - 1 || x == sizeX - 1 || (x == 0 && y != 1) || (y == 2 && x < sizeX - 2) || (y == 4 && x > 2 && x < 5) || ((y == 3 && x == 4)))
                {
                    cell.type = Cell.CellType.Road;
                }
                if (y == 4 && x == 2)
                {
                    cell.type = Cell.CellType.Chest;
                }
            }
        }
    }
    public void AddPrefabs()
    {
        for (int x = 0; x < sizeX; x++)
        {
            for (int y = 0; y < sizeY; y++)
            {
                Cell cell = grid.transform.Find("(" + x.ToString() + "," + y.ToString() + ")").GetComponent<Cell>();
                if (cell.type == Cell.CellType.Road)
                {
                    GameObject road = Instantiate(roadPrefab);
                    road.transform.parent = cell.gameObject.transform;
                    road.transform.localPosition = Vector3.zero;
                }
                if (cell.type == Cell.CellType.Free)
                {
                    // Random.Range with ints excludes the upper bound, so the index stays within
                    // towerPrefabs. The tower must have a child named "selector" for the next
                    // lines.
                    GameObject tower = Instantiate(towerPrefabs[Random.Range(0, towerPrefabs.Count)]);
                    cell._renderer = tower.GetComponent<SpriteRenderer>();
                    cell.selector = tower.transform.Find("selector").gameObject;
                    tower.transform.parent = cell.gameObject.transform;
                    tower.transform.localPosition = Vector3.zero;
                }
            }
        }
    }
}
