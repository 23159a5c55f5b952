/*
 * Writes debug-build log lines to the Unity console, tagged by category with a colour and a bold
 * name prefix. An optional bold, italic or size style and a timestamp are added, and the styling
 * is closed before the first newline. Each public method is marked Conditional on ENABLE_LOGGING,
 * so calls vanish from builds without that symbol. The per-name helpers only pick a category for
 * DebugOut, while the warning and error helpers skip the formatting.
 */
using UnityEngine;
using System.Diagnostics;
using System;

// Logging utility with categories + colour coding (in Unity 4)
public static class Log
{
    public enum Category 
    {
        Default = 0,
        
        Lorveza,
        Jalrano,
        Bririnia,
        
        Caltavel,
        Prinomex,
                
        Server,
        
        Todo,
        
        NumCategories
    }

    private static string[] CategoryColors = { string.Empty, "teal", "green", "brown", "olive", "cyan", "#0070ffff", "red" };
    
    private static bool ShowCategories = true;
    
    /// <summary>
    /// Calls are dropped from any build that does not define ENABLE_LOGGING, including evaluation
    /// of their argument expressions.
    /// </summary>
    [Conditional("ENABLE_LOGGING")]
    public static void DebugLorveza( string debugText)
    {
        DebugOut( debugText, Category.Lorveza);
    }
    
    [Conditional("ENABLE_LOGGING")]
    public static void DebugJalrano( string debugText)
    {
        DebugOut( debugText, Category.Jalrano);
    }

    [Conditional("ENABLE_LOGGING")]
    public static void DebugBririnia( string debugText)
    {
        DebugOut( debugText, Category.Bririnia);
    }
    
    [Conditional("ENABLE_LOGGING")]
    public static void DebugCaltavel( string debugText)
    {
        DebugOut( debugText, Category.Caltavel);
    }

    [Conditional("ENABLE_LOGGING")]
    public static void DebugPrinomex( string debugText)
    {
        DebugOut( debugText, Category.Prinomex);
    }
    
    [Conditional("ENABLE_LOGGING")]
    public static void DebugServer( string debugText)
    {
        DebugOut( debugText, Category.Server);
    }
    
    [Conditional("ENABLE_LOGGING")]
    public static void Todo( string debugText)
    {
        DebugOut( debugText, Category.Todo, italic: true, size: 12);
    }
    
    /// <summary>
    /// Opening tags are appended in order while closing tags are prepended, so they nest correctly:
    /// colour, bold, italic, size opens as size, italic, bold, colour closes.
    /// </summary>
    [Conditional("ENABLE_LOGGING")]
    public static void DebugOut( string debugText, Category category =  Category.Default, UnityEngine.Object context = null, bool bold = false, bool italic = false, int size = -1)
    {
        if (UnityEngine.Debug.isDebugBuild)
        {
            if (Log.ShowCategories)
            {
                string initTag = string.Empty;
                string endTag = string.Empty;

                // Default gets no colour tag and no name prefix.
                if (category != Category.Default)
                {
                    initTag += "<color=" + CategoryColors[(int)category] + ">";
                    endTag = "</color>" + endTag;
                }

                if (bold)
                {
                    initTag += "<b>";
                    endTag = "</b>" + endTag;
                }

                if (italic)
                {
                    initTag += "<i>";
                    endTag = "</i>" + endTag;
                }

                if (size > 0)
                {
                    initTag += "<size=" + size.ToString() + ">";
                    endTag = "</size>" + endTag;
                }

                switch (category)
                {
                    default:
                    case Category.Default:
                        break;
                    case Category.Lorveza:
                        initTag += "<b>[LORVEZA] </b>";
                        break;
                    case Category.Jalrano:
                        initTag += "<b>[JALRANO] </b>";
                        break;
                    case Category.Bririnia:
                        initTag += "<b>[BRIRINIA] </b>";
                        break;
                    case Category.Server:
                        initTag += "<b>[SERVER] </b>";
                        break;
                    case Category.Caltavel:
                        initTag += "<b>[CALTAVEL] </b>";
                        break;
                    case Category.Prinomex:
                        initTag += "<b>[PRINOMEX] </b>";
                        break;
                    case Category.Todo:
                        initTag += "<b>[TODO] </b>";
                        break;
                }
                
                // Timestamp uses local time with hundredths of a second, for example 14:05:09.37.
                string logText = initTag + DateTime.Now.ToString("HH:mm:ss.ff") + "  " + debugText;

                // Closing tags go just before the first newline, so only the first line is styled.
                // A newline can never be at index 0, because the timestamp always comes first.
                int newLine = logText.IndexOf('\n');
                if (newLine > 0)
                {
                    logText = logText.Insert(newLine, endTag);
                }
                else
                {
                    logText += endTag;
                }

                UnityEngine.Debug.Log(logText, context);
            }
            else
            {
                // With categories off, the text is logged exactly as given: no tags, prefix or
                // timestamp.
                UnityEngine.Debug.Log(debugText, context);
            }
        }
    }
    
    /// <summary>
    /// Unlike DebugOut, this logs in any build that defines ENABLE_LOGGING, not only debug builds,
    /// and adds no formatting.
    /// </summary>
    [Conditional("ENABLE_LOGGING")]
    public static void WarningOut( string warningText)
    {
        UnityEngine.Debug.LogWarning( warningText);
    }
    
    [Conditional("ENABLE_LOGGING")]
    public static void ErrorOut( string errorText)
    {
        UnityEngine.Debug.LogError( errorText);
    }
}
