// Stand-in for NGUI's UIGrid: lays its active children out in cells, in hierarchy order, from its
// own origin rightwards, starting a new line after maxPerLine cells (0: one line).
// It does so on Start and on Reposition.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    private void Start()
    {
        Reposition();
    }

    public void Reposition()
    {
        int index = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
                continue;
            int along = maxPerLine > 0 ? index % maxPerLine : index;
            int across = maxPerLine > 0 ? index / maxPerLine : 0;
            int column = arrangement == Arrangement.Horizontal ? along : across;
            int row = arrangement == Arrangement.Horizontal ? across : along;
            child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, child.localPosition.z);
            index++;
        }
    }
}
