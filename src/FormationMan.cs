using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the formations that the player drops into the level for sheep to stand in.
/// 
/// Each formation type has a template prefab, listed in FormationType order: a Formation whose
/// children are its blocks, in the order sheep fill them (lowest first). The player aims with a
/// cursor made from the template, which shows where the blocks would drop and whether the spot is
/// flat open ground. Dropping it makes a game formation: one slot per block, each a copy of the
/// Single prefab, falling from the block's place. A walking sheep that meets the first free slot
/// of a game formation stops in it, halted and pinned to whatever the slot rests on, and the slot
/// leaves play; the slots that rested on it now rest on that sheep.
/// 
/// Slots of one game formation share its Type and InstanceIndex, FormationIndex is the block, and
/// SingleIndex the slot's place in the pool. At most m_MaxGameFormations of each type are in play
/// at once. One per level scene.
/// </summary>
public class FormationMan : MonoBehaviour
{
	[Tooltip("One template per FormationType, in the same order as the enum. Single is also the slot of every game formation")]
	public GameObject[] m_FormationPrefabs = new GameObject[(int)FormationType.Max];
	[Tooltip("How many game formations of each type can be in play at once")]
	public int m_MaxGameFormations = 3;

	private static FormationMan m_Instance = null;
	public static FormationMan Instance { get { return m_Instance; } }

	private Formation[] m_Cursors = new Formation[(int)FormationType.Max];
	private Formation m_ActiveCursor = null;
	private List<Formation> m_Slots = new List<Formation>();

	void Awake()
	{
		m_Instance = this;
	}

	void Start()
	{
		// One cursor per type, kept out of play until the player aims with it.
		for (int i = 0; i < m_Cursors.Length && i < m_FormationPrefabs.Length; i++)
		{
			if (m_FormationPrefabs[i] == null)
			{
				continue;
			}
			GameObject cursorObject = Instantiate(m_FormationPrefabs[i]) as GameObject;
			Formation cursor = cursorObject != null ? cursorObject.GetComponent<Formation>() : null;
			if (cursor == null)
			{
				Log.ErrorOut("FormationMan::Start - template " + (FormationType)i + " has no Formation");
				continue;
			}
			cursorObject.name = "Cursor" + (FormationType)i;
			cursorObject.transform.parent = transform;
			cursor.Type = (FormationType)i;
			cursor.IsTemplate = true;
			cursor.SetIsCursor();
			cursor.RemoveFromPlay();
			m_Cursors[i] = cursor;
		}
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	// True while fewer than m_MaxGameFormations of this type are in play.
	public bool IsGameFormationAvailable(FormationType type)
	{
		return GetFreeInstanceIndex(type) >= 0;
	}

	// True for a slot in play that no other slot of its game formation comes before.
	public bool IsGameFormationFirstAvailable(Formation formation)
	{
		if (formation == null || formation.IsTemplate || !formation.IsInPlay)
		{
			return false;
		}
		foreach (Formation slot in m_Slots)
		{
			if (IsSameGameFormation(slot, formation) && slot.FormationIndex < formation.FormationIndex)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The sheep takes the slot if it is the first free one and has landed. parentGO is what the
	/// slot rests on and relativePoint the slot's place on it: local to its rigidbody if it has
	/// one, else in the world, as the sheep pins itself.
	/// </summary>
	public bool OccupyGameFormation(Formation formation, GameObject sheep, ref GameObject parentGO, ref Vector2 relativePoint)
	{
		if (!IsGameFormationFirstAvailable(formation) || formation.GetState() != Formation.State.Landed)
		{
			return false;
		}
		GameObject objectBelow = formation.ObjectBelow;
		if (objectBelow == null || !objectBelow.activeSelf)
		{
			return false;
		}

		Vector3 slotPosition = formation.GetPosition();
		parentGO = objectBelow;
		relativePoint = objectBelow.rigidbody2D ? objectBelow.rigidbody2D.GetPoint(slotPosition) : (Vector2)slotPosition;

		// The slots standing on this one (on its object or one of its blocks) now stand on the
		// sheep that fills it.
		foreach (Formation slot in m_Slots)
		{
			if (slot.IsInPlay && slot != formation && slot.ObjectBelow != null && slot.ObjectBelow.GetComponentInParent<Formation>() == formation)
			{
				slot.FixObjectBelow(sheep);
			}
		}
		formation.RemoveFromPlay();

		Log.DebugOut("FormationMan::OccupyGameFormation - " + formation.Type + " " + formation.InstanceIndex + " block " + formation.FormationIndex);
		return true;
	}

	// Takes the formation's whole game formation out of play; a cursor is just put away.
	public void RemoveGameFormation(Formation formation)
	{
		if (formation == null)
		{
			return;
		}
		if (formation.IsTemplate)
		{
			formation.RemoveFromPlay();
			return;
		}

		Log.DebugOut("FormationMan::RemoveGameFormation - " + formation.Type + " " + formation.InstanceIndex);
		foreach (Formation slot in m_Slots)
		{
			if (slot != formation && IsSameGameFormation(slot, formation))
			{
				slot.RemoveFromPlay();
			}
		}
		formation.RemoveFromPlay();
	}

	// Shows the type's cursor pinned at the position, or moves it there, flipped or not.
	public void ShowCursor(FormationType type, Vector3 position, bool flipped)
	{
		Formation cursor = (type > FormationType.None && type < FormationType.Max) ? m_Cursors[(int)type] : null;
		if (cursor != m_ActiveCursor)
		{
			HideCursor();
			if (cursor == null)
			{
				return;
			}
			m_ActiveCursor = cursor;
			m_ActiveCursor.Spawn(position, false);
		}
		m_ActiveCursor.PinToPosition(position);
		if (flipped != m_ActiveCursor.transform.localScale.x < 0.0f)
		{
			m_ActiveCursor.Flip();
		}
	}

	public void HideCursor()
	{
		if (m_ActiveCursor != null)
		{
			m_ActiveCursor.RemoveFromPlay();
			m_ActiveCursor = null;
		}
	}

	/// <summary>
	/// Drops a game formation where the cursor is, if the spot is good and one of its type is
	/// available, and puts the cursor away. Each slot falls from its block's place.
	/// </summary>
	public bool DropCursor()
	{
		Formation cursor = m_ActiveCursor;
		HideCursor();
		if (cursor == null || !cursor.IsCursorPositionValid)
		{
			return false;
		}
		int instanceIndex = GetFreeInstanceIndex(cursor.Type);
		if (instanceIndex < 0)
		{
			return false;
		}

		bool flipped = cursor.transform.localScale.x < 0.0f;
		for (int block = 0; block < cursor.transform.childCount; block++)
		{
			Formation slot = GetFreeSlot();
			if (slot == null)
			{
				return false;
			}
			slot.Type = cursor.Type;
			slot.InstanceIndex = instanceIndex;
			slot.FormationIndex = block;
			slot.IsTemplate = false;
			slot.Spawn(cursor.transform.GetChild(block).position, flipped);
		}

		Log.DebugOut("FormationMan::DropCursor - " + cursor.Type + " " + instanceIndex + " at " + cursor.GetPosition());
		return true;
	}

	// Marks the slots inside the release marquee while it is dragged, and clears the marks after.
	public void HighlightReleaseMarquee(bool marqueeActive)
	{
		foreach (Formation slot in m_Slots)
		{
			if (slot.IsInPlay)
			{
				slot.SetFormationWithinReleaseMarquee(marqueeActive && slot.IsWithinMarqueeArea());
			}
		}
	}

	// Takes the game formations with a slot inside the release marquee out of play.
	public bool RemoveGameFormationsWithinReleaseMarquee()
	{
		List<Formation> released = new List<Formation>();
		foreach (Formation slot in m_Slots)
		{
			if (slot.IsInPlay && slot.IsWithinMarqueeArea())
			{
				released.Add(slot);
			}
		}
		foreach (Formation slot in released)
		{
			RemoveGameFormation(slot);
		}
		return released.Count > 0;
	}

	private bool IsSameGameFormation(Formation slot, Formation other)
	{
		return slot.IsInPlay && slot.Type == other.Type && slot.InstanceIndex == other.InstanceIndex;
	}

	private int GetFreeInstanceIndex(FormationType type)
	{
		for (int instanceIndex = 0; instanceIndex < m_MaxGameFormations; instanceIndex++)
		{
			bool inUse = false;
			foreach (Formation slot in m_Slots)
			{
				if (slot.IsInPlay && slot.Type == type && slot.InstanceIndex == instanceIndex)
				{
					inUse = true;
					break;
				}
			}
			if (!inUse)
			{
				return instanceIndex;
			}
		}
		return -1;
	}

	// A slot out of play from the pool, or a new copy of the Single prefab.
	private Formation GetFreeSlot()
	{
		foreach (Formation slot in m_Slots)
		{
			if (!slot.IsInPlay)
			{
				return slot;
			}
		}

		GameObject prefab = m_FormationPrefabs.Length > (int)FormationType.Single ? m_FormationPrefabs[(int)FormationType.Single] : null;
		GameObject slotObject = prefab != null ? Instantiate(prefab) as GameObject : null;
		Formation newSlot = slotObject != null ? slotObject.GetComponent<Formation>() : null;
		if (newSlot == null)
		{
			Log.ErrorOut("FormationMan::GetFreeSlot - no Single prefab to make slots from");
			return null;
		}
		newSlot.SingleIndex = m_Slots.Count;
		slotObject.name = "Slot" + newSlot.SingleIndex;
		slotObject.transform.parent = transform;
		m_Slots.Add(newSlot);
		return newSlot;
	}
}
