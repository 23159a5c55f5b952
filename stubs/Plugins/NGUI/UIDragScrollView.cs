// Stand-in for NGUI's UIDragScrollView: marks an object that drags its scroll view when dragged.
// The game's scripts only keep these objects to read their places; nothing here drags.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
