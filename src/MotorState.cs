using UnityEngine;

/// <summary>
/// Moves its object between named states, each a position it travels to at m_Speed, as switches
/// trigger them (ITriggerable): the state named by the switch's on or off event becomes the target.
/// Pause holds the object where it is, keeping its target, and Resume or a new state carries on. A moving
/// platform has a kinematic rigidbody and is moved by its velocity, so sheep standing on it move
/// with it; an object without a rigidbody is moved by its transform.
/// </summary>
public class MotorState : MonoBehaviour, ITriggerable
{
	[System.Serializable]
	public class NamedState
	{
		[Tooltip("The state name a switch gives to move here")]
		public string m_Name;
		[Tooltip("World position the object moves to")]
		public Vector3 m_Position;
	}

	[Tooltip("The states this object moves between")]
	public NamedState[] m_States;
	[Tooltip("Units per second")]
	public float m_Speed = 2.0f;

	private NamedState m_Target = null;
	private bool m_Paused = false;

	void FixedUpdate()
	{
		if (m_Target == null || m_Paused)
		{
			return;
		}

		Vector3 toTarget = m_Target.m_Position - transform.position;
		float distance = toTarget.magnitude;
		if (distance <= 0.0001f)
		{
			Log.DebugOut("MotorState::FixedUpdate - " + name + " reached " + m_Target.m_Name);
			m_Target = null;
			SetVelocity(Vector3.zero);
			return;
		}

		// The last step is shortened so that it ends on the position.
		float speed = Mathf.Min(m_Speed, distance / Time.deltaTime);
		SetVelocity(toTarget * (speed / distance));
	}

	public void TriggeredEnter(string stateName, Collider2D theCollider)
	{
		MoveTo(stateName, theCollider);
	}

	public void TriggeredExit(string stateName, Collider2D theCollider)
	{
		MoveTo(stateName, theCollider);
	}

	public void Pause(Collider2D theCollider)
	{
		Log.DebugOut("MotorState::Pause - " + name);
		m_Paused = true;
		SetVelocity(Vector3.zero);
	}

	public void Resume(Collider2D theCollider)
	{
		Log.DebugOut("MotorState::Resume - " + name);
		m_Paused = false;
	}

	private void MoveTo(string stateName, Collider2D theCollider)
	{
		NamedState state = System.Array.Find(m_States, s => s.m_Name == stateName);
		if (state == null)
		{
			Log.ErrorOut("MotorState::MoveTo - " + name + " has no state " + stateName);
			return;
		}

		// The collider is null when a switch starts on.
		Log.DebugOut("MotorState::MoveTo - " + name + " to " + stateName + (theCollider != null ? ", switched by " + theCollider.name : ""));
		m_Target = state;
		m_Paused = false;
	}

	private void SetVelocity(Vector3 velocity)
	{
		if (rigidbody2D != null)
		{
			rigidbody2D.velocity = velocity;
		}
		else
		{
			transform.position += velocity * Time.deltaTime;
		}
	}
}
