/*
 * Extension methods on JSONNode that read one named child and convert it to int, float, string,
 * bool, DateTime or an array of nodes. They rely on the conversions JSONNode provides for its
 * children. The DateTime reader adds its own handling for empty and zero values.
 */
using SimpleJSON;
using System;

namespace SimpleJSONExtensions
{
    public static class Extension
    {
		public static int GetElementValueAsInt(this JSONNode node, string elementName)
		{																	
			return node[elementName].AsInt;		
		}
		public static float GetElementValueAsFloat(this JSONNode node, string elementName)
		{																			
			return node[elementName].AsFloat;		
		}
		public static string GetElementValueAsString(this JSONNode node, string elementName)
		{																					
			return (string)node[elementName];		
		}
		public static bool GetElementValueAsBoolean(this JSONNode node, string elementName)
		{	
			return node[elementName].AsBool;		
		}
		public static bool GetElementValueAsIntToBoolean(this JSONNode node, string elementName)
		{	
			// True only when the value converts to exactly 1; 2 or 0 gives false.
			return node[elementName].AsInt == 1;		
		}
		public static DateTime GetElementValueAsDateTime(this JSONNode node, string elementName)
		{																					
			// An empty value, "0" or "0000-00-00" gives default(DateTime), which is 0001-01-01
			// 00:00; text that TryParse rejects gives the same value.
			if(string.IsNullOrEmpty((string)node[elementName]) || node[elementName] == "0" || node[elementName] == "0000-00-00")	
				return new DateTime();	
			
			return DateTime.TryParse((string)node[elementName], out DateTime datetime)?
				datetime : new DateTime();		
		}
		public static JSONNode[] GetElementAsArrayList(this JSONNode node, string elementName)
		{																					
			// Copies the children by index into a new array sized by the child's Count.
			JSONNode[] nodeArray = new JSONNode[node[elementName].Count];
			
			for(int i = 0; i < node[elementName].Count; i++)	
				nodeArray[i] = node[elementName][i];			
			
			return nodeArray;
		}
		public static bool NodeIsEmpty(this JSONNode node, string elementName)
		{
			// True when the named child has no children.
			return node[elementName].Count == 0;
		}
	}
}
