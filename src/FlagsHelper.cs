/*
 * Stores a 32-bit flag set in a struct: masks can be set, cleared, toggled or tested, the raw
 * value read or replaced, and the bits printed through Log.DebugOut. Being a value type, a copy
 * changes independently of the original.
 */
using System;

public struct FlagsHelper
{
  private uint m_flagsValue;

  public FlagsHelper(uint uStartingValue = 0)
  {
    m_flagsValue = uStartingValue;
  }

  // Flags
  public void ResetFlags()
  {
    m_flagsValue = 0;
  }
  public void SetFlag(uint uMask) { m_flagsValue |= uMask; } 
  public void SetFlag(uint uMask, bool bOn) 
  { 
    if (bOn) 
    {
      SetFlag(uMask); 
    }
    else 
    {
      ClearFlag(uMask);
    }
  }
  public void ClearFlag(uint uMask) { m_flagsValue &= ~uMask; } 
  public void ToggleFlag(uint uMask) { m_flagsValue ^= uMask; }
  /// <summary>
  /// True if any bit of the mask is set, not all of them: value 1 with mask 3 gives true.
  /// </summary>
  public bool IsFlagSet(uint uMask) { return ((m_flagsValue & uMask) != 0); }

  public uint GetValue() { return m_flagsValue; }
  public void SetValue(uint uValue) { m_flagsValue = uValue; }

  public void OutputFlagStatus(string strFlagsName)
  {
    string strOutput = strFlagsName + " - FlagStatus\n" + this.ToString();
    Log.DebugOut(strOutput);
  }

  public override string ToString()
  {
    uint uFlags = m_flagsValue;
    string strOutput = string.Empty;
    
    if (uFlags == 0)
    {
      strOutput = "No Flags Are Set\n";
    }
    else
    {
      // Stops after the highest set bit, so value 5 prints rows 0 to 2.
      for (uint i = 0; i < (sizeof(uint) * 8); ++i)
      {
        strOutput += string.Format("{0,2} - {1}\n", i, ((uFlags & 0x1) != 0) ? "1" : "0");
        uFlags >>= 1;

        if (uFlags == 0)
        {
          break;
        }
      }
    }

    return strOutput;
  }
};
