/*
 * Holds one user's id, display name, picture and furthest level for the player or a friend, filled
 * by login and by friend progress data. Every constructor sets FurthestProgress to -1, meaning no
 * progress is known, so a friend matches no level until progress data arrives.
 */
using UnityEngine;

public class OnlineUserProfile
{   
    private string m_id;
    private string m_name;
    private Texture m_picture;
    private int m_FurthestProgress;

    public OnlineUserProfile()
    {   m_id = string.Empty;
        m_name = string.Empty;
        m_picture = null;
        m_FurthestProgress = -1;
    }

    
	public OnlineUserProfile(string thisId, string thisName, Texture thisPicture)
    {
        m_id = thisId;
        m_name = thisName;
        m_picture = thisPicture;
        m_FurthestProgress = -1;
    }
	
	public OnlineUserProfile(string thisId, string thisName)
	{
		m_id = thisId;
		m_name = thisName;
		m_picture = null;
		m_FurthestProgress = -1;
	}


    public string id
    {
		get{ return m_id;}
		set{ m_id = value;}
    }
    
	public string name
    {
		get{ return m_name; }
		set{ m_name = value; }
    }
    public Texture picture
    {
		get{ return m_picture; }
		set{ m_picture = value; }
    }
    
    public int FurthestProgress
    {
        get { return m_FurthestProgress; }
        set { m_FurthestProgress = value; }
    }
}
