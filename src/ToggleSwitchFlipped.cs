/*
 * Its body matches ToggleSwitch. It forces the one-shot type before base setup, and when the
 * colour changes it shows the single button mesh for m_switchColor and tints the lights' particle
 * systems to match.
 */
using UnityEngine;

[AddComponentMenu("Flockers/In-game/ToggleSwitchFlipped")]
public class ToggleSwitchFlipped : BaseSwitch 
{
	//---------------------------------------------------------------
	// Start
	//
	public override void Start()
	{
		// Assigned before base.Start so the base setup already sees the one-shot type.
		m_type = SwitchType.OneShot;
		
		base.Start();
	}
	
	//---------------------------------------------------------------
	// OnChangeSwitchType
	//	
	protected override void OnChangeSwitchType()
	{
		// The method needs four meshes in the order red, green, yellow, blue; with fewer, neither
		// the meshes nor the lights change.
		if( m_ButtonMeshes.Length < 4 )
		{
			return;
		}
		
		// Deactive all meshes
		foreach( GameObject mesh in m_ButtonMeshes )
		{
			if( mesh != null )
			{
				mesh.SetActive( false );
			}
		}
		
		// Set active mesh
		switch( m_switchColor )
		{
		case switchColor.Red:
			m_Mesh = m_ButtonMeshes[0];
			break;
		case switchColor.Green:
			m_Mesh = m_ButtonMeshes[1];
			break;
		case switchColor.Yellow:
			m_Mesh = m_ButtonMeshes[2];
			break;
		case switchColor.Blue:
			m_Mesh = m_ButtonMeshes[3];
			break;
		// An unlisted colour leaves m_Mesh unchanged, so the previously chosen mesh is shown
		// again.
		default:
			break;
		}
		
		if( m_Mesh != null )
		{
			m_Mesh.SetActive( true );
		}
		
		// Change colour of lights
		foreach( GameObject light in m_Lights )
		{
			// Null entries are skipped, and so are lights without a ParticleSystem.
			if( light == null )
				continue;
			
			// Change particle system colour
			var partSys = light.GetComponent<ParticleSystem>();
			
			if( partSys != null )
			{
				switch( m_switchColor )
				{
				case switchColor.Red:
					partSys.startColor = Color.red;
					break;
				case switchColor.Green:
					partSys.startColor = Color.green;
					break;
				case switchColor.Yellow:
					partSys.startColor = Color.yellow;
					break;
				case switchColor.Blue:
					partSys.startColor = Color.blue;
					break;
				default:
					break;
				}
			}
		}
	}
}
