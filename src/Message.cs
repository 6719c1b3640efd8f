/*
 * Holds one event, target object and content, and formats them as a readable sentence for display.
 */
using System;

namespace Buildistic
{
	public class Message
	{
		public string sEvent;

		public string sTargetObj;

		public string sContent;

		public override string ToString()
		{
			return String.Concat(new string[] { "On '", this.sEvent, "':  Send message to '", this.sTargetObj, "' with content '", this.sContent, "'" });
		}
	}
}
