namespace SaveDataTypes
{
	/// <summary>
	/// One value of the save data, kept as the type it was set with: GetInt only reads a value
	/// set as an int, GetString only one set as a string.
	/// </summary>
	public struct SaveValue
	{
		public bool		m_IsString;
		public int		m_IntValue;
		public string	m_StringValue;

		public SaveValue(int value)
		{
			m_IsString = false;
			m_IntValue = value;
			m_StringValue = null;
		}

		public SaveValue(string value)
		{
			m_IsString = true;
			m_IntValue = 0;
			m_StringValue = value;
		}
	}
}
