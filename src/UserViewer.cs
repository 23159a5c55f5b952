/*
 * Fills a selection panel entry with a user's picture, a text label and a rank. SetUser shows a
 * known user, fetching the picture through a callback and building the label from the prefix, name
 * or score according to m_LabelType. SetToUnknownUser fills the same widgets with local
 * placeholder content. Awake must run first, because it finds the child widgets and saves the
 * picture's starting texture as the fallback.
 */
using UnityEngine;

// Stick script on SelectionPanel
public class UserViewer : MonoBehaviour 
{
	public enum UserType {FacebookIcon, NoUser1, NoUser2, NoUser3, RealUser}
	public enum LabelType {None, Username, Score, UsernameScore}

	public LabelType m_LabelType = LabelType.Score;

	private UITexture m_picture;
	private UILabel m_label;
	private UILabel m_rank;

	private Texture m_defaultPicture = null;

	private void Awake( )
	{
		m_picture = gameObject.GetComponentInChildren<UITexture>( );
		
		// A child label named "rank", in any letter case, becomes m_rank. Every other label goes
		// to m_label, so with several such labels the last one found wins.
		UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if( label.name.ToLower() == "rank")
			{
				m_rank = label;
			}
			else
			{
				m_label = label;
			}
		}

		if(m_picture != null)
		{
			// The texture the prefab starts with is kept so that later calls can restore it when
			// no picture is available.
			m_defaultPicture = m_picture.mainTexture;
		}

		if(m_label != null)
		{
			m_label.text = string.Empty;
			
			if(m_LabelType == LabelType.None)
			{
				m_label.enabled = false;
			}
		}
	}
	
	void Start( )
	{
		
	}

	public void SetUser(string id, string labelPrefix = null, string labelOverride = null, int score = -1, int rank = -1)
	{
		// clear previous image
		if(m_picture != null && m_defaultPicture != null)
		{
			m_picture.mainTexture = m_defaultPicture;
		}

		// The callback reads this local copy, so setting it to null before the callback runs makes
		// the callback drop its result.
		UITexture picture = m_picture;
		OnlineAccountMan.instance.GetUserPicture( id, result =>
		{
			if(picture != null)
			{
				if(result == null)
				{
					picture.mainTexture = m_defaultPicture;
				}
				else
				{
					picture.mainTexture = result;
				}
			}
		});

		if( m_label )
		{
			if(m_LabelType == LabelType.None)
			{
				m_label.text = null;
				m_label.enabled = false;
			}
			else
			{
				m_label.enabled = true;
				
				// An override is shown as given, with no user lookup and no prefix.
				if(labelOverride != null)
				{
					// special insert
					m_label.text = labelOverride;
				}
				else
				{
					OnlineUserProfile user = OnlineAccountMan.instance.GetUser( id );
					if(user == null)
					{
						m_label.text = null;
						// This picture result is ignored.
						picture = null;		// hack
					}
					else
					{
						// A score below zero adds nothing; for example, prefix "Best: " with score
						// 120 gives "Best: 120" in Score mode.
						string text = labelPrefix != null ? labelPrefix : string.Empty;		// may be null
						
						switch(m_LabelType)
						{
						case LabelType.None:											// should have been caught earlier
							break;
							
						case LabelType.Score:
							if(score >= 0)
							{
								text += score.ToString( );
							}
							break;
							
						case LabelType.Username:
							text += user.name;
							break;
							
						case LabelType.UsernameScore:
							text += user.name;
							if(score >= 0)
							{
								text += " " + score.ToString( );
							}
							break;
						}
						
						m_label.text = text;
					}
				}
			}
		}
		
		if(m_rank != null)
		{
			// A rank of zero or less blanks the rank text.
			if(rank > 0)
			{
				m_rank.text = rank.ToString( );
			}
			else
			{
				m_rank.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// For all users who aren't friends / must be specific call
	/// </summary>
	public void SetToUnknownUser(UserType type)
	{
		// clear previous image
		Texture pic = null;
		string name = string.Empty;
		string number = string.Empty;
		
		// The default branch also covers NoUser1 and RealUser, so both show the first fake user
		// with number "1".
		switch(type)
		{
		case UserType.FacebookIcon:
			pic		= Resources.Load<Texture>("Facebook");
			name	= TextMan.Instance.GetText( "FEText.Connect");
			break;
			
		default:
			pic		= m_defaultPicture;
			name	= TextMan.Instance.GetText( "FEText.FakeUser1");
			number	= "1";
			break;
			
		case UserType.NoUser2:
			pic		= m_defaultPicture;
			name	= TextMan.Instance.GetText( "FEText.FakeUser2");
			number	= "2";
			break;
			
		case UserType.NoUser3:
			pic		= m_defaultPicture;
			name	= TextMan.Instance.GetText( "FEText.FakeUser3");
			number	= "3";
			break;
		}

		if(m_picture != null)
		{
			m_picture.mainTexture = pic;
		}

		if( m_label )
		{
			m_label.text = name;
		}
		
		if(m_rank != null)
		{
			m_rank.text = number;
		}
	}
}
