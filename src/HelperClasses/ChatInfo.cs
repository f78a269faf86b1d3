/*
 * Holds a chat colour and display name as a plain data pair.
 */
using UnityEngine;

namespace HelperClasses
{
	public class ChatInfo
	{
		public Color colour;
		public string name;
	}
}
